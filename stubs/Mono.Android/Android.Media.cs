// Stand-in for Mono.Android's Android.Media: a player that plays a file for its length and a recorder that writes its output file.
using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Threading;
using Java.Lang;

namespace Android.Media
{
    public enum AudioSource { Mic = 1 }

    public enum OutputFormat { Mpeg4 = 2 }

    public enum AudioEncoder { Aac = 3 }

    public class MediaPlayer : Java.Lang.Object
    {
        readonly Stopwatch clock = new Stopwatch();
        string source;
        bool prepared;
        Timer timer;

        public event EventHandler Completion;
        public event EventHandler Prepared;

        public bool Looping { get; set; }

        public bool IsPlaying => clock.IsRunning;

        public int Duration { get; private set; }

        public int CurrentPosition => (int)System.Math.Min(clock.ElapsedMilliseconds, Duration);

        public void SetDataSource(string path)
        {
            if (source != null)
                throw new IllegalStateException("setDataSource called in state " + (prepared ? "prepared" : "initialized"));
            if (!File.Exists(path))
                throw new Java.IO.IOException("setDataSource failed.: " + path);
            source = path;
        }

        public void Prepare()
        {
            if (source == null)
                throw new IllegalStateException("prepare called in state idle");
            var bytes = File.ReadAllBytes(source);
            // Android decodes the media; here the duration is the file size over a RIFF file's
            // byte rate at offset 28, or else 16000 bytes per second. For example, a 16044-byte
            // WAV at 8000 bytes per second lasts 2005 ms.
            int byteRate = bytes.Length > 44 && Encoding.ASCII.GetString(bytes, 0, 4) == "RIFF" ? BitConverter.ToInt32(bytes, 28) : 16000;
            Duration = (int)(bytes.Length * 1000L / byteRate);
            prepared = true;
            Android.OS.Looper.MainLooper.Post(() => Prepared?.Invoke(this, EventArgs.Empty));
        }

        public void Start()
        {
            if (!prepared)
                throw new IllegalStateException("start called in an invalid state");
            if (clock.ElapsedMilliseconds >= Duration)
                clock.Reset();
            clock.Start();
            Schedule();
        }

        public void Pause()
        {
            clock.Stop();
            timer?.Dispose();
        }

        public void Stop()
        {
            Pause();
            clock.Reset();
            prepared = false;
        }

        public void Reset()
        {
            Stop();
            source = null;
            Duration = 0;
        }

        void Schedule()
        {
            timer?.Dispose();
            timer = new Timer(_ => Android.OS.Looper.MainLooper.Post(Complete), null, System.Math.Max(0, Duration - clock.ElapsedMilliseconds), Timeout.Infinite);
        }

        void Complete()
        {
            if (!clock.IsRunning)
                return;
            if (clock.ElapsedMilliseconds < Duration)
            {
                Schedule();
                return;
            }
            if (Looping)
            {
                clock.Restart();
                Schedule();
                return;
            }
            clock.Stop();
            Completion?.Invoke(this, EventArgs.Empty);
        }
    }

    public class MediaRecorder : Java.Lang.Object
    {
        readonly Stopwatch clock = new Stopwatch();
        string output;

        public void SetAudioSource(AudioSource audioSource) { }

        public void SetOutputFormat(OutputFormat outputFormat) { }

        public void SetAudioEncoder(AudioEncoder audioEncoder) { }

        public void SetOutputFile(string path) { output = path; }

        public void Prepare()
        {
            if (output == null)
                throw new IllegalStateException("prepare called in an invalid state");
            File.Create(output).Dispose();
        }

        public void Start()
        {
            if (output == null)
                throw new IllegalStateException("start called in an invalid state");
            clock.Restart();
        }

        public void Stop()
        {
            if (!clock.IsRunning)
                throw new IllegalStateException("stop called in an invalid state");
            clock.Stop();
            // The chosen source, format and encoder are ignored: Stop writes a silent 8 kHz, 8-bit
            // mono WAV with 8 data bytes per elapsed millisecond, so 2 s gives 16000 bytes and a
            // RIFF size of 16036.
            int length = (int)(clock.ElapsedMilliseconds * 8);
            using (var writer = new BinaryWriter(File.Create(output)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                writer.Write(36 + length);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((short)1);
                writer.Write((short)1);
                writer.Write(8000);
                writer.Write(8000);
                writer.Write((short)1);
                writer.Write((short)8);
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(length);
                writer.Write(new byte[length]);
            }
        }

        public void Reset()
        {
            clock.Reset();
            output = null;
        }
    }
}

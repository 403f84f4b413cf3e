/*
 * Records microphone audio to a file and plays it back in a loop, publishing playback progress
 * through MessagingCenter. One MediaRecorder and one MediaPlayer live for the life of the object.
 * Calls must come in order: StartRecording stores the file path and starts capture, StopRecording
 * ends capture and points the player at that path, and PlayRecording prepares and starts the
 * player. Every failure is reported to App Center and written to the console rather than thrown.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Media;
using Java.Lang;
using Microsoft.AppCenter.Crashes;
using CyvaZa.util;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace CyvaZa.Droid
{
    class AudioRecorder : IAudioRecorder
    {
        public AudioRecorder()
        {
            _recorder = new MediaRecorder();
            _player = new MediaPlayer();
            // When playback finishes, the player goes back to its idle state, so it needs a new
            // data source before it can play again.
            _player.Completion += (sender, e) =>
            {
                _player.Reset();
            };
        }

        /// <summary>
        /// The duration in milliseconds of the last recording that PlayRecording prepared.
        /// </summary>
        private static long Time { get; set; }

        private readonly MediaPlayer _player;
        private readonly MediaRecorder _recorder;

        /// <summary>
        /// Set by StartRecording and read by StopRecording, so StopRecording plays back the most
        /// recent recording.
        /// </summary>
        string fpath;

        public void StartRecording(string tempFilename, string tempPath)
        {
            try
            {
                // The two parts are joined as they are, so tempPath must end with a separator:
                // "/tmp/" plus "a.m4a" gives "/tmp/a.m4a".
                fpath = tempPath + tempFilename;
                System.Console.WriteLine(fpath);
                // Android MediaRecorder needs this order: audio source, output format, encoder,
                // output file, then Prepare before Start.
                _recorder.SetAudioSource(AudioSource.Mic);
                _recorder.SetOutputFormat(OutputFormat.Mpeg4);
                _recorder.SetAudioEncoder(AudioEncoder.Aac);
                _recorder.SetOutputFile(fpath);
                _recorder.Prepare();
                _recorder.Start();
            }
            catch (System.Exception ex)
            {
                Crashes.TrackError(ex);
                System.Console.WriteLine(ex.Message);
            }
        }

        public void StopRecording()
        {
            try
            {
                _recorder.Stop();
                // Resetting the recorder lets the same instance be configured again by the next
                // StartRecording.
                _recorder.Reset();
                _player.Reset();
                _player.SetDataSource(fpath);
            }
            catch (Java.IO.IOException ex)
            {
                Crashes.TrackError(ex);
                System.Console.WriteLine(ex.Message);
            }
            catch (IllegalArgumentException ex)
            {
                Crashes.TrackError(ex);
                System.Console.WriteLine(ex.Message);
            }
            catch (IllegalStateException ex)
            {
                Crashes.TrackError(ex);
                System.Console.WriteLine(ex.Message);
            }
        }

        public async void PlayRecording()
        {
            try
            {

                _player.Prepare();
                Time = _player.Duration;
                _player.Looping = true;
                _player.Start();

                // Subscribers first receive the total length in milliseconds ("Maximum"). They
                // then receive the position every 100 ms ("CurrentPosition"). Because looping is
                // on, the loop runs until the player is paused or stopped somewhere else.
                MessagingCenter.Send(this, "Maximum", _player.Duration);

                while (_player.IsPlaying)
                {
                    await Task.Delay(100);
                    MessagingCenter.Send(this, "CurrentPosition", _player.CurrentPosition);
                }

            }
            catch (System.IO.IOException ex)
            {
                Crashes.TrackError(ex);
                System.Console.WriteLine(ex.Message);
            }
            catch (IllegalStateException ex)
            {
                Crashes.TrackError(ex);
                System.Console.WriteLine(ex.Message);
            }

        }

        public void SaveRecording()
        {
        }

    }
}

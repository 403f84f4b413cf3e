/*
 * Plays audio files through a single reused MediaPlayer and reports the end of playback through
 * the OnFinishedPlaying callback. Pause, Play() and Stop act on the current player and do nothing
 * while it is null.
 */
using Android.Media;
using System;
using CyvaZa.Services;
using Xamarin.Forms;

namespace CyvaZa.Droid
{
    public class AudioService : IAudioPlayerService
    {
        public AudioService() { }

        public void Play(string pathToAudioFile)
        {
            if (_audioPlayer == null)
                _audioPlayer = new MediaPlayer();

            _audioPlayer.Stop();
            _audioPlayer.Reset();
            _audioPlayer.SetDataSource(pathToAudioFile);
            // Removing the handler before adding it keeps exactly one Completion subscription,
            // however many times Play is called.
            _audioPlayer.Completion -= Player_FinishedPlaying;
            _audioPlayer.Completion += Player_FinishedPlaying;
            // Prepare is synchronous, so the file is loaded by the time this line returns.
            _audioPlayer.Prepare();
            _audioPlayer.Prepared += (s, e) =>
            {
                _audioPlayer.Start();
            };
        }

        public void Pause()
        {
            _audioPlayer?.Pause();
        }

        public void Play()
        {
            _audioPlayer?.Start();
        }

        public void Stop()
        {
            _audioPlayer?.Stop();
        }

        public Action OnFinishedPlaying { get; set; }

        MediaPlayer _audioPlayer = new MediaPlayer();

        void Player_FinishedPlaying(object sender, EventArgs e)
        {
            OnFinishedPlaying?.Invoke();
        }
    }
}

using System;

namespace CyvaZa.Services
{
    public interface IAudioPlayerService
    {
        void Play(string pathToAudioFile);
        void Play();
        void Pause();
        void Stop();
        /// <summary>
        /// A settable callback rather than an event; assigning it replaces any earlier handler.
        /// </summary>
        Action OnFinishedPlaying { get; set; }
    }
}

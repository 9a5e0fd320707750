/*
 * Contract for a disposable player that loads a stream or a file, then plays, pauses, stops and
 * seeks it, and raises PlaybackEnded; its position, duration, volume and balance are doubles.
 */
using System;
using System.IO;

namespace WELVANOR.Core.Services.Audio
{
    public interface IAudioPlayer : IDisposable
    {
        event EventHandler PlaybackEnded;

        double Duration { get; }
        double CurrentPosition { get; }
        double Volume { get; set; }
        double Balance { get; set; }
        bool IsPlaying { get; }
        bool Loop { get; set; }
        bool CanSeek { get; }

        bool Load(Stream audioStream);
        bool Load(string fileName);
        void Play();
        void Pause();
        void Stop();
        void Seek(double position);
    }
}

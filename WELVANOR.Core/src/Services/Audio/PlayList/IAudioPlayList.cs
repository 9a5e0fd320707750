/*
 * Contract for a keyed set of audio items controlled by asynchronous commands, plus a companion
 * interface through which playback threads report state and position back to the list so that it
 * can raise its events.
 */
using WELVANOR.Core.Services.Audio.Factories;
using WELVANOR.Core.Services.Audio.PlayList.Events;
using System;
using System.Threading.Tasks;

namespace WELVANOR.Core.Services.Audio.PlayList
{
    public interface IAudioPlayList
    {
        bool IsPlaying { get; }

        Task Play(string key, AudioSettingContext audioSettings);
        Task Stop(string key);
        Task Pause(string key);
        Task Seek(string key, double position);
        Task ChangeSpeaker(string key, OutputSpeakerType speakerType);
        double GetPosition(string key);

        Task Terminate(string key);
        Task TerminateAllPlayersExceptThis(string key);
        Task TerminateSelf();

        event EventHandler<AudioPlayTimeChangedEventArgs> AudioPlayTimeChanged;
        event EventHandler<AudioStateChangedEventArgs> AudioStateChanged;

        Task RemoveAudioItem(string key);
    }

    public interface IAudioPlayListEventTrigger
    {
        /// <summary>
        /// AudioPlayList drops position reports while this is false but still raises state changes.
        /// </summary>
        bool EnableAudioPlayTimeChangedEvents { get; set; }
        void OnAudioStateChanged(object sender, string key, AudioPlaybackState oldState, AudioPlaybackState newState);
        void OnAudioPlayTimeChanged(object sender, string key, double currentPlayTime);
    }
}

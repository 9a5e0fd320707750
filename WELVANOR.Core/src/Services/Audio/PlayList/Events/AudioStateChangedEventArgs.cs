/*
 * Event data for a playback state transition: the item's key as Id plus the states before and
 * after, raised only when the two differ.
 */
using System;

namespace WELVANOR.Core.Services.Audio.PlayList.Events
{
    public class AudioStateChangedEventArgs : EventArgs
    {
        public string Id { get; }
        public AudioPlaybackState OldState { get; }
        public AudioPlaybackState NewState { get; }

        public AudioStateChangedEventArgs(string id, AudioPlaybackState oldState, AudioPlaybackState newState)
        {
            Id = id;
            OldState = oldState;
            NewState = newState;
        }
    }
}

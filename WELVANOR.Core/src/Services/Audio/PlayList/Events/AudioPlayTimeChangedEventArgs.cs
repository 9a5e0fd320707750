/*
 * Event data for the position report: the item's key as Id and the player's current position, sent
 * every 100 ms while playing.
 */
using System;

namespace WELVANOR.Core.Services.Audio.PlayList.Events
{
    public class AudioPlayTimeChangedEventArgs : EventArgs
    {
        public string Id { get; }
        public double CurrentPlayTime { get; }

        public AudioPlayTimeChangedEventArgs(string id, double currentPlayTime)
        {
            Id = id;
            CurrentPlayTime = currentPlayTime;
        }
    }
}

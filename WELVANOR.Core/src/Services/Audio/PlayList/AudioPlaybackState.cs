/*
 * States a playback thread reports; None holds both at the start and after termination.
 */
namespace WELVANOR.Core.Services.Audio.PlayList
{
    public enum AudioPlaybackState
    {
        None,
        Playing,
        Paused,
        Stopped
    }
}

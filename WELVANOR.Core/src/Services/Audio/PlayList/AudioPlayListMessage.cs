/*
 * Immutable command for the playlist worker: a target key (null for TerminateSelf), a command
 * type, and optional arguments such as settings, a position or a speaker.
 */
namespace WELVANOR.Core.Services.Audio.PlayList
{
    class AudioPlayListMessage
    {
        public string Key { get; }
        public AudioPlayListMessageType AudioPlayListMessageType { get; }
        public object[] Arguments { get; }
        public AudioPlayListMessage(string key, AudioPlayListMessageType audioPlaybackMessageType, params object[] arguments)
        {
            Key = key;
            AudioPlayListMessageType = audioPlaybackMessageType;
            Arguments = arguments;
        }
    }
}

/*
 * Creates playlists that share the injected player factory; each Create call starts a new
 * playlist, with its own worker thread, over the given items.
 */
using System.Collections.Generic;
using WELVANOR.Core.Services.Audio.Factories;

namespace WELVANOR.Core.Services.Audio.PlayList.Factories
{
    public class AudioPlayListFactory : IAudioPlayListFactory
    {
        private readonly IAudioPlayerFactory _audioPlayerFactory;
        public AudioPlayListFactory(IAudioPlayerFactory audioPlayerFactory)
        {
            _audioPlayerFactory = audioPlayerFactory;
        }

        public IAudioPlayList Create(List<AudioItem> audibles)
        {
            return new AudioPlayList(_audioPlayerFactory, audibles);
        }
    }
}

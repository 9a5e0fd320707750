/*
 * Builds each player from the supplied delegate and initializes it with the given settings before
 * handing it out.
 */
using System;
using WELVANOR.Core.ExtensionClasses;

namespace WELVANOR.Core.Services.Audio.Factories
{
    public class AudioPlayerFactory : IAudioPlayerFactory
    {
        private Func<IAudioPlayer> _audioPlayerFunc;
        public AudioPlayerFactory(Func<IAudioPlayer> audioPlayerFunc)
        {
            _audioPlayerFunc = audioPlayerFunc;
        }

        public IAudioPlayer Create(AudioSettingContext audioSettingContext)
        {
            var audioPlayer = _audioPlayerFunc();
            // The player from the delegate must implement IAudioPlayerInitializer; otherwise As
            // gives null and the Initialize call below throws NullReferenceException.
            var initializer = audioPlayer.As<IAudioPlayerInitializer>();
            initializer.Initialize(audioSettingContext);

            return audioPlayer;
        }
    }
}

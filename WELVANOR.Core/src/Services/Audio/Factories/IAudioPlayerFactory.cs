/*
 * Contract for creating a player already set up for given audio settings.
 */
namespace WELVANOR.Core.Services.Audio.Factories
{
    public interface IAudioPlayerFactory
    {
        IAudioPlayer Create(AudioSettingContext audioSettingContext);
    }
}

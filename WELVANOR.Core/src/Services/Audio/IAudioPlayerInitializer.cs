/*
 * Lets a player receive its speaker and start settings after construction.
 */
namespace WELVANOR.Core.Services.Audio
{
    public interface IAudioPlayerInitializer
    {
        void Initialize(AudioSettingContext audioSettingContext);
    }
}

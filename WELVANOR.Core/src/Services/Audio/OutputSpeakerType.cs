/*
 * Lists the output speakers a player can be created for.
 */
namespace WELVANOR.Core.Services.Audio
{
    public enum OutputSpeakerType
    {
        Main = 1,
        EarSpeaker = 2
    }
}

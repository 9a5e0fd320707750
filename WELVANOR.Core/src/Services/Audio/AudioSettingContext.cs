/*
 * Holds the speaker and start position that a player is created and started with; the setters are
 * private, so any change needs a new instance.
 */
namespace WELVANOR.Core.Services.Audio
{
    // Used for change audio speaker without interrupting
    public class AudioSettingContext
    {
        public double StartPosition { get; private set; }
        public OutputSpeakerType OutputSpeakerType { get; private set; } = OutputSpeakerType.Main;

        public AudioSettingContext(OutputSpeakerType outputSpeakerType, double startPosition = 0)
        {
            OutputSpeakerType = outputSpeakerType;
            StartPosition = startPosition;
        }
    }
}

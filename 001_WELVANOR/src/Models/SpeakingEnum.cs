namespace WELVANOR.Models
{
	/// <summary>
	/// EstablishingCall is zero; values 1 and 2 are unused.
	/// </summary>
	public enum SpeakingEnum
	{
		EstablishingCall = 0,
		UnknownSpeaking = 3,
		NormalSpeaking = 4,
		QueueSpeaking = 5,
		ConferenceSpeaking = 6
	}
}

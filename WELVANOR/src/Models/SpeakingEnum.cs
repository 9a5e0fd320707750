namespace WELVANOR.Models
{
	/// <summary>
	/// EstablishingCall is zero. RingingCall and ComingCall name the establishing call, Speaking
	/// the normal one.
	/// </summary>
	public enum SpeakingEnum
	{
		EstablishingCall = 0,
		UnknownSpeaking = 3,
		NormalSpeaking = 4,
		QueueSpeaking = 5,
		ConferenceSpeaking = 6,
		QueueRinging = 1,
		DialingReceived = 2,
		RingingCall = EstablishingCall,
		ComingCall = EstablishingCall,
		Speaking = NormalSpeaking
	}
}

/*
 * Contract that builds the voicemail view model from an audio playlist factory.
 */
using WELVANOR.Core.Services.Audio.PlayList.Factories;
using WELVANOR.ViewModels;

namespace WELVANOR._infrastructure
{
	public interface IViewModelFactory
	{
		VoicemailViewModel CreateVoiceMail(IAudioPlayListFactory audioPlayListFactory);
	}
}

/*
 * Builds voicemail view models on demand. Each call returns a new instance that receives the given
 * playlist factory.
 */
using WELVANOR.Core.Services.Audio.PlayList.Factories;
using WELVANOR.ViewModels;


namespace WELVANOR._infrastructure
{
    public class ViewModelFactory : IViewModelFactory
    {
        public VoicemailViewModel CreateVoiceMail(IAudioPlayListFactory audioPlayListFactory)
        {
            return new VoicemailViewModel(audioPlayListFactory);
        }
    }
}

/*
 * Registers the view model factory and the audio playlist factory with LightInject. Each uses
 * PerContainerLifetime, so there is one instance per container.
 */
using WELVANOR.Core.Services.Audio.PlayList.Factories;

using LightInject;


namespace WELVANOR._DIModule
{
    public class IPNMDIModule : ICompositionRoot
    {
        public void Compose(IServiceRegistry serviceRegistry)
        {
            serviceRegistry.Register<_infrastructure.IViewModelFactory, _infrastructure.ViewModelFactory>(new PerContainerLifetime());
            serviceRegistry.Register<IAudioPlayListFactory, AudioPlayListFactory>(new PerContainerLifetime());
        }
    }
}

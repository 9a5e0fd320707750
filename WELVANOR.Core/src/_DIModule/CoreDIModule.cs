/*
 * Registers the player and playlist factories with LightInject, one instance per container, so
 * every playlist built through the container shares one player factory.
 */
using WELVANOR.Core.Services.Audio.Factories;
using LightInject;

namespace WELVANOR.Core._DIModule
{
    public class CoreDIModule : ICompositionRoot
    {
        public void Compose(IServiceRegistry serviceRegistry)
        {
            serviceRegistry.Register<IAudioPlayerFactory, AudioPlayerFactory>(new PerContainerLifetime());
            serviceRegistry.Register<WELVANOR.Core.Services.Audio.PlayList.Factories.IAudioPlayListFactory, WELVANOR.Core.Services.Audio.PlayList.Factories.AudioPlayListFactory>(new PerContainerLifetime());
        }
    }
}

/*
 * Contract for building a playlist from a list of audio items.
 */
using System.Collections.Generic;

namespace WELVANOR.Core.Services.Audio.PlayList.Factories
{
    public interface IAudioPlayListFactory
    {
        IAudioPlayList Create(List<AudioItem> audibles);
    }
}

using System.Collections.Generic;
using System.Threading.Tasks;
using Infra.PhotoCamera.Models;

namespace Infra.PhotoCamera.Services
{
    /// <summary>
    /// Takes or picks photos on the device. A null result means the user cancelled.
    /// </summary>
    public interface IMediaService
    {
        Task<IList<MediaFile>> TakePhotoCameraAsync();

        Task<IList<MediaFile>> PickPhotoGaleryAsync();
    }
}

using System.Threading.Tasks;

namespace CyvaZa.Services
{
    public interface ICameraProvider
    {
        /// <summary>
        /// On Android the outcome comes back through MainActivity's activity result.
        /// </summary>
        Task<CameraResult> TakePictureAsync();
    }
}

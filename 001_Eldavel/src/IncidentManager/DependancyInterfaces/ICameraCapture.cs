/*
 * Declares an async photo capture and a check for camera availability.
 */
using System.Threading.Tasks;

namespace IncidentManager.DependancyInterfaces
{
    public interface ICameraCapture
    {
        Task TakePhotoAsync();
        bool IsCameraAvailable();
    }
}

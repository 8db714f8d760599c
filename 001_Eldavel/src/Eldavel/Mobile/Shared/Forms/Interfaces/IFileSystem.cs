using System.Collections.Generic;
using System.Threading.Tasks;

namespace Eldavel.Mobile.Shared.Forms.Interfaces
{
    /// <summary>
    /// Platform file operations. GetImageBytesAsync returns object, so callers must cast to
    /// whatever type the platform gives back.
    /// </summary>
    public interface IFileSystem
    {
        //
        // Summary:
        //    To zip the selected files
        // Parameters:
        //    filenames:
        //     List of files to zip
        //    destination:
        //     Specifies the destination to store
        void ExportZip(string[] filenames, string destination);

        //
        // Summary:
        //     To get the selected image as bytes
        // Parameters:
        //    filename:
        //     The name of the file
        //
        //    extension:
        //     Specifies the file extension
        //
        //    isOriginalImage:
        //     Indicates whether the image is an source image
        //
        //    isStreamImage:
        //     Indicates whether the image needs to be streamed
        Task<object> GetImageBytesAsync(string filename, string extension = "", bool isOriginalImage = true, bool isStreamImage = false);
    }
}

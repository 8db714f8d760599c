using System.Threading.Tasks;

namespace IncidentManager.DependancyInterfaces
{
    //
    // Summary:
    //      This will deal with initializing the resources through iOS and Android Automatically
    //      GetService of this application contains the instance of IInitialization 
    public interface IInitialization
    {
        void Init();
        /// <summary>
        /// Returns true when the clear-down succeeds.
        /// </summary>
        Task<bool> ClearDownAsync();
    }
}

/*
 * Provider contract for loading ProfileData asynchronously, with OnLoaded as the matching event.
 */
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders.Types;

namespace BravoLia.Commons.ExternalProviders.Implements
{
    public interface ILoadProfile
    {
        event LoadedDelegate OnLoaded;
        Task<ProfileData> LoadProfile();
    }
}

/*
 * Provider contract for writing a FitnessActivity to a resource string: Update returns a bool, and
 * OnUpdated carries a bool.
 */
using BravoLia.Commons.ExternalProviders.Types;
using BravoLia.Commons.Models;
using System.Threading.Tasks;

namespace BravoLia.Commons.ExternalProviders.Implements
{
    public interface IUpdate
    {
        event UpdatedDelegate OnUpdated;
        Task<bool> Update(string resource, FitnessActivity fa);
    }
}

/*
 * Provider contract for deleting a resource named by a string, with a bool result and an OnDeleted
 * event.
 */
using BravoLia.Commons.ExternalProviders.Types;
using System.Threading.Tasks;

namespace BravoLia.Commons.ExternalProviders.Implements
{
    public interface IDelete
    {
        event DeletedDelegate OnDeleted;
        Task<bool> Delete(string resource);
    }
}

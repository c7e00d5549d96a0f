/*
 * Provider contract for reading one FitnessActivity by a resource string, with OnRead as the
 * matching event.
 */
using BravoLia.Commons.ExternalProviders.Types;
using BravoLia.Commons.Models;
using System.Threading.Tasks;

namespace BravoLia.Commons.ExternalProviders.Implements
{
    public interface IRead
    {
        event ReadDelegate OnRead;
        Task<FitnessActivity> Read(string resource);
    }
}

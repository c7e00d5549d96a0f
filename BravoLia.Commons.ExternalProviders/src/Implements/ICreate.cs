/*
 * Provider contract for creating a FitnessActivity: Create yields a string, and OnCreated passes a
 * location string.
 */
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders.Types;
using BravoLia.Commons.Models;

namespace BravoLia.Commons.ExternalProviders.Implements
{
    public interface ICreate
    {
        event CreatedDelegate OnCreated;
        Task<string> Create(FitnessActivity fa);
    }
}

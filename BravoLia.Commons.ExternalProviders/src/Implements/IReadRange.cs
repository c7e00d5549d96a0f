/*
 * Provider contract for reading a List of FitnessActivity selected by the ints from and lenght,
 * with OnReadRange as the matching event.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BravoLia.Commons.ExternalProviders.Types;
using BravoLia.Commons.Models;

namespace BravoLia.Commons.ExternalProviders.Implements
{
    public interface IReadRange
    {
        event ReadRangeDelegate OnReadRange;
        Task<List<FitnessActivity>> ReadRange(int from, int lenght);
    }
}

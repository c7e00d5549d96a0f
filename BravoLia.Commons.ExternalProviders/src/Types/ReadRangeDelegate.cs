/*
 * Handler signature for IReadRange.OnReadRange, taking the sender and a FitnessActivity list.
 */
using System.Collections.Generic;
using BravoLia.Commons.Models;

namespace BravoLia.Commons.ExternalProviders.Types
{
    public delegate void ReadRangeDelegate(object sender, List<FitnessActivity> lfa);
}

/*
 * Handler signature for IRead.OnRead, taking the sender and one FitnessActivity.
 */
using BravoLia.Commons.Models;

namespace BravoLia.Commons.ExternalProviders.Types
{
    public delegate void ReadDelegate(object sender, FitnessActivity fa);
}

/*
 * Handler signature for IUpdate.OnUpdated, taking the sender and a bool flag.
 */
namespace BravoLia.Commons.ExternalProviders.Types
{
    public delegate void UpdatedDelegate(object sender, bool updated);
}

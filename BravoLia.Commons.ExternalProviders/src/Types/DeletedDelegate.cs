/*
 * Handler signature for IDelete.OnDeleted, taking the sender and a bool flag.
 */
namespace BravoLia.Commons.ExternalProviders.Types
{
    public delegate void DeletedDelegate(object sender, bool deleted);
}

/*
 * Handler signature for ICreate.OnCreated, taking the sender and a location string.
 */
namespace BravoLia.Commons.ExternalProviders.Types
{
    public delegate void CreatedDelegate(object sender, string location);
}

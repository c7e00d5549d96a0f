/*
 * Handler signature for ILoadProfile.OnLoaded, taking the sender and a ProfileData.
 */
namespace BravoLia.Commons.ExternalProviders.Types
{
    public delegate void LoadedDelegate(object sender, ProfileData profileData);
}

namespace BravoLia.Commons.ExternalProviders
{
    /// <summary>
    /// The user's profile at an external provider, as a client's LoadProfile returns it and its
    /// OnLoaded event reports it.
    /// </summary>
    public class ProfileData
    {
        public ProfileData(string picture, string name)
        {
            Picture = picture;
            Name = name;
        }

        /// <summary>
        /// Address of the profile picture; null when the provider gave none.
        /// </summary>
        public string Picture { get; private set; }

        /// <summary>
        /// Display name of the user at the provider.
        /// </summary>
        public string Name { get; private set; }
    }
}

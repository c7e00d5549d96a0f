/*
 * Loads a user's Facebook profile name and picture URI through FacebookCloudProxy with a token set
 * on a shared instance, caches the result, and raises OnLoaded with it. Set authorizationToken
 * before calling LoadProfile. Once a profile is cached, later calls return it without contacting
 * the proxy.
 */
using System;
using System.Threading.Tasks;
using System.Xml.Serialization;
using System.Security.Authentication;
using System.Runtime.Serialization.Json;
using BravoLia.Commons.Models;
using BravoLia.Commons.ExternalProviders.Implements;
using BravoLia.Commons.ExternalProviders.Types;

namespace BravoLia.Commons.ExternalProviders.Facebook
{
	/// Client extensions para realizar operaciones específicas contra la API de Facebook.
	public class Client : ILoadProfile
	{
		
		/// <summary>
		/// Passed unchanged to both proxy lookups, and changing it after a successful load does not
		/// refresh the cached profile.
		/// </summary>
		public string authorizationToken;
		
		ProfileData loadedProfile;
		
		/// Instancia única de la clase Client (singleton).
		/// <summary>
		/// Instance
		/// </summary>
		/// <value>
		/// The instance.
		/// </value>
		static Client _instance;
		public static Client Instance{
			get{
				if (_instance == null){
					_instance = new Client();
				}
				return _instance;
			}
		}

			
		public event LoadedDelegate OnLoaded;
		
		#region ILoadProfile implementation

		public async Task<ProfileData> LoadProfile ()
		{
			// The cached profile is returned and OnLoaded fires again on each call.
			if (this.loadedProfile != null){
				if (this.OnLoaded != null)
					this.OnLoaded(this, this.loadedProfile);
				return this.loadedProfile;
			}
			var profilename = await Helpers.FacebookCloudProxy.GetProfileName(this.authorizationToken);
			var profilePictureUri = await Helpers.FacebookCloudProxy.GetProfilePictureUri(this.authorizationToken);
			// If either lookup yields null, nothing is cached, no event fires and null is
			// returned, so the next call repeats both lookups.
			if (profilename != null && profilePictureUri != null){
				this.loadedProfile = new ProfileData(profilePictureUri, profilename);
				if (this.OnLoaded != null)
					this.OnLoaded(this, this.loadedProfile);
				return this.loadedProfile;
			}
			return null;
		}
		#endregion
	}
}

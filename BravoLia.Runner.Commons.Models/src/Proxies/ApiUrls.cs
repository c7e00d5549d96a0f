/*
 * Builds every endpoint address of the cloud service from one base address that is read once, when
 * the class is first used. Each property creates a fresh Uri on every access by chaining relative
 * paths: the versioned API root, then a per-area root such as the account or transaction root,
 * then the action name. Addresses meant for the web site resolve against the host root instead,
 * and content images resolve under a separate content root.
 */
using System;
using MvvmCross;
using BravoLia.Runner.Commons.Abstractions;
namespace BravoLia.Runner.Commons.Models.Proxies
{
    public static class ApiUrls
    {
        /// <summary>
        /// The environment variable takes precedence and the built-in address is used only when it
        /// is not set; a value that is not an absolute URI makes the Uri constructors below throw
        /// during type initialization.
        /// </summary>
        public static readonly string PrinovoCloudUri = Environment.GetEnvironmentVariable("BRAVOLIA_CLOUD_URL") ?? "https://api.fitcloud.example";
        /// <summary>
        /// Static initializers run in textual order, so these two fields must stay below
        /// PrinovoCloudUri or they would be built from a null string.
        /// </summary>
        private static Uri _RootUrl = new Uri(PrinovoCloudUri);
        private static Uri _RootUriContent = new Uri(PrinovoCloudUri);

        /// <summary>
        /// OAuth redirects go to the bare site root, the same address as the page routes built on
        /// RootUriMvc.
        /// </summary>
        public static Uri OauthRedirectUri => RootUriMvc;

        public static Uri GrantPremiumFreeTrialUri { get { return new Uri(TransactionsRootUri, "GrantPremiumFreeTrial"); } }

        /// <summary>
        /// Resolves IDeviceInformation from the MvvmCross container on every read, so the service
        /// must be registered before first access; a platform value P yields the path
        /// Transactions/ExtendPremium/PSubscription.
        /// </summary>
        public static Uri ExtendPremiumUri
        {
            get
            {
                var deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();

                return new Uri(TransactionsRootUri, "ExtendPremium/" + deviceInformation.DevicePlatform + "Subscription");
            }
        }

        public static Uri SubscribePremiumUri
        {
            get
            {
                var deviceInformation = Mvx.IoCProvider.Resolve<IDeviceInformation>();

                return new Uri(TransactionsRootUri, "ExtendPremium/" + deviceInformation.DevicePlatform + "Subscription");
            }
        }

        public static Uri FacebookShareActivityUri { get { return new Uri(FacebookActionsRootUri, "ShareActivity/"); } }
        public static Uri FacebookShareLiveActivityUri { get { return new Uri(FacebookActionsRootUri, "ShareLiveActivity/"); } }
        public static Uri FacebookAuthenticate { get { return new Uri(FacebookActionsRootUri, "Authenticate/"); } }
        public static Uri FacebookConnect { get { return new Uri(FacebookActionsRootUri, "Connect/"); } }
        public static Uri TwitterShareActivityUri { get { return new Uri(TwitterActionsRootUri, "ShareActivity/"); } }
        public static Uri TwitterShareLiveActivityUri { get { return new Uri(TwitterActionsRootUri, "ShareLiveActivity/"); } }
        public static Uri SensoriaEnsureExchangeToken { get { return new Uri(SensoriaActionsRootUri, "EnsureExchangeToken"); } }
        public static Uri StravaRefreshToken { get { return new Uri(StravaActionsRootUri, "RefreshToken"); } }
        public static Uri SmashrunEnsureExchangeToken { get { return new Uri(SmashrunActionsRootUri, "EnsureExchangeToken"); } }

        /// <summary>
        /// Returns the activities root itself, which ends in a slash, so FitnessActivitiesUpsertUri
        /// appends upsert to it instead of replacing the last segment.
        /// </summary>
        public static Uri FitnessActivitiesUri { get { return FitnessActivitiesRootUri; } }
        public static Uri FitnessActivitiesUpsertUri { get { return new Uri(FitnessActivitiesRootUri, "upsert"); } }
        public static Uri TraningPlanActionsUri { get { return new Uri(RootUriV1_0, "TrainingPlans/"); } }
        public static Uri LiveTrackingMessagesUri { get { return new Uri(LiveTrackingRootUri, "GetMessages"); } }
        public static Uri ImagesContainerUri { get { return new Uri(ImagesRootUri, "GetContainerSasUri"); } }
        public static Uri ExternalLoginUri { get { return new Uri(AccountRootUri, "ExternalLogin"); } }
        public static Uri MeUri { get { return new Uri(AccountRootUri, "Me"); } }
        public static Uri ShortLiveUrl { get { return new Uri(AccountRootUri, "Me/ShortLiveUrl"); } }
        public static Uri LiveUrl { get { return new Uri(AccountRootUri, "Me/LiveUrl"); } }
        public static Uri RemoveLoginUri { get { return new Uri(AccountRootUri, "RemoveLogin"); } }
        public static Uri RegistrationUri { get { return new Uri(AccountRootUri, "Register"); } }
        public static Uri ChangePasswordUri { get { return new Uri(AccountRootUri, "ChangePassword"); } }
        public static Uri UpdateUri { get { return new Uri(AccountRootUri, "Update"); } }
        public static Uri CreateOtpUri { get { return new Uri(AccountRootUri, "CreateOtp"); } }
        public static Uri UsernameExistsUri { get { return new Uri(AccountRootUri, "UsernameExists"); } }
        /// <summary>
        /// Resolves against the Content/ root, not the versioned API root.
        /// </summary>
        public static Uri ProfileDefaultImageUrl { get { return new Uri(RootUriContent, "img/icons/AnonymousUser_180.png"); } }
        public static Uri EmailExistsUri { get { return new Uri(AccountRootUri, "EmailExists"); } }
        public static Uri ChangePasswordPageUri { get { return new Uri(RootUriMvc, "pages/users/forgotpassword"); } }
        public static Uri AuthenticateUri { get { return new Uri(RootUriV1_0, "Token"); } }

        /// <summary>
        /// The trailing slash on each area root matters: relative resolution appends to a path that
        /// ends in a slash but replaces its last segment otherwise, so for a host H, Account/ plus
        /// Me gives H/v1.0/Account/Me, while Account plus Me would give H/v1.0/Me.
        /// </summary>
        public static Uri TransactionsRootUri => new Uri(RootUriV1_0, "Transactions/");

        private static Uri FitnessActivitiesRootUri => new Uri(RootUriV1_0, "FitnessActivities/");
        private static Uri AccountRootUri => new Uri(RootUriV1_0, "Account/");
        private static Uri FacebookActionsRootUri => new Uri(RootUriV1_0, "FacebookActions/");
        private static Uri TwitterActionsRootUri => new Uri(RootUriV1_0, "TwitterActions/");
        private static Uri SensoriaActionsRootUri => new Uri(RootUriV1_0, "SensoriaActions/");
        private static Uri StravaActionsRootUri => new Uri(RootUriV1_0, "StravaActions/");
        private static Uri SmashrunActionsRootUri => new Uri(RootUriV1_0, "SmashrunActions/");
        private static Uri RootUriV1_0 => new Uri(_RootUrl, "v1.0/");
        private static Uri RootUriContent => new Uri(_RootUriContent, "Content/");
        /// <summary>
        /// A leading slash resets the path to the host root, dropping any path in the base address.
        /// </summary>
        private static Uri RootUriMvc => new Uri(_RootUrl, "/");
        public static Uri LiveTrackingRootUri => new Uri(RootUriV1_0, "LiveTracking/");
        public static Uri ImagesRootUri => new Uri(RootUriV1_0, "Images/");

        /// <summary>
        /// Returns null when UserManager reports no authenticated user, so callers must check the
        /// result; the D format writes both GUIDs as 32 hex digits in hyphenated groups.
        /// </summary>
        public static Uri BuildFitnessActivityUrl(Guid ActivityId)
        {
            if (UserManager.Instance.IsAuthenticated)
            {
                return new Uri(RootUriMvc, "pages/Users/" + UserManager.Instance.User.Id.ToString("D") + "/FitnessActivities/" + ActivityId.ToString("D"));
            }
            else
            {
                return null;
            }
        }
    }
}

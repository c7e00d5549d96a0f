using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Detail;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.Settings;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using Xunit;
using Host = Android.Host.Device;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The rules of the view models that navigation names (the home page's warnings, the profile's weight), reached
    /// as the program reaches them: App.Initialize, the replacement's navigation shown on a
    /// TestPresenter, the real 007 classes and 004's services as Setup registers them, on the device stand-in.
    /// </summary>
    public class NewViewModelsTests
    {
        /// <summary>
        /// Records the view models that navigation shows; Top&lt;T&gt; gives the one in front.
        /// </summary>
        private readonly TestPresenter _screen = new TestPresenter();
        private readonly IMvxNavigationService _navigation;

        public NewViewModelsTests()
        {
            TestApp.Start();
            // Registered before App.Initialize, so the navigation that Initialize sets up shows
            // pages here.
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(_screen);
            new App().Initialize();
            // Every test starts from a European, non-premium user, because the user is a shared
            // singleton.
            UserManager.Instance.User.Units = (int)UnitType.UnitsTypeEnum.UNIT_EUROPE;
            UserManager.Instance.User.IsPremium = false;
            _navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }

        [Theory]
        [InlineData(false, "Battery optimization can stop the recording of a run: turn it off for this app.")]
        [InlineData(true, "")]
        public async Task TheHomePageWarnsOfWhatCanStopTheRecording(bool batterySpared, string warning)
        {
            // Snapshots the device's shared sets, so they can be put back once the page has read
            // them.
            var (granted, spared) = (Host.GrantedPermissions.ToArray(), Host.IgnoringBatteryOptimizations.ToArray());
            // With location granted, only the battery exemption decides the warning.
            Host.GrantedPermissions.UnionWith(new[] { global::Android.Manifest.Permission.AccessFineLocation, global::Android.Manifest.Permission.AccessBackgroundLocation });
            if (batterySpared)
                Host.IgnoringBatteryOptimizations.Add(TestApp.Launched.Activity.PackageName);
            await _navigation.Navigate<MainPageViewModel>();
            var home = _screen.Top<MainPageViewModel>();

            // The refresh reads the device state now. The sets are restored before the asserts, so
            // a failing assert still leaves them as they were.
            home.RefreshGPSandBatteryMessageCommand.Execute();
            Host.GrantedPermissions.Clear();
            Host.GrantedPermissions.UnionWith(granted);
            Host.IgnoringBatteryOptimizations.Clear();
            Host.IgnoringBatteryOptimizations.UnionWith(spared);

            Assert.Equal(warning, home.GPSandBatteryMessage);
            // The message is shown only when it is not empty.
            Assert.Equal(warning != "", home.ShowGPSandBatteryMessage);
        }

        [Fact]
        public async Task TheProfileKeepsTheWeightWhenWhatIsTypedIsNoNumber()
        {
            UserManager.Instance.User.UnitsWeight = (int)UnitTypeWeight.UnitWeightTypeEnum.UNITS_KG;
            UserManager.Instance.User.Weight = 70;
            await _navigation.Navigate<UserSettingsViewModel>();
            var profile = _screen.Top<UserSettingsViewModel>();

            // "lots" is no number: the user keeps 70 kg and the field shows it again as "70".
            profile.Weight = "lots";

            Assert.Equal(70, UserManager.Instance.User.Weight);
            Assert.Equal("70", profile.Weight);
        }
    }
}

/*
 * Launches the app through the host Program, reads the lines it prints for the screen, and checks
 * the home page for a new install and for a signed-in user whose activity came from the server.
 * Before each test the constructor signs out and empties the database, and Dispose signs out again
 * afterwards. Start trims every printed line, and Summaries picks the values printed around the
 * summary row labels.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Android.Host;
using BravoLia.Runner.Commons.Models.CloudSync;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using MvvmCross;
using MvvmCross.Platforms.Android.Presenters;
using MvvmCross.Presenters;
using Xunit;
using static BravoLia.Runner.Tests.JobSteps;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The app started as the host example (stubs/BravoLia.Runner.Android.Host) starts it, and its screen as the
    /// example prints it.
    /// </summary>
    public class StartTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so this setup runs before every test.
        /// </summary>
        public StartTests()
        {
            // Whatever presenter was registered before, navigation now goes to the Android
            // presenter, whose screens Program.Screen prints.
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(Mvx.IoCProvider.Resolve<IMvxAndroidViewPresenter>());
            UserManager.Instance.Disconnect();
            EmptyDatabase();
        }

        public void Dispose()
        {
            UserManager.Instance.Disconnect();
        }

        private static async Task<List<string>> Start()
        {
            Program.Launch();
            // Trimming removes indentation, so lines can be compared by their exact text.
            return (await Program.Screen()).Select(line => line.Trim()).ToList();
        }

        /// <summary>The summary rows' values: distance, activities and calories of this month, this year and all time.</summary>
        private static IEnumerable<string> Summaries(List<string> screen)
        {
            // Each label yields the line above it and the line below it. For example, "0.00 Km",
            // "This month", "0" gives "0.00 Km" and "0", so six values come back in all. A missing
            // label makes IndexOf return -1, and reading index -2 then throws.
            return new[] { "This month", "This year", "All time" }.SelectMany(row => new[] { screen[screen.IndexOf(row) - 1], screen[screen.IndexOf(row) + 1] });
        }

        [Fact]
        public async Task ANewInstallStartsOnTheHomePage()
        {
            var screen = await Start();

            // The first four lines are the activity, the menu fragment and the guest header.
            Assert.Equal(new[] { "activity MainActivity (MainViewModel)", "fragment HamburgerMenuFragment (HamburgerMenuViewModel)", "Guest runner", "Sign in to save your activities" }, screen.Take(4));
            // The menu's rows, then the home page.
            Assert.Equal(new[] { "home", "manual activity", "diary" }, screen.SkipWhile(line => line != "home").Take(3));
            // The home page is nested as a fragment, a page fragment and then the view.
            Assert.Equal(new[] { "fragment MainPageFragment (MainPageViewModel)", "fragment PageFragment", "MainPageView (MainPageViewModel)" }, screen.SkipWhile(line => !line.StartsWith("fragment MainPageFragment")).Take(3));
            Assert.Contains("Quick start", screen);
            Assert.Equal(new[] { "0.00 Km", "0", "0.00 Km", "0", "0.00 Km", "0" }, Summaries(screen));

            // The home page's Start, tapped, shows the start screen's panels; Back returns.
            Assert.True(await Program.Tap("Start"));
            // The screen is read again rather than calling Start, which would launch the app anew.
            screen = (await Program.Screen()).Select(line => line.Trim()).ToList();
            Assert.Equal(new[] { "activity StartActivity (StartViewModel)", "[off] Live tracking", "[Start]", "fragment StartSelectActivityFragment (StartSelectActivityViewModel)" }, screen.Take(4));
            Assert.Contains("fragment StartSelectPlanFragment (StartSelectPlanVewModel)", screen);
            // Back goes to the activity in front that TestApp recorded, leaving the start screen.
            TestApp.Launched.Activity.OnBackPressed();

            // The menu's settings row, tapped, shows the settings page's rows in place of the home page.
            Assert.True(await Program.Tap("settings"));
            screen = (await Program.Screen()).Select(line => line.Trim()).ToList();
            // The settings fragment replaces the home page inside the same activity.
            Assert.Equal(new[] { "fragment MainSettingsFragment (SettingsViewModel)", "User" }, screen.SkipWhile(line => !line.StartsWith("fragment MainSettingsFragment")).Take(2));
            Assert.Contains("Audio cues", screen);
            Assert.DoesNotContain("MainPageView (MainPageViewModel)", screen);
        }

        [Fact]
        public async Task AUserSignedInOnTheServerSeesTheirActivitySummary()
        {
            var email = "runner-" + Guid.NewGuid().ToString("N") + "@example.org";
            Assert.True(await Proxy.RegisterUserViaApp(email, "Ada", "Runner", new DateTime(1990, 5, 1), "", "en-US", email, "password-1"));
            Assert.True(await Proxy.Authenticate(email, "password-1"));
            Assert.NotNull(await UserManager.Instance.RefreshUserInfo());
            // 5000 m in 1800 s, starting now, so the activity falls within this month, this year
            // and all time.
            DataContext.Instance.CreateFitnessActivity(new FitnessActivity { Id = Guid.NewGuid(), FitnessActivityTypeId = FitnessActivityType.TYPEID_RUNNING, StartDate = DateTimeOffset.Now, TotalSeconds = 1800, TotalDistance = 5000, CreatedDateTime = DateTime.UtcNow, LastModifiedDateTime = DateTime.UtcNow });
            BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
            // The first sync uploads the activity.
            Assert.True(await BackgroundSyncManager.Instance.Execute());
            // The activity is the server's: the device's database starts empty and the sync brings it down.
            EmptyDatabase();
            BackgroundSyncManager.Instance.Push(new RequestSyncActivity());
            // After the database is emptied, this second sync can only fill it from the server.
            Assert.True(await BackgroundSyncManager.Instance.Execute());

            var screen = await Start();

            // The header shows the user's first name and email in place of "Guest runner".
            Assert.Equal(new[] { "Ada", email }, screen.Skip(2).Take(2));
            Assert.Equal("MainPageView (MainPageViewModel)", screen[screen.IndexOf("fragment PageFragment") + 1]);
            // The 5000 m shows as "5.00 Km" with a count of 1 in each of the three rows, since
            // today lies in the current month and year.
            Assert.Equal(new[] { "5.00 Km", "1", "5.00 Km", "1", "5.00 Km", "1" }, Summaries(screen));
        }
    }
}

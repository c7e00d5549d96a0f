/*
 * Checks that the interval-training editor, reached through navigation, refuses to save a workout
 * that has a name but no segments. The constructor boots the test app, registers the recording
 * presenter, runs App.Initialize and then resolves the navigation service. The test opens the
 * editor, records the dialog and workout counts, saves, and then compares against those counts.
 */
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.IntervalTrainings;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using Xunit;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The view models as the program joins them: the real App.Initialize, the MvvmCross replacement's navigation
    /// (shown on a TestPresenter), the real 007 classes, and 004's dialogs on the device stand-in.
    /// </summary>
    public class ViewModelsTests
    {
        private readonly TestPresenter _screen = new TestPresenter();
        private readonly IMvxNavigationService _navigation;

        public ViewModelsTests()
        {
            TestApp.Start();
            // Makes _screen the IMvxViewPresenter, so view models that navigation shows can be
            // read back through Top and Shown.
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(_screen);
            new App().Initialize();
            // xUnit builds a new instance for each test, so the shared user's units are reset
            // before every test.
            UserManager.Instance.User.Units = (int)UnitType.UnitsTypeEnum.UNIT_EUROPE;
            _navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }

        [Fact]
        public async Task TheIntervalEditorSavesNoWorkoutWithoutSegments()
        {
            await _navigation.Navigate<IntervalTrainingEditViewModel, int>(-1);
            var editor = _screen.Top<IntervalTrainingEditViewModel>();
            editor.Name = "Pyramid";
            editor.Refresh();
            // Both counts are taken just before saving, so the asserts see only what the save
            // command added.
            var count = UserManager.Instance.MyInternvalTrainings.Count;
            var shown = global::Android.Host.Device.Dialogs.Count;

            editor.SaveIntervalTrainingCommand.Execute();

            // Single fails if the save showed no dialog or more than one.
            Assert.Equal("Please enter a name and at least one segment.", ((global::Android.App.AlertDialog)global::Android.Host.Device.Dialogs.Skip(shown).Single()).Message);
            Assert.Equal(count, UserManager.Instance.MyInternvalTrainings.Count);
        }
    }
}

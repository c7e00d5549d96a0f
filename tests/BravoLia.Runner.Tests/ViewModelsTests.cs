using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.ViewModels.IntervalTrainings;
using BravoLia.Runner.Commons.ViewModels.Utilities;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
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
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(_screen);
            new App().Initialize();
            UserManager.Instance.User.Units = (int)UnitType.UnitsTypeEnum.UNIT_EUROPE;
            _navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
        }

        [Fact]
        public async Task TheAppStartsOnTheHomePage()
        {
            await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();

            Assert.IsType<MainPageViewModel>(Assert.Single(_screen.Shown));
        }

        [Fact]
        public async Task EachViewModelReadsTheTextsOfItsOwnFile()
        {
            await Mvx.IoCProvider.Resolve<IMvxAppStart>().StartAsync();
            await _navigation.Navigate<IntervalTrainingListViewModel>();

            var home = Assert.IsType<MainPageViewModel>(_screen.Shown.First());
            var intervals = _screen.Top<IntervalTrainingListViewModel>();
            // Both files have String_Delete; each screen shows its own.
            Assert.Equal("Delete activity", home["String_Delete"]);
            Assert.Equal("Delete", intervals["String_Delete"]);
            Assert.Equal("hh:mm:ss", intervals.SharedTextSource.GetText("String_hhmmss"));
        }

        [Fact]
        public async Task TheIntervalEditorBuildsEditsAndSavesAWorkout()
        {
            await _navigation.Navigate<IntervalTrainingListViewModel>();
            var list = _screen.Top<IntervalTrainingListViewModel>();
            list.AddActivityCommand.Execute();
            var editor = _screen.Top<IntervalTrainingEditViewModel>();
            editor.Name = "Pyramid";
            editor.YesWarmup = true;

            // Two times 120 s fast then 60 s slow.
            editor.AddSegmentCommand.Execute();
            var sequence = _screen.Top<IntervalTrainingEditSegmentViewModel>();
            sequence.BuildSequenceCommand.Execute();
            sequence.Type1 = sequence.Types[2];
            sequence.TotalSeconds1 = 120;
            sequence.Type2 = sequence.Types[0];
            sequence.Repeat = sequence.RepeatList[0];
            sequence.SaveSegmentCommand.Execute();
            editor.Refresh();

            // The second row becomes 45 s.
            editor.EditSegmentCommand.Execute(editor.Segments[1]);
            var segment = _screen.Top<IntervalTrainingEditSegmentViewModel>();
            segment.TotalSeconds1 = 45;
            segment.SaveSegmentCommand.Execute();
            editor.Refresh();

            var saved = false;
            editor.OnSavedIntervalTraining += (sender, e) => saved = true;
            editor.SaveIntervalTrainingCommand.Execute();
            list.LoadIntervalTrainings();
            list.SaveCommand.Execute();

            Assert.True(saved);
            var workout = UserManager.Instance.MyInternvalTrainings.First();
            Assert.Equal("Pyramid", workout.Name);
            Assert.Equal(
                new[] { (WorkoutSegment.TYPE_WARMUP, 180), (WorkoutSegment.TYPE_FAST, 120), (WorkoutSegment.TYPE_SLOW, 45), (WorkoutSegment.TYPE_FAST, 120), (WorkoutSegment.TYPE_SLOW, 60) },
                workout.Segments.Select(s => (s.Type, s.TotalSeconds)));
        }

        [Theory]
        [InlineData("", 1)]
        [InlineData("Pyramid", 0)]
        public async Task TheIntervalEditorSavesNoWorkoutWithoutANameOrSegments(string name, int segments)
        {
            await _navigation.Navigate<IntervalTrainingEditViewModel, int>(-1);
            var editor = _screen.Top<IntervalTrainingEditViewModel>();
            editor.Name = name;
            for (var i = 0; i < segments; i++)
            {
                editor.AddSegmentCommand.Execute();
                _screen.Top<IntervalTrainingEditSegmentViewModel>().SaveSegmentCommand.Execute();
            }
            editor.Refresh();
            var count = UserManager.Instance.MyInternvalTrainings.Count;

            editor.SaveIntervalTrainingCommand.Execute();

            Assert.Equal("Please enter a name and at least one segment.", ((global::Android.App.AlertDialog)global::Android.Host.Device.Dialogs.Last()).Message);
            Assert.Equal(count, UserManager.Instance.MyInternvalTrainings.Count);
        }
    }
}

/*
 * Builds Forms pages on the headless platform from view models reached through navigation, then
 * checks their texts and how they react to chip taps and page changes. Show navigates, takes the
 * topmost view model of the requested type and builds the page with that view model as its
 * BindingContext. Tree walks the logical element tree, and Texts collects the Label and Button
 * texts from it. MakeRuns refills the database with runs. The user singleton is shared by all
 * tests, so any test that changes it restores it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BravoLia.Commons.Models;
using BravoLia.Commons.Models.TypeLists;
using BravoLia.Runner.Commons.Models.Database;
using BravoLia.Runner.Commons.Models.Proxies;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Commons.Views;
using MvvmCross;
using MvvmCross.Navigation;
using MvvmCross.Presenters;
using MvvmCross.ViewModels;
using Syncfusion.SfRotator.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms;
using Xamarin.Forms.Headless;
using Xunit;
using static BravoLia.Runner.Tests.JobSteps;

namespace BravoLia.Runner.Tests
{
    /// <summary>
    /// The Forms pages as the Android host shows them: the view model comes from the real App and navigation, then
    /// the Forms App is created and the page is built with the view model as BindingContext (003's fragments),
    /// on the headless Xamarin.Forms platform.
    /// </summary>
    public class ViewsTests
    {
        private readonly TestPresenter _screen = new TestPresenter();
        private readonly IMvxNavigationService _navigation;

        public ViewsTests()
        {
            TestApp.Start();
            Mvx.IoCProvider.RegisterSingleton<IMvxViewPresenter>(_screen);
            new App().Initialize();
            UserManager.Instance.User.Units = (int)UnitType.UnitsTypeEnum.UNIT_EUROPE;
            _navigation = Mvx.IoCProvider.Resolve<IMvxNavigationService>();
            // The headless platform is set up and the Forms App is created before any page is
            // built; the App instance is not kept.
            HeadlessPlatform.Init();
            new Commons.App();
        }

        private async Task<(TPage page, TViewModel viewModel)> Show<TPage, TViewModel>()
            where TPage : Page, new() where TViewModel : IMvxViewModel
        {
            await _navigation.Navigate(typeof(TViewModel));
            var viewModel = _screen.Top<TViewModel>();
            return (new TPage { BindingContext = viewModel }, viewModel);
        }

        /// <summary>
        /// Walks the tree depth-first in pre-order, starting with the element itself and then each
        /// logical child's subtree.
        /// </summary>
        private static IEnumerable<Element> Tree(Element element)
        {
            return new[] { element }.Concat(((IElementController)element).LogicalChildren.SelectMany(Tree));
        }

        private static List<string> Texts(Element page)
        {
            // Each element yields its Label text, or else its Button text; other elements and null
            // texts are dropped.
            return Tree(page).Select(e => (e as Label)?.Text ?? (e as Button)?.Text).Where(t => t != null).ToList();
        }

        /// <summary>
        /// The database is emptied first, so only these runs exist. Each run starts one hour after
        /// the previous one, beginning at 01:00 today. For example, MakeRuns(5000, 3000) gives runs
        /// at 01:00 and 02:00, each lasting 1800 seconds.
        /// </summary>
        private static void MakeRuns(params double[] meters)
        {
            EmptyDatabase();
            var start = DateTime.Today;
            foreach (var distance in meters)
            {
                start = start.AddHours(1);
                DataContext.Instance.CreateFitnessActivity(new FitnessActivity
                {
                    FitnessActivityTypeId = (short)FitnessActivityType.TYPEID_RUNNING,
                    StartDate = start,
                    TotalDistance = distance,
                    TotalSeconds = 1800,
                    CreatedDateTime = start,
                    LastModifiedDateTime = start
                });
            }
        }

        [Theory]
        [InlineData(typeof(MainListView), typeof(MainListViewModel), "Filters")]
        [InlineData(typeof(MainPageView), typeof(MainPageViewModel), "Quick start")]
        [InlineData(typeof(MainReportingView), typeof(ReportingViewModel), "Time of day")]
        [InlineData(typeof(ShareFitnessActivity2View), typeof(ShareFitnessActivityViewModelV2), "Your photo")]
        public async Task EachPageBuildsAndShowsTheTextsOfItsViewModelsFile(Type pageType, Type viewModelType, string text)
        {
            await _navigation.Navigate(viewModelType);
            // Shown.Last is the most recently presented view model, and IsType requires its exact
            // type.
            var viewModel = _screen.Shown.Last();
            Assert.IsType(viewModelType, viewModel);

            var page = (Page)Activator.CreateInstance(pageType);
            page.BindingContext = viewModel;

            // The text must equal one of the collected Label or Button texts exactly.
            Assert.Contains(text, Texts(page));
        }

        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public async Task OnlyAPremiumUserFiltersTheDiaryByType(bool premium)
        {
            MakeRuns(5000);
            var (page, diary) = await Show<MainListView, MainListViewModel>();
            diary.ViewAppeared();
            // ActivityTypes is read only after synchronizing ends, once the diary has loaded the
            // run.
            await Until(() => !diary.SynchronizingData);
            var running = diary.ActivityTypes.First();
            // Premium is set after loading, so only the chip tap depends on it; finally resets it
            // for the other tests.
            UserManager.Instance.User.IsPremium = premium;
            try
            {
                var types = Tree(page).OfType<SfChipGroup>().First();
                types.TapChip(running);

                // With premium, the tapped type becomes the selection. Without premium, the
                // selection stays null and the last shown view model is the PremiumViewModel.
                Assert.Equal(premium ? running : null, diary.SelectedActivityType);
                Assert.Equal(!premium, _screen.Shown.Last() is PremiumViewModel);
            }
            finally
            {
                UserManager.Instance.User.IsPremium = false;
            }
        }

        [Fact]
        public async Task TheIntroductionShowsTheAcceptButtonOnItsLastPage()
        {
            var (page, _) = await Show<OnBoardingView, OnBoardingViewModel>();
            // Single requires exactly one rotator and exactly one button in the page.
            var rotator = Tree(page).OfType<SfRotator>().Single();
            var accept = Tree(page).OfType<Button>().Single();

            // The accept button must stay hidden at index 2 and appear at index 3, where autoplay
            // must also be off.
            rotator.SelectedIndex = 2;
            Assert.False(accept.IsVisible);

            rotator.SelectedIndex = 3;
            Assert.True(accept.IsVisible);
            Assert.False(rotator.EnableAutoPlay);
        }
    }
}

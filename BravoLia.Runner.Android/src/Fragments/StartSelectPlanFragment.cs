/*
 * Shows the plan selection screen bound to StartSelectPlanVewModel, with a horizontal bar chart of
 * interval training. The presentation attribute places it in a container, identified by a literal
 * resource id, of RunningViewModel's host. The chart view is found after inflation, and on each
 * resume the view model is refreshed first. The chart is then rebuilt from its Interval_AllData.
 */
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Helpers;
using BravoLia.Runner.Commons.ViewModels;
using MikePhil.Charting.Charts;
using MvvmCross.Platforms.Android.Presenters.Attributes;

namespace BravoLia.Runner.Android.Fragments
{
    [MvxFragmentPresentation(typeof(RunningViewModel), 2131231491)]
    [Register("bravolia.runner.android.fragments.StartSelectPlanFragment")]
    public class StartSelectPlanFragment : BaseFragment<StartSelectPlanVewModel>
    {
        HorizontalBarChart _chartIntervalTraining;

        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.startselectplan_layout;
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var v = base.OnCreateView(inflater, container, savedInstanceState);
            // Must run after inflation, since the chart is used on every resume.
            _chartIntervalTraining = v.FindViewById<HorizontalBarChart>(Resource.Id.barChartIntervalTraining);
            return v;
        }

        public override void OnResume()
        {
            base.OnResume();           
            this.ViewModel.RefreshUI();
            _refreshIntervalTraininig();
        }

        private void _refreshIntervalTraininig()
        {
            // Repopulates from the view model's data after RefreshUI, so the chart reflects the
            // refreshed values.
            ChartHelper.PopulateIntervalTrainingChart(ViewModel.Interval_AllData, _chartIntervalTraining);
            // The redraw is posted to the UI thread.
            Activity.RunOnUiThread(() =>
            {
                _chartIntervalTraining.Invalidate();
            });
        }
    }
}

/*
 * Lists saved interval trainings in a RecyclerView fed by a hand-built IntervalTrainingItemAdapter
 * over ViewModel.Intervals. Tapping a row runs EditRowCommand with that row's item, and swipes go
 * through IntervalTrainingSwipe2DismissTouchHelperCallback. When the view model raises
 * PropertyChanged for Intervals, the whole adapter is redrawn. OnResume reloads the trainings and
 * raises Intervals and NoIntervalTrainings itself, so the list and the empty state follow each
 * reload. Leaving by back or up runs SaveCommand first.
 */
using System.Globalization;
using Android.App;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using BravoLia.Commons.Models;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Android.Helpers;
using BravoLia.Runner.Commons.ViewModels.IntervalTrainings;
using MvvmCross.ViewModels;

namespace BravoLia.Runner.Android.Activities.IntervalTraining
{
    [Activity(Label = "intervaltraininglist"
        , Theme = "@style/AppTheme"
        , LaunchMode = global::Android.Content.PM.LaunchMode.SingleTop
        , Name = "bravoLia.Runner.Android.Activities.IntervalTraining.IntervalTrainingListActivity")]
    public class IntervalTrainingListActivity : BaseActivity<IntervalTrainingListViewModel>
    {
        /// <summary>
        /// Kept as a field so the PropertyChanged handler can notify it after a reload.
        /// </summary>
        IntervalTrainingItemAdapter _intervalTrainingItemAdapter;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            SetContentView(Resource.Layout.interval_training_list);

            var recyclerView = FindViewById<RecyclerView>(Resource.Id.interval_training_listview);
            var touchHelper = new ItemTouchHelper(new IntervalTrainingSwipe2DismissTouchHelperCallback());
            touchHelper.AttachToRecyclerView(recyclerView);

            // The adapter is given ViewModel.Intervals as it is at this point, and its item clicks
            // are forwarded to the view model.
            _intervalTrainingItemAdapter = new IntervalTrainingItemAdapter(ViewModel.Intervals);
            _intervalTrainingItemAdapter.ItemClick += _intervalTrainingItemAdapter_ItemClick;
            recyclerView.SetAdapter(_intervalTrainingItemAdapter);
            // LinearLayoutManager lays the rows out as a single vertical list.
            recyclerView.SetLayoutManager(new LinearLayoutManager(this));

            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            // Subscribed in OnCreate, before OnResume raises Intervals, so the first reload
            // already refreshes the adapter.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        void _intervalTrainingItemAdapter_ItemClick(GenericItem obj)
        {
            ViewModel.EditRowCommand.Execute(obj);
        }

        void ViewModel_PropertyChanged(object sender,System.ComponentModel.PropertyChangedEventArgs e)
        {
            // The string must match the name raised for the property. The lambda in OnResume
            // yields "Intervals", which reaches this branch.
            if (e.PropertyName == $"Intervals")
            {
                // NotifyDataSetChanged rebinds every visible row instead of animating single
                // changes.
                _intervalTrainingItemAdapter.NotifyDataSetChanged();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The order matters: load first, then raise both properties, so the adapter and the
            // empty-state binding read the freshly loaded data.
            ViewModel.LoadIntervalTrainings();
            ViewModel.RaisePropertyChanged(() => ViewModel.Intervals);
            ViewModel.RaisePropertyChanged(() => ViewModel.NoIntervalTrainings);
            SetToolBar();
        }

        public override void OnBackPressed()
        {
            // SaveCommand runs before the activity finishes, so both the back key and the up
            // arrow, which calls OnBackPressed, save the list.
            ViewModel.SaveCommand.Execute();
            base.OnBackPressed();            

        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            if (item.ItemId == global::Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }

            return base.OnOptionsItemSelected(item);
        }        

        void SetToolBar()
        {
            // The text is lowercased first because ToTitleCase keeps all-capital words as they
            // are; "INTERVAL TRAINING" becomes "Interval Training".
            SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("String_IntervalTrainingTitle").ToLower());
            FindViewById(Resource.Id.view_user).Visibility = ViewStates.Gone;
        }
    }
}

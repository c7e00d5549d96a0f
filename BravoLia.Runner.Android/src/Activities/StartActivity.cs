/*
 * Start screen that combines a randomly chosen background image with a three-page pager, its tabs,
 * and a switch. When the switch is turned on by a premium user, it opens a bottom sheet of sharing
 * options. Once the pager is laid out, a short fake-drag animation nudges it sideways to show that
 * it can be swiped. The two listener classes at the end carry out that nudge. The update listener
 * moves the pager by each change in the animated value, and the end listener finishes the fake
 * drag. Going back saves the user object through the view model first.
 */
using Android.Animation;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.ViewPager.Widget;
using BravoLia.Runner.Android.Fragments;
using BravoLia.Runner.Commons.ViewModels;
using Google.Android.Material.BottomSheet;
using Google.Android.Material.Tabs;
using MvvmCross.Platforms.Android.Views.ViewPager;
using System;
using System.Collections.Generic;

namespace BravoLia.Runner.Android.Activities
{
    [Activity(Label = "start", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.StartActivity")]
    public class StartActivity : BaseActivity<StartViewModel>
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout._start);           
            AndroidX.AppCompat.Widget.Toolbar toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            SetSupportActionBar(toolbar);

            // The number of entries must stay at three, to match the modulo used below.
            int[] images = new int[] {Resource.Drawable.cycling
,Resource.Drawable.runner2
,Resource.Drawable.running
};
            // The current second modulo 3 picks one of the three drawables. For example, at second
            // 47, 47 % 3 = 2, which selects the third image.
            int selectedImage = DateTime.Now.Second % 3;
            ImageView imageView = FindViewById<ImageView>(Resource.Id.StartActivityBackgroundImageView);
            // API 21 and later use the theme-aware GetDrawable overload. Older versions use the
            // single-argument form.
            if ((int)Build.VERSION.SdkInt >= 21)
            {
                imageView.SetImageDrawable(Resources.GetDrawable(images[selectedImage], ApplicationContext.Theme));
            }
            else
            {
                imageView.SetImageDrawable(Resources.GetDrawable(images[selectedImage]));
            }

            AndroidX.ViewPager.Widget.ViewPager _viewPager = FindViewById<AndroidX.ViewPager.Widget.ViewPager>(Resource.Id.StartActivityViewPager);
            if (_viewPager != null)
            {
                List<MvxViewPagerFragmentInfo> fragmentHosts = new List<MvxViewPagerFragmentInfo>();

                // The order of these entries sets the page and tab order. Each entry pairs a
                // fragment type with the view model request that MvvmCross resolves for that page.
                fragmentHosts
                    .Add(
                        new MvxViewPagerFragmentInfo(
                            "Activity Page",
                            "activity",
                            typeof(StartSelectActivityFragment),
                            new MvvmCross.ViewModels.MvxViewModelRequest(
                                typeof(StartSelectActivityViewModel))));

                fragmentHosts
                    .Add(
                        new MvxViewPagerFragmentInfo(
                            "Plan Selector Page",
                            "page",
                            typeof(StartSelectPlanFragment),
                            new MvvmCross.ViewModels.MvxViewModelRequest(
                                typeof(StartSelectPlanVewModel))));
                fragmentHosts
                    .Add(
                        new MvxViewPagerFragmentInfo(
                            "Wearables page",
                            "wearables",
                            typeof(StartSelectWearablesFragment),
                            new MvvmCross.ViewModels.MvxViewModelRequest(
                                typeof(StartSelectWearablesViewModel))));

                // The adapter builds each page's fragment from its info entry, using the support
                // fragment manager.
                _viewPager.Adapter = new MvxCachingFragmentStatePagerAdapter(this, this.SupportFragmentManager, fragmentHosts);
            }
            TabLayout tabLayout = FindViewById<TabLayout>(Resource.Id.StartActivityTabLayout);
            FindViewById<Switch>(Resource.Id.StartActivityStartSwitch).CheckedChange += (object sender, CompoundButton.CheckedChangeEventArgs e) =>
            {

                // The sheet opens only when the switch turns on and the user is premium. Turning
                // the switch off does nothing.
                if (e.IsChecked && ViewModel.IsPremium)
                {
                    // A new sheet is inflated every time, so its click handlers are attached fresh
                    // to that sheet's own views.
                    var view = LayoutInflater.Inflate(Resource.Layout.ShareOnBottomSheet, null);
                    BottomSheetDialog dialog = new BottomSheetDialog(this);
                    dialog.SetContentView(view);

                    var facebookLayoutProgress = view.FindViewById<LinearLayout>(Resource.Id.ShareOnFacebookLayout);
                    var facebookTextProgress = view.FindViewById<TextView>(Resource.Id.TextViewShareOnFacebook);
                    var whatsappLayoutProgress = view.FindViewById<LinearLayout>(Resource.Id.ShareOnWhatsapLayout);
                    var whatsappTextProgress = view.FindViewById<TextView>(Resource.Id.TextViewShareOnWhatsapp);
                    facebookLayoutProgress.Click += (object s, EventArgs args) =>
                    {
                        ViewModel.OpenFacebookCommand.Execute();
                    };
                    whatsappLayoutProgress.Click += (object s, EventArgs args) =>
                    {
                        ViewModel.OpenWhatsappCommand.Execute();
                    };
                    facebookTextProgress.Text = ViewModel.TextSource.GetText("ShareOn_Facebook");
                    whatsappTextProgress.Text = ViewModel.TextSource.GetText("ShareOn_Whatsapp");
                    dialog.Show();
                }
            };
            // The true argument makes the tabs refresh when the pager's adapter changes.
            tabLayout.SetupWithViewPager(_viewPager, true);

            Action performAction;

            performAction = () =>
            {
                // A fake drag must be started before the update listener calls FakeDragBy. The end
                // listener calls EndFakeDrag.
                _viewPager.BeginFakeDrag();
                float scale = Resources.DisplayMetrics.Density;
                // The 120 dp offset is turned into pixels. At a density of 2.0, the value runs
                // from 0 to 240 over 400 ms.
                ValueAnimator animator = ValueAnimator.OfFloat(0, 120 * scale);  //small nudge
                animator.SetDuration(400);
                animator.AddUpdateListener(new MyAnimatorUpdateListener(_viewPager));
                animator.AddListener(new MyAnimationListener(_viewPager));
                animator.Start();
            };

            // The 300 ms delay lets the pager lay out before the nudge starts.
            _viewPager.PostDelayed(performAction, 300);
        }

        protected override void OnStart()
        {

            base.OnStart();
        }

        public override void OnBackPressed()
        {
            // The user object is saved before the base back handling runs. The null-conditional
            // skips saving if no view model is bound.
            ViewModel?.SaveUserObject();
            base.OnBackPressed();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        protected override void OnResume()
        {
            base.OnResume();
            // The view model is told about the resume after the base activity has resumed.
            ViewModel.OnResume();
        }
    }

    /// <summary>
    /// Turns each animation frame into a fake-drag step, so the pager's total offset follows the
    /// animated value.
    /// </summary>
    internal class MyAnimatorUpdateListener : Java.Lang.Object, ValueAnimator.IAnimatorUpdateListener
    {
        private readonly AndroidX.ViewPager.Widget.ViewPager _viewPager;
        /// <summary>
        /// Stores the animated value from the previous frame, starting at 0, so each frame drags
        /// only by the change.
        /// </summary>
        private float drag;

        public MyAnimatorUpdateListener(AndroidX.ViewPager.Widget.ViewPager _viewPager)
        {
            this._viewPager = _viewPager;
        }

        public void OnAnimationUpdate(ValueAnimator animation)
        {
            try
            {
                float x = (float)animation.AnimatedValue;
                // The drag offset is drag minus x, which is negative, so the pager moves toward
                // the next page. For values 0, 30 and 70, the steps are -30 and then -40, for a
                // total of -70. Exceptions are ignored, including the one FakeDragBy throws when
                // no fake drag is active.
                _viewPager.FakeDragBy(drag - x);
                drag = x;
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// Ends the nudge when the animation stops, and returns the pager to the first page if the
    /// animation is cancelled.
    /// </summary>
    internal class MyAnimationListener : Java.Lang.Object, Animator.IAnimatorListener
    {
        private readonly AndroidX.ViewPager.Widget.ViewPager _viewPager;

        public MyAnimationListener(AndroidX.ViewPager.Widget.ViewPager _viewPager)
        {
            this._viewPager = _viewPager;
        }

        public void OnAnimationCancel(Animator animation)
        {
            // The end callback still follows a cancel, so EndFakeDrag runs after this reset as
            // well.
            _viewPager.CurrentItem = 0;
        }

        public void OnAnimationEnd(Animator animation)
        {
            try
            {
                // Exceptions are ignored, including the one thrown when no fake drag is in
                // progress.
                _viewPager.EndFakeDrag();
            }
            catch
            {

            }

        }

        /// <summary>
        /// Repeat and start need no handling, since the nudge plays once.
        /// </summary>
        public void OnAnimationRepeat(Animator animation) { }

        public void OnAnimationStart(Animator animation) { }
    }
}

/*
 * Shows a horizontal strip of images to choose from and shares the composed picture as an image.
 * The recycler gets a horizontal linear layout manager. When the view model raises its
 * image-refreshed event, the credits footer is rebuilt from HTML with tappable links. The share
 * button follows the same steps as the other share screens: storage permission, a bitmap of the
 * sharing region, insertion into the media store, then a chooser with a send intent. The toolbar
 * title is set again on every OnResume.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Text.Method;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using AndroidX.Core.Text;
using BravoLia.Runner.Commons.ViewModels;
using MvvmCross.DroidX.RecyclerView;
using System;
using System.Globalization;

namespace BravoLia.Runner.Android.Activities
{
    [Activity(Label = "shareactivityispirationalimage", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.ShareActivityIspirationalImage")]
    public class ShareActivityIspirationalImage : BaseActivity<ShareFitnessActivityIspirationalImageViewModel>
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout._shareactivityispirationalimage);

            // The false argument means items are not reversed, so the first item starts at the
            // left edge.
            var searchImagesLayout = new AndroidX.RecyclerView.Widget.LinearLayoutManager(this, AndroidX.RecyclerView.Widget.LinearLayoutManager.Horizontal, false);
            FindViewById<MvxRecyclerView>(Resource.Id.ShareInspirationImageRecycler).SetLayoutManager(searchImagesLayout);
            FindViewById<Button>(Resource.Id.ShareInspirationImageButtonShare).Click += ShareIspirationImageButtonShare_Click;
            // The footer is filled only when the view model raises this event. Until then it keeps
            // whatever the layout gives it.
            ViewModel.OnImageRefreshed += ViewModel_OnImageRefreshed;
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            SetSupportActionBar(toolbar);
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetToolBar();
        }

        private void SetToolBar()
        {
            SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("SharingGrid_share").ToLower());
            SupportActionBar.Subtitle = string.Empty;
            FindViewById(Resource.Id.Toolbar_Player).Visibility = ViewStates.Gone;
        }

        private void ViewModel_OnImageRefreshed()
        {
            TextView text = FindViewById<TextView>(Resource.Id.ShareInspirationImageFooter);
            // Without LinkMovementMethod the links are drawn but do not respond to taps.
            text.MovementMethod = LinkMovementMethod.Instance;
            // The credits arrive as HTML, so FromHtml turns their anchors into link spans. A
            // Spannable buffer keeps those spans in place for the movement method.
            text.SetText(HtmlCompat.FromHtml(ViewModel.UnsplashCredits, 63), TextView.BufferType.Spannable);
        }

        public async void ShareIspirationImageButtonShare_Click(object sender, EventArgs e)
        {
            // If permission is refused, the method returns without sharing.
            bool permition = await ViewModel.RequestStoragePermission();
            if (permition)
            {
                // Only this inner region is captured, not the whole screen. It must be a
                // RelativeLayout for the cast below.
                var view = FindViewById(Resource.Id.ShareInspirationImageRelativeViewToShare);

                // The last two arguments are the title and description stored with the media item.
                // A null result means the insert failed.
                var path = MediaStore.Images.Media.InsertImage(ContentResolver, CreateBitmapFromView((RelativeLayout)view), "test", "test");
                // if error nothing happends
                if (path != null)
                {
                    var sharingIntent = new Intent(Intent.ActionSend);
                    sharingIntent.SetType("image/jpeg");
                    // The path returned by InsertImage is parsed into a Uri and passed as the
                    // shared stream.
                    sharingIntent.PutExtra(Intent.ExtraStream, global::Android.Net.Uri.Parse(path));
                    StartActivity(Intent.CreateChooser(sharingIntent, ViewModel.TextSource.GetText("String_Share")));
                }
            }

        }

        private Bitmap CreateBitmapFromView(View view)
        {
            // The bitmap matches the region's current size, so the region must already be laid
            // out. CreateBitmap rejects zero width or height.
            var returnedBitmap = Bitmap.CreateBitmap(view.Width, view.Height, Bitmap.Config.Argb8888);
            var canvas = new Canvas(returnedBitmap);
            view.Draw(canvas);
            return returnedBitmap;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case global::Android.Resource.Id.Home:
                    // Up behaves like the back button.
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}

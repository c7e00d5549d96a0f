/*
 * Shares a workout card built on a media file layout as an image. It follows the same steps as the
 * other share screens. The share button requests storage permission through the view model, then
 * captures the root RelativeLayout into a bitmap. It inserts that bitmap into the media store and
 * opens the system chooser with a send intent pointing at the stored image. Each OnResume sets the
 * support toolbar title again and hides the player view.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using BravoLia.Runner.Commons.ViewModels;
using System;
using System.Globalization;

namespace BravoLia.Runner.Android.Activities
{
    [Activity(Label = "shareactivitymediafile", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.ShareActivityMediaFile")]
    public class ShareActivityMediaFile : BaseActivity<ShareFitnessActivityMediaFileViewModel>
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout._shareactivitymediafile);

            // This layout reuses the share button id from the inspirational image screen, so the
            // lookup succeeds only if this layout declares it too.
            FindViewById<Button>(Resource.Id.ShareInspirationImageButtonShare).Click += ShareIspirationImageButtonShare_Click;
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
            // Lowercasing before ToTitleCase matters because all-uppercase words would otherwise
            // be left unchanged. For example, "SHARE" becomes "Share".
            SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("SharingGrid_share").ToLower());
            SupportActionBar.Subtitle = string.Empty;
            FindViewById(Resource.Id.Toolbar_Player).Visibility = ViewStates.Gone;
        }

        public async void ShareIspirationImageButtonShare_Click(object sender, EventArgs e)
        {
            // Sharing goes on only when the view model reports that permission was granted.
            bool permition = await ViewModel.RequestStoragePermission();
            if (permition)
            {
                // The whole activity root is captured, so the toolbar inside it also ends up in
                // the image if it is part of this layout.
                var view = FindViewById(Resource.Id.ShareActivityMediaFile);

                // The root must be a RelativeLayout, or the cast throws. InsertImage returns null
                // on failure, and the check below handles that.
                var path = MediaStore.Images.Media.InsertImage(ContentResolver, CreateBitmapFromView((RelativeLayout)view), "test", "test");
                // if error nothing happends
                if (path != null)
                {
                    var sharingIntent = new Intent(Intent.ActionSend);
                    sharingIntent.SetType("image/jpeg");
                    sharingIntent.PutExtra(Intent.ExtraStream, global::Android.Net.Uri.Parse(path));
                    // The chooser lets the user pick the target app, with a title taken from the
                    // view model's text source.
                    StartActivity(Intent.CreateChooser(sharingIntent, ViewModel.TextSource.GetText("String_Share")));
                }
            }
        }

        private Bitmap CreateBitmapFromView(View view)
        {
            // The bitmap takes the view's laid-out width and height. A zero size makes
            // CreateBitmap throw.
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
                    // Up goes back with no view model call.
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}

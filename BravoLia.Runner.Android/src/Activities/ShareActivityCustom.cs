/*
 * Draws a custom share card and sends it to another app as an image. When the share button is
 * tapped, the code asks the view model for storage permission. It then draws the root
 * RelativeLayout into a bitmap and stores that bitmap in the media store. If a path comes back, it
 * opens the system chooser with a send intent that carries the path as a stream. Each OnResume
 * sets the support toolbar title again and hides the player view inside the toolbar.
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
    [Activity(Label = "shareactivitycustom", Theme = "@style/AppTheme", LaunchMode = LaunchMode.SingleTop, Name = "bravoLia.Runner.Android.Activities.ShareActivityCustom")]

    public class ShareActivityCustom : BaseActivity<ShareFitnessActivityCustomViewModel>
    {
        protected override void OnCreate(global::Android.OS.Bundle bundle)
        {
            base.OnCreate(bundle);
            SetContentView(Resource.Layout._shareactivitycustom);

            FindViewById<Button>(Resource.Id.SharePrinovoButtonShare).Click += ShareCustomPrinovoButtonShare_Click;
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.Toolbar);
            SetSupportActionBar(toolbar);
            // The toolbar must be set as the support action bar before these calls, because
            // SupportActionBar is null until then.
            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            SupportActionBar.SetDisplayShowHomeEnabled(true);
            Window.SetSoftInputMode(SoftInput.AdjustPan);
        }

        protected override void OnResume()
        {
            base.OnResume();
            SetToolBar();
        }

        private void SetToolBar()
        {
            // The text is lowercased first because ToTitleCase leaves all-uppercase words as they
            // are. For example, "SHARE" becomes "share", which then becomes "Share".
            SupportActionBar.Title = CultureInfo.CurrentCulture.TextInfo.ToTitleCase(ViewModel.TextSource.GetText("SharingGrid_share").ToLower());
            SupportActionBar.Subtitle = string.Empty;
            FindViewById(Resource.Id.Toolbar_Player).Visibility = ViewStates.Gone;
        }

        public async void ShareCustomPrinovoButtonShare_Click(object sender, EventArgs e)
        {
            // The await lets the permission prompt finish without blocking the UI thread. If
            // permission is refused, nothing is shared.
            bool permition = await ViewModel.RequestStoragePermission();
            if (permition)
            {
                var view = FindViewById(Resource.Id.ShareActivityCustom);

                // The view found here must be a RelativeLayout, or the cast throws. InsertImage
                // returns null when it cannot store the image.
                var path = MediaStore.Images.Media.InsertImage(ContentResolver, CreateBitmapFromView((RelativeLayout)view), "prinovo runner", null);
                // if error nothing happends
                if (path != null)
                {
                    var sharingIntent = new Intent(Intent.ActionSend);
                    // Receiving apps are told the stream holds a JPEG image.
                    sharingIntent.SetType("image/jpeg");
                    sharingIntent.PutExtra(Intent.ExtraStream, global::Android.Net.Uri.Parse(path));
                    // The chooser title is localized through the view model's text source.
                    StartActivity(Intent.CreateChooser(sharingIntent, ViewModel.TextSource.GetText("String_Share")));
                }
            }
        }

        private Bitmap CreateBitmapFromView(View view)
        {
            // The bitmap takes the view's current laid-out size. A view not yet laid out has zero
            // width or height, and CreateBitmap rejects that. Argb8888 keeps transparency.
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
                    // Here Up only goes back; no view model command runs.
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}

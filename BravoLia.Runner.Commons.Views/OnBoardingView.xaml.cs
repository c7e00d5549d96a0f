/*
 * Code-behind for a page whose rotator, on reaching index 3, reveals the start button and stops
 * auto play.
 */
using System;
using BravoLia.Runner.Commons.Views.Resources;
using Syncfusion.SfRotator.XForms;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OnBoardingView : ContentPage
    {
        public OnBoardingView()
        {
            // Builds the XAML-declared controls, including rotator and buttonStart, before the
            // handler below can use them.
            InitializeComponent();
        }

        private void rotator_SelectedIndexChanged(object sender, SelectedIndexChangedEventArgs e)
        {
            // Nothing resets these, so both changes stay even if the user swipes back to an
            // earlier index.
            if (e.Index == 3)
            {
                buttonStart.IsVisible = true;
                rotator.EnableAutoPlay = false;
            }
        }
    }
}

/*
 * Lets the user pick an image for sharing a fitness activity. Three of the tap handlers pass
 * straight through to commands on the bound view model. The selfie tap instead opens a popup
 * anchored to the content stack. The popup stays open until the view model raises its
 * image-selected event, which the page subscribes to when it appears.
 */
using BravoLia.Runner.Commons.ViewModels;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareFitnessActivity2View : ContentPage
    {
        public ShareFitnessActivity2View()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The BindingContext must already be a ShareFitnessActivityViewModelV2 here, or the cast
        /// throws.
        /// </summary>
        protected override void OnAppearing()
        {
            ((ShareFitnessActivityViewModelV2)this.BindingContext).OnImageSelected += ViewModel_OnImageSelected;
            base.OnAppearing();
        }

        private void ViewModel_OnImageSelected()
        {
            this.popupLayout.IsOpen = false;
        }

        private void TapInspirational_Tapped(object sender, EventArgs e)
        {
            ((ShareFitnessActivityViewModelV2)this.BindingContext).ShareInspirationalImageCommand.Execute();
        }

        private void TapCustom_Tapped(object sender, EventArgs e)
        {
            ((ShareFitnessActivityViewModelV2)this.BindingContext).ShareCustomImageCommand.Execute();
        }

        private void TapSelfie_Tapped(object sender, EventArgs e)
        {
            // With both offsets at zero, the popup sits flush against the bottom edge of
            // contentStack.
            this.popupLayout.ShowRelativeToView(this.contentStack, Syncfusion.XForms.PopupLayout.RelativePosition.AlignBottom, 0.0, 0.0);
        }

        private void TapOthers_Tapped(object sender, EventArgs e)
        {
            ((ShareFitnessActivityViewModelV2)this.BindingContext).ShareOthersImageCommand.Execute();
        }

    }
}

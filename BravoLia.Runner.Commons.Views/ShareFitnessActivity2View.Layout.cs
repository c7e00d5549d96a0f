/*
 * Builds the share page in code: InitializeComponent sets the shared resources first, because
 * CreateTile reads styles and colours from them, then stacks one bound label tile per share option
 * and hosts that stack in the popup layout.
 */
using System;
using BravoLia.Runner.Commons.Views.Resources;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.Views
{
    public partial class ShareFitnessActivity2View : ContentPage
    {
        // Named elements that the tile handlers use.
        private SfPopupLayout popupLayout;
        private StackLayout contentStack;

        /// <summary>
        /// The page is built in code, as MainListView is: the four share tiles, and the popup that the selfie tile
        /// opens with the camera and library buttons of CreateShareSourceTemplate.
        /// </summary>
        private void InitializeComponent()
        {
            Resources = new CommonResources();

            contentStack = new StackLayout
            {
                Spacing = 12,
                Padding = new Thickness(24)
            };
            contentStack.Children.Add(CreateTile("TextResource[Button_Share_Inspirational]", "ColorYellowPrinovo", TapInspirational_Tapped));
            contentStack.Children.Add(CreateTile("TextResource[Button_Share_Custom]", "ColorOrangePrinovo", TapCustom_Tapped));
            contentStack.Children.Add(CreateTile("TextResource[Button_Share_Selfie]", "ColorGreenPrinovo", TapSelfie_Tapped));
            contentStack.Children.Add(CreateTile("TextResource[Button_Share_Others]", "ColorRedPrinovo", TapOthers_Tapped));

            popupLayout = new SfPopupLayout
            {
                Content = contentStack
            };
            popupLayout.PopupView.ContentTemplate = CreateShareSourceTemplate();
            Content = popupLayout;
        }

        private Label CreateTile(string textPath, string colorKey, EventHandler tapped)
        {
            var tile = new Label
            {
                HeightRequest = 96,
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = ResourceColor(colorKey),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)Resources["Prinovo.Text.Medium"]
            };
            // The text is a binding path resolved against the page's BindingContext, such as
            // TextResource[Button_Share_Custom], so the tile stays blank until that context
            // supplies a value.
            tile.SetBinding(Label.TextProperty, textPath);
            var tap = new TapGestureRecognizer();
            tap.Tapped += tapped;
            tile.GestureRecognizers.Add(tap);
            return tile;
        }
    }
}

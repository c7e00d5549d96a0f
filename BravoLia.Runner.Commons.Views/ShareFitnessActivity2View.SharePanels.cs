/*
 * Builds, in code, a data template that lays out two side-by-side share panels, each a button
 * whose text and command are bound by path, with a thin colored bar beneath it.
 * CreateShareSourceTemplate calls CreateSharePanel once per panel, and every color is looked up
 * through ResourceColor, which checks the page's own resources before the application's.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views
{
    public partial class ShareFitnessActivity2View : ContentPage
    {
        private DataTemplate CreateShareSourceTemplate()
        {
            // The factory runs each time the template is instantiated, so each item gets its own
            // container and panels.
            return new DataTemplate(() =>
            {
                var container = new RelativeLayout
                {
                    HorizontalOptions = LayoutOptions.Fill
                };

                var cameraPanel = CreateSharePanel("TextResource[Button_Share_Camera])", "TakeSelfieCommand", "ColorGreenPrinovo");
                // With no X constraint the camera panel stays at x 0 and takes half the parent's
                // width, so a 400-wide parent gives 200 wide at 0.
                RelativeLayout.SetWidthConstraint(cameraPanel, Constraint.RelativeToParent(parent => parent.Width * 0.5));
                ((ICollection<View>)container.Children).Add(cameraPanel);

                var libraryPanel = CreateSharePanel("TextResource[Button_Share_Library]", "PickPhotoCommand", "ColorOrangePrinovo");
                RelativeLayout.SetWidthConstraint(libraryPanel, Constraint.RelativeToParent(parent => parent.Width * 0.5));
                // The half-width X offset places the library panel at 200 in that same 400-wide
                // parent, directly beside the camera panel.
                RelativeLayout.SetXConstraint(libraryPanel, Constraint.RelativeToParent(parent => parent.Width * 0.5));
                ((ICollection<View>)container.Children).Add(libraryPanel);

                return container;
            });
        }

        private StackLayout CreateSharePanel(string textPath, string commandPath, string barColorKey)
        {
            var button = new Button
            {
                Margin = new Thickness(0),
                Padding = new Thickness(12),
                TextColor = Color.White,
                BorderWidth = 0,
                CornerRadius = 0,
                BackgroundColor = ResourceColor("ColorDarkGrayPrinovo")
            };
            // Both bindings resolve against the binding context inherited from the template's
            // item, so these path strings must name members there.
            button.SetBinding(Button.TextProperty, textPath);
            button.SetBinding(Button.CommandProperty, commandPath);

            var bar = new BoxView
            {
                Margin = new Thickness(0),
                HeightRequest = 3,
                Color = ResourceColor(barColorKey)
            };

            var panel = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0,
                Margin = new Thickness(0)
            };
            // The button is added first so it sits above the 3-high bar, and Spacing 0 keeps the
            // two touching.
            panel.Children.Add(button);
            panel.Children.Add(bar);
            return panel;
        }

        private Color ResourceColor(string key)
        {
            // Page resources take precedence over application resources; a key found in neither
            // makes the indexer throw, and a non-Color value fails the cast.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return (Color)value;
            return (Color)Application.Current.Resources[key];
        }
    }
}

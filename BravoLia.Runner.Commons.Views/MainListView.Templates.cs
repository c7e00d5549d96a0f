/*
 * Builds, in code, three Xamarin.Forms item templates for this page: a bold 32x32 label bound to
 * String1, a 32x32 cached image bound to ImageSourceForms and tinted solid black, and a red swipe
 * panel whose delete icon calls DeleteItem_Tapped when tapped. Styles and colours come from
 * FindStaticResource, and each template lambda runs once per created item, so every item gets its
 * own view and tap recognizer.
 */
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.ProgressBar;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


using Syncfusion.SfPullToRefresh.XForms;

using FFImageLoading.Forms;
using FFImageLoading.Transformations;

using BravoLia.Runner.Commons.Views.Resources;

namespace BravoLia.Runner.Commons.Views
{
    [XamlFilePath("MainListView.xaml")]
    public partial class MainListView : ContentPage
    {
        /// <summary>
        /// Checks the page's dictionary before the application's, so a page key hides an
        /// application key with the same name; returns null when neither has the key.
        /// </summary>
        private object FindStaticResource(string key)
        {
            if (this.Resources != null && this.Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
            {
                return value;
            }
            return null;
        }

        private DataTemplate CreateTextItemTemplate()
        {
            return new DataTemplate(() =>
            {
                // If "Prinovo.Text" is missing or is not a Style, the as cast yields null and the
                // label keeps its default style.
                Label label = new Label
                {
                    Margin = new Thickness(3),
                    WidthRequest = 32,
                    HeightRequest = 32,
                    FontAttributes = FontAttributes.Bold,
                    Style = FindStaticResource("Prinovo.Text") as Style,
                    HorizontalTextAlignment = TextAlignment.Center,
                    VerticalTextAlignment = TextAlignment.Center
                };
                // The path is resolved against each item's BindingContext; an item without String1
                // leaves the label empty.
                label.SetBinding(Label.TextProperty, "String1");
                return label;
            });
        }

        private DataTemplate CreateImageItemTemplate()
        {
            return new DataTemplate(() =>
            {
                CachedImage image = new CachedImage
                {
                    Margin = new Thickness(3),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 32,
                    HeightRequest = 32,
                    DownsampleToViewSize = true
                };
                image.SetBinding(CachedImage.SourceProperty, "ImageSourceForms");
                // With EnableSolidColor the tint replaces the image's colours, so every icon
                // renders as a black silhouette.
                image.Transformations.Add(new TintTransformation
                {
                    EnableSolidColor = true,
                    HexColor = "#FF000000"
                });
                return image;
            });
        }

        private DataTemplate CreateRightSwipeTemplate()
        {
            return new DataTemplate(() =>
            {
                Grid grid = new Grid
                {
                    HorizontalOptions = LayoutOptions.Fill,
                    VerticalOptions = LayoutOptions.Fill
                };
                // The pattern match sets the background only when the resource exists and is a
                // Color; otherwise the grid keeps its default background.
                if (FindStaticResource("ColorRedPrinovo") is Color background)
                {
                    grid.BackgroundColor = background;
                }

                TapGestureRecognizer tapGesture = new TapGestureRecognizer();
                tapGesture.Tapped += DeleteItem_Tapped;
                grid.GestureRecognizers.Add(tapGesture);

                ImageResourceExtension deleteIcon = new ImageResourceExtension
                {
                    Source = "BravoLia.Runner.Commons.Views.Resources.Image.Others.activity_detail_icon_delete.png"
                };
                Image image = new Image
                {
                    Margin = new Thickness(20),
                    Source = (ImageSource)deleteIcon.ProvideValue(null)
                };
                grid.Children.Add(image);
                return grid;
            });
        }
    }
}

using FFImageLoading.Forms;
using FFImageLoading.Transformations;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.Views {

    public partial class MainReportingView {

        private const string TextStyleKey = "Prinovo.Text";

        private DataTemplate CreateSmallLabelTemplate() {
            return new DataTemplate(() => CreateTemplateLabel(32d, 32d));
        }

        private DataTemplate CreateWideLabelTemplate() {
            return new DataTemplate(() => CreateTemplateLabel(96d, 18d));
        }

        private DataTemplate CreateSecondSmallLabelTemplate() {
            return new DataTemplate(() => CreateTemplateLabel(32d, 32d));
        }

        private DataTemplate CreateIconTemplate() {
            return new DataTemplate(() => {
                var image = new CachedImage {
                    Margin = new Thickness(3d),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 32d,
                    HeightRequest = 32d,
                    DownsampleToViewSize = true
                };
                image.SetBinding(CachedImage.SourceProperty, "ImageSourceForms");
                image.Transformations.Add(new TintTransformation {
                    EnableSolidColor = true,
                    HexColor = "#FF000000"
                });
                return image;
            });
        }

        private Label CreateTemplateLabel(double width, double height) {
            var label = new Label {
                Margin = new Thickness(3d),
                WidthRequest = width,
                HeightRequest = height,
                FontAttributes = FontAttributes.Bold
            };
            label.SetBinding(Label.TextProperty, "String1");
            label.Style = FindTextStyle();
            label.HorizontalTextAlignment = TextAlignment.Center;
            label.VerticalTextAlignment = TextAlignment.Center;
            return label;
        }

        private Style FindTextStyle() {
            object value;
            if (Resources != null && Resources.TryGetValue(TextStyleKey, out value))
                return value as Style;
            if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(TextStyleKey, out value))
                return value as Style;
            return null;
        }
    }
}

/*
 * Builds the visual tree for one list row in code: a circular image badge, then three columns that
 * each show a bold line over a regular line, with a thin separator underneath. LoadDataTemplate
 * creates fresh controls on every call. It binds each control to a named property of whatever
 * object becomes the row's binding context, so rows differ only in their bound data. Styles are
 * looked up by key through FindStyle, which searches the elements in parentValues before the
 * application resources. Those styles must therefore already be registered when the template is
 * built.
 */
using FFImageLoading.Forms;
using Syncfusion.XForms.Border;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.Views
{
    public partial class MainListView : ContentPage
    {
        private sealed partial class ItemTemplate
        {
            /// <summary>
            /// Builds a new grid on every call, because a view can have only one parent and two
            /// rows cannot share controls.
            /// </summary>
            internal object LoadDataTemplate()
            {
                // Column 0 is fixed at 60 units for the badge, and the rest share star widths 8,
                // 1, 8, 1, 8, which is 26 parts in all. With 260 units left over, each text column
                // gets 80 and spacer columns 2 and 4 get 10 each and hold nothing.
                var grid = new Grid();
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
                // Row 0 holds the content at 54 units, and row 1 is a 1-unit strip for the
                // separator line.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(54) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

                // A 48 by 48 border with corner radius 24, half its side, draws as a circle, and
                // its fill comes from the bound Color1 value.
                var border = new SfBorder
                {
                    BorderColor = Color.LightGray,
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(12, 6, 0, 0),
                    CornerRadius = new Thickness(24),
                    HeightRequest = 48,
                    WidthRequest = 48
                };
                border.SetBinding(SfBorder.BackgroundColorProperty, "Color1");
                Grid.SetColumn(border, 0);

                // The image requests 64 units but sits inside the 48-unit circle with an 8-unit
                // margin, so layout shrinks it. DownsampleToViewSize decodes the bitmap at the
                // displayed size rather than at its source size.
                var image = new CachedImage
                {
                    Margin = new Thickness(8),
                    HorizontalOptions = LayoutOptions.Center,
                    VerticalOptions = LayoutOptions.Center,
                    WidthRequest = 64,
                    HeightRequest = 64,
                    DownsampleToViewSize = true
                };
                image.SetBinding(CachedImage.SourceProperty, "ImageSourceForms");
                border.Content = image;
                grid.Children.Add(border);

                var firstStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(firstStack, 1);

                var label1 = new Label
                {
                    Style = FindStyle("Prinovo.Text.Medium"),
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(0, 0, 0, -10),
                    LineBreakMode = LineBreakMode.WordWrap,
                    HorizontalOptions = LayoutOptions.Center
                };
                label1.SetBinding(Label.TextProperty, "String1");
                firstStack.Children.Add(label1);

                var label2 = new Label
                {
                    Style = FindStyle("Prinovo.Text"),
                    Margin = new Thickness(0, -2, 0, 0),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalOptions = LayoutOptions.Center
                };
                label2.SetBinding(Label.TextProperty, "String2");
                firstStack.Children.Add(label2);
                grid.Children.Add(firstStack);

                var secondStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center
                };
                Grid.SetColumn(secondStack, 3);

                // This label and the ones after it center their text within the label, whereas
                // label1 centers the label itself in its column.
                var label3 = new Label
                {
                    Style = FindStyle("Prinovo.Text.Medium"),
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(0, 0, 0, -10),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label3.SetBinding(Label.TextProperty, "String3");
                secondStack.Children.Add(label3);

                var label4 = new Label
                {
                    Style = FindStyle("Prinovo.Text"),
                    Margin = new Thickness(0, -2, 0, 0),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label4.SetBinding(Label.TextProperty, "String4");
                secondStack.Children.Add(label4);
                grid.Children.Add(secondStack);

                var thirdStack = new StackLayout
                {
                    Orientation = StackOrientation.Vertical,
                    VerticalOptions = LayoutOptions.Center,
                    Margin = new Thickness(0, 0, 12, 0)
                };
                Grid.SetColumn(thirdStack, 5);

                var label5 = new Label
                {
                    Style = FindStyle("Prinovo.Text.Medium"),
                    FontAttributes = FontAttributes.Bold,
                    Margin = new Thickness(0, 0, 0, -10),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label5.SetBinding(Label.TextProperty, "String5");
                thirdStack.Children.Add(label5);

                var label6 = new Label
                {
                    Style = FindStyle("Prinovo.Text"),
                    Margin = new Thickness(0, -2, 0, 0),
                    LineBreakMode = LineBreakMode.TailTruncation,
                    HorizontalTextAlignment = TextAlignment.Center
                };
                label6.SetBinding(Label.TextProperty, "String6");
                thirdStack.Children.Add(label6);
                grid.Children.Add(thirdStack);

                // The separator sits in row 1 and spans all six columns. It is inset 12 units on
                // each side, matching the badge's left margin and the last stack's right margin.
                var line = new BoxView
                {
                    Style = FindStyle("Prinovo.HorizontalLine.Light"),
                    Margin = new Thickness(12, 0, 12, 0)
                };
                Grid.SetRow(line, 1);
                Grid.SetColumn(line, 0);
                Grid.SetColumnSpan(line, 6);
                grid.Children.Add(line);

                return grid;
            }

            /// <summary>
            /// Returns the first Style found under key, checking the elements in parentValues in
            /// order and then the current application's resources. If nothing holds the key, it
            /// returns null and the control keeps its default look. A resource under the key that
            /// is not a Style makes the cast throw an InvalidCastException.
            /// </summary>
            private Style FindStyle(string key)
            {
                if (parentValues != null)
                {
                    foreach (var parent in parentValues)
                    {
                        // Only VisualElement entries are searched, and any other object in
                        // parentValues is skipped.
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out var value))
                            return (Style)value;
                    }
                }

                // Application.Current can be null before an application object exists, hence the
                // null-conditional check.
                var application = Application.Current;
                if (application?.Resources != null && application.Resources.TryGetValue(key, out var appValue))
                    return (Style)appValue;

                return null;
            }
        }
    }
}

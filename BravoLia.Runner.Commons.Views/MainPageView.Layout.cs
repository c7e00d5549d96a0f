/*
 * Builds the main page in code and binds each element by path to the view model that is the page's
 * binding context, so every path string here must match a member of that view model. Taps go
 * through gesture recognizers bound to commands rather than through buttons.
 */
using BravoLia.Runner.Commons.Views.Controls;
using BravoLia.Runner.Commons.Views.Converters;
using BravoLia.Runner.Commons.Views.Resources;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.Views {
    public partial class MainPageView : ContentPage {
        // Named elements that ScrollView_Scrolled animates.
        private Label sampleLabel;
        private Grid buttonsArea;
        private Label labelFastStart;
        private Label labelStart;
        private Image imageFastStartActivity;
        private HorizontalHistogramControl chartCalories;
        private StackLayout listCharts;

        /// <summary>
        /// The page is built in code, as MainListView is: the GPS and battery warning above the two start buttons,
        /// which shrink into a bar as the page scrolls, then the summary rows, the calories chart and the weekly
        /// charts, each from the templates of MainPageView.ChartTemplate and .SummaryTemplate.
        /// </summary>
        private void InitializeComponent() {
            Resources = new CommonResources();
            BackgroundColor = (Color)FindResource("ColorBackgroudPrinovo");

            sampleLabel = new Label {
                Margin = new Thickness(12, 24, 12, 0),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("Prinovo.Text.Medium")
            };
            sampleLabel.SetBinding(Label.TextProperty, "GPSandBatteryMessage");
            sampleLabel.SetBinding(IsVisibleProperty, "ShowGPSandBatteryMessage");
            AddTap(sampleLabel, "GPSandBatteryMessageCommand");

            imageFastStartActivity = new Image {
                HeightRequest = 48,
                Source = (ImageSource)new ImageResourceExtension {
                    Source = "BravoLia.Runner.Commons.Views.Resources.Image.Others.icon_full.jpg"
                }.ProvideValue(null)
            };
            labelFastStart = CreateButtonLabel("TextResource[String_FastStart]");
            var fastStart = new StackLayout { VerticalOptions = LayoutOptions.Center };
            fastStart.Children.Add(imageFastStartActivity);
            fastStart.Children.Add(labelFastStart);
            AddTap(fastStart, "FastStartCommand");

            labelStart = CreateButtonLabel("TextResource[String_Start]");
            var start = new StackLayout { BackgroundColor = (Color)FindResource("ColorYellowPrinovo") };
            start.Children.Add(labelStart);
            AddTap(start, "StartCommand");

            buttonsArea = new Grid { HeightRequest = 130, Margin = new Thickness(0, 200, 0, 0) };
            buttonsArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonsArea.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
            buttonsArea.Children.Add(fastStart, 0, 0);
            buttonsArea.Children.Add(start, 1, 0);

            var summaries = new StackLayout { Spacing = 0, BackgroundColor = Color.White };
            BindableLayout.SetItemTemplate(summaries, CreateSummaryItemTemplate());
            summaries.SetBinding(BindableLayout.ItemsSourceProperty, "Summaries");

            chartCalories = new HorizontalHistogramControl { ChartHeight = 170 };
            chartCalories.SetBinding(HorizontalHistogramControl.ChartTitleProperty, "TextResource[String_CaloriesPerWeek]");
            chartCalories.SetValue(HorizontalHistogramControl.ChartColorProperty, FindResource("ColorRedPrinovo"));
            chartCalories.SetBinding(HorizontalHistogramControl.ChartListProperty, "CaloriesChartList");
            chartCalories.SetBinding(HorizontalHistogramControl.TrialModeProperty, "IsPremium", converter: new InvertBoolean());
            chartCalories.SetBinding(HorizontalHistogramControl.TrialModeCommandProperty, "GoToPremiumCommand");

            listCharts = new StackLayout();
            BindableLayout.SetItemTemplate(listCharts, CreateChartTemplate());
            listCharts.SetBinding(BindableLayout.ItemsSourceProperty, "Charts");

            var pageStack = new StackLayout { Spacing = 0 };
            pageStack.Children.Add(sampleLabel);
            pageStack.Children.Add(buttonsArea);
            pageStack.Children.Add(summaries);
            pageStack.Children.Add(chartCalories);
            pageStack.Children.Add(listCharts);

            var scrollView = new ScrollView { Content = pageStack };
            scrollView.Scrolled += ScrollView_Scrolled;
            Content = scrollView;
        }

        /// <summary>
        /// Used for both start buttons; textPath is a binding path such as
        /// TextResource[String_Start], so the caption comes from the bound text and is not a fixed
        /// string.
        /// </summary>
        private Label CreateButtonLabel(string textPath) {
            var label = new Label {
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Style = (Style)FindResource("Prinovo.Text.Medium")
            };
            label.SetBinding(Label.TextProperty, textPath);
            return label;
        }

        /// <summary>
        /// The command is bound on the recognizer rather than on the view. It resolves against the
        /// binding context the recognizer gets from its view, so a path that does not match leaves
        /// the tap doing nothing.
        /// </summary>
        private static void AddTap(View view, string commandPath) {
            var tap = new TapGestureRecognizer();
            tap.SetBinding(TapGestureRecognizer.CommandProperty, commandPath);
            view.GestureRecognizers.Add(tap);
        }
    }
}

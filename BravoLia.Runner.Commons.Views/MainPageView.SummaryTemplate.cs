/*
 * Builds the row template for a summary list in code. Each row is a ripple-on-touch effects view
 * whose tap runs the item's Command1 with its ItemKey. Inside it, a grid holds a round icon and
 * three value-and-caption columns above a thin divider. Bindings are path strings resolved against
 * each row's binding context, so the item must expose these names. Styles and colours come through
 * FindResource.
 */
using FFImageLoading.Forms;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.EffectsView;
using Xamarin.Forms;
using Xamarin.Forms.Internals;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views {
	public partial class MainPageView : ContentPage {

		private DataTemplate CreateSummaryItemTemplate() {
			// The factory runs for each row it creates, so each row gets its own views, gesture
			// recognizer and resource lookups.
			return new DataTemplate(() => {
				var effectsView = new SfEffectsView {
					TouchDownEffects = SfEffects.Ripple,
					HighlightColor = (Color)FindResource("ColorYellowPrinovo20")
				};

				var tap = new TapGestureRecognizer();
				tap.SetBinding(TapGestureRecognizer.CommandProperty, "Command1");
				tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, "ItemKey");
				effectsView.GestureRecognizers.Add(tap);

				var grid = new Grid();
				// After one fixed 60-unit icon column, the rest is split 8:1:8:1:8 over 26 stars.
				// On a 320-wide row, 260 remains, giving 80 per value column and 10 per spacer.
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(60) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
				grid.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(8, GridUnitType.Star) });
				// 54 is the 48-unit icon border plus its 6-unit top margin; the second row is a
				// 1-unit strip for the divider.
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(54) });
				grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1) });

				// A corner radius of 24 is half of the 48 side, so the border draws as a circle
				// filled from Color1.
				var border = new SfBorder {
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

				var image = new CachedImage {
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

				var firstStack = new StackLayout {
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(firstStack, 1);

				// Unlike the shared value label, this one wraps words and centres the label view
				// rather than its text. The negative bottom margin pulls the caption up beneath
				// it.
				var firstValue = new Label {
					Style = (Style)FindResource("Prinovo.Text.Medium"),
					FontAttributes = FontAttributes.Bold,
					Margin = new Thickness(0, 0, 0, -10),
					LineBreakMode = LineBreakMode.WordWrap,
					HorizontalOptions = LayoutOptions.Center
				};
				firstValue.SetBinding(Label.TextProperty, "String1");
				firstStack.Children.Add(firstValue);

				var firstCaption = new Label {
					Style = (Style)FindResource("Prinovo.Text"),
					Margin = new Thickness(0, -2, 0, 0),
					LineBreakMode = LineBreakMode.TailTruncation,
					HorizontalOptions = LayoutOptions.Center
				};
				firstCaption.SetBinding(Label.TextProperty, "String2");
				firstStack.Children.Add(firstCaption);
				grid.Children.Add(firstStack);

				var secondStack = new StackLayout {
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.Center
				};
				Grid.SetColumn(secondStack, 3);
				// Columns 3 and 5 follow the 1-star spacer columns 2 and 4, which stay empty.
				secondStack.Children.Add(CreateValueLabel("String3"));
				secondStack.Children.Add(CreateCaptionLabel("String4"));
				grid.Children.Add(secondStack);

				var thirdStack = new StackLayout {
					Orientation = StackOrientation.Vertical,
					VerticalOptions = LayoutOptions.Center,
					Margin = new Thickness(0, 0, 12, 0)
				};
				Grid.SetColumn(thirdStack, 5);
				thirdStack.Children.Add(CreateValueLabel("String5"));
				thirdStack.Children.Add(CreateCaptionLabel("String6"));
				grid.Children.Add(thirdStack);

				var line = new BoxView {
					Style = (Style)FindResource("Prinovo.HorizontalLine.Light"),
					Margin = new Thickness(12, 0, 12, 0)
				};
				// Row 1 spanning all six columns makes the divider run the full row width, inset
				// 12 on each side.
				Grid.SetRow(line, 1);
				Grid.SetColumn(line, 0);
				Grid.SetColumnSpan(line, 6);
				grid.Children.Add(line);

				effectsView.Content = grid;
				return effectsView;
			});
		}

		private Label CreateValueLabel(string path) {
			var label = new Label {
				Style = (Style)FindResource("Prinovo.Text.Medium"),
				FontAttributes = FontAttributes.Bold,
				Margin = new Thickness(0, 0, 0, -10),
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalTextAlignment = TextAlignment.Center
			};
			label.SetBinding(Label.TextProperty, path);
			return label;
		}

		private Label CreateCaptionLabel(string path) {
			var label = new Label {
				Style = (Style)FindResource("Prinovo.Text"),
				Margin = new Thickness(0, -2, 0, 0),
				LineBreakMode = LineBreakMode.TailTruncation,
				HorizontalTextAlignment = TextAlignment.Center
			};
			label.SetBinding(Label.TextProperty, path);
			return label;
		}

		/// <summary>
		/// Checks the page's own resources first, then the application's. The application indexer
		/// throws KeyNotFoundException when neither has the key, and callers' casts throw if the
		/// value is another type.
		/// </summary>
		private object FindResource(string key) {
			if (Resources != null && Resources.TryGetValue(key, out var value)) {
				return value;
			}
			return Application.Current.Resources[key];
		}
	}
}

/*
 * A Xamarin.Forms view that shows a titled line chart whose data, colour and trial state come from
 * bindable properties. Each property-changed callback copies the new value either onto a named
 * XAML element or into a plain Model property. The data, colour and trial callbacks then call
 * update, which pushes all three values onto the series, the colour circle and the premium button
 * together. In trial mode the chart shows a cached sine-wave sample in light grey instead of the
 * bound items. AnimateIfVisible takes the current scroll offset and plays the series animations
 * once, when the control first reaches the visible window.
 */
using System;
using System.Collections.Generic;
using BravoLia.Runner.Commons.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorizontalLineControl : ContentView
    {
        public static readonly BindableProperty ChartTitleProperty = BindableProperty.Create(
          propertyName: nameof(ChartTitle),
          returnType: typeof(string),
          declaringType: typeof(HorizontalLineControl),
          defaultValue: "",
          propertyChanged: ChartTitlePropertyChanged);

        public static readonly BindableProperty ChartColorProperty = BindableProperty.Create(
          propertyName: nameof(ChartColor),
          returnType: typeof(Color),
          declaringType: typeof(HorizontalLineControl),
          defaultValue: Color.Black,
          propertyChanged: ChartColorPropertyChanged);

        public static readonly BindableProperty TrialModeProperty = BindableProperty.Create(
          propertyName: nameof(TrialMode),
          returnType: typeof(bool),
          declaringType: typeof(HorizontalLineControl),
          defaultValue: false,
          propertyChanged: TrialModePropertyChanged);

        public static readonly BindableProperty TrialModeCommandProperty = BindableProperty.Create(
          propertyName: nameof(TrialModeCommand),
          returnType: typeof(System.Windows.Input.ICommand),
          declaringType: typeof(HorizontalLineControl),
          defaultValue: null,
          propertyChanged: OnTrialModeCommandPropertyChanged);

        public static readonly BindableProperty ChartListProperty = BindableProperty.Create(
         propertyName: nameof(ChartList),
         returnType: typeof(IEnumerable<object>),
         declaringType: typeof(HorizontalLineControl),
         defaultValue: null,
         propertyChanged: ChartListPropertyChanged);

        public static readonly BindableProperty ChartHeightProperty = BindableProperty.Create(
         propertyName: nameof(ChartHeight),
         returnType: typeof(double),
         declaringType: typeof(HorizontalLineControl),
         defaultValue: null,
         propertyChanged: ChartHeightPropertyChanged);

        private static IEnumerable<object> sampleData;
        /// <summary>
        /// The list is built on first read and kept in a static field, so every instance shares it.
        /// Each of the 20 points is labelled "00.0" with value 100 + 50 * sin(i * 3.14 / 10),
        /// spanning about one full period between roughly 50 and 150; for example, i = 5 gives
        /// sin(1.57) ≈ 1, so the value is about 150.
        /// </summary>
        private static IEnumerable<object> SampleData
        {
            get
            {
                if (sampleData == null)
                {
                    var items = new List<GenericItem>();
                    int max = 20;
                    for (int i = 0; i < 20; i++)
                    {
                        var item = new GenericItem
                        {
                            String1 = "00.0",
                            Double1 = 100 + 50 * Math.Sin(i * 3.14 / (max / 2))
                        };
                        items.Add(item);
                    }
                    sampleData = items;
                }
                return sampleData;
            }
        }

        public string ChartTitle
        {
            get { return (string)GetValue(ChartTitleProperty); }
            set
            {
                // The setter compares against the label's current text, not the stored property
                // value, and skips SetValue when the label already shows it. Bindings call
                // SetValue directly and never pass through this check.
                if (TitleLabel.Text != value)
                {
                    SetValue(ChartTitleProperty, value);
                }
            }
        }

        /// <summary>
        /// Runs for both bindings and the CLR setter, so the label always follows the property.
        /// </summary>
        static void ChartTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var tappedText = (string)newValue;
            var control = (HorizontalLineControl)bindable;
            control.TitleLabel.Text = tappedText;
        }

        public Color ChartColor
        {
            get { return (Color)GetValue(ChartColorProperty); }
            set
            {
                SetValue(ChartColorProperty, value);
            }
        }

        static void ChartColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Stores the colour and then refreshes everything. The series and the circle get this
            // colour only while trial mode is off.
            var control = (HorizontalLineControl)bindable;
            control.ModelColor = (Color)newValue;
            control.update();
        }

        public bool TrialMode
        {
            get { return (bool)GetValue(TrialModeProperty); }
            set
            {
                SetValue(TrialModeProperty, value);
            }
        }

        static void TrialModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Switching the mode refreshes the data, the colour and the button together, because
            // update reads all three Model values.
            var control = (HorizontalLineControl)bindable;
            control.ModelTrialMode = (bool)newValue;
            control.update();
        }

        public System.Windows.Input.ICommand TrialModeCommand
        {
            get { return (System.Windows.Input.ICommand)GetValue(TrialModeCommandProperty); }
            set
            {
                SetValue(TrialModeCommandProperty, value);
            }
        }

        static void OnTrialModeCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The command is set straight on the button, which update shows only in trial mode.
            var control = (HorizontalLineControl)bindable;
            control.buttonPremium.Command = (System.Windows.Input.ICommand)newValue;
        }

        public IEnumerable<object> ChartList
        {
            get { return (IEnumerable<object>)GetValue(ChartListProperty); }
            set
            {
                SetValue(ChartListProperty, value);
            }
        }

        static void ChartListPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // A null list clears the series outside trial mode, since update assigns ModelItems
            // unchanged.
            var control = (HorizontalLineControl)bindable;
            control.ModelItems = (IEnumerable<object>)newValue;
            control.update();
        }

        public double ChartHeight
        {
            get { return (double)GetValue(ChartHeightProperty); }
            set
            {
                SetValue(ChartHeightProperty, value);
            }
        }

        static void ChartHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Only the chart's requested height changes; the title and circle keep their own
            // layout.
            var control = (HorizontalLineControl)bindable;

            control.chartObject.HeightRequest = (double)newValue;
        }

        /// <summary>
        /// These hold the latest bound values for update. Setting them directly does not call
        /// update, so the view is not refreshed until the next bindable change.
        /// </summary>
        public IEnumerable<object> ModelItems { get; set; }
        public bool ModelTrialMode { get; set; }
        public Color ModelColor { get; set; }

        public HorizontalLineControl()
        {
            InitializeComponent();

        }

        /// <summary>
        /// When ModelTrialMode is true, the button is shown and the sample data and grey colour
        /// replace the bound items and colour. When it is false, the button is hidden and the bound
        /// values are used.
        /// </summary>
        void update()
        {
            buttonPremium.IsVisible = this.ModelTrialMode;
            LineSeries.ItemsSource = ModelTrialMode ? SampleData : ModelItems;
            ColorCircle.BackgroundColor = ModelTrialMode ? SampleColor : ModelColor;
            this.LineSeries.Color = ModelTrialMode ? SampleColor : ModelColor;
        }

        private static Color SampleColor = Color.LightGray;
        /// <summary>
        /// Per-instance flag. Once set, it is never cleared, so the animation plays at most once
        /// for each control.
        /// </summary>
        bool animationShown = false;
        public void AnimateIfVisible(double scrollY)
        {
            if (!animationShown)
            {
                double windowHeight = Application.Current.MainPage.Height;
                //get control offset over window
                double offsetY = this.Y;
                // Each Y is relative to its parent, so summing Y up the chain of VisualElement
                // ancestors gives the control's offset within the scrolled content. The walk stops
                // at the first ancestor that is not a VisualElement.
                Element parent = this.Parent;
                while (parent is VisualElement pv)
                {
                    offsetY += pv.Y;
                    parent = parent.Parent;
                }
                // The top edge has entered the viewport once it lies above the window's bottom
                // plus the scroll. For example, with window 800 and scrollY 300, an offset of 1000
                // animates (1100 > 1000), while an offset of 1200 waits for more scrolling.
                if (windowHeight + scrollY > offsetY)
                {
                    // Series may be null before the chart is populated. The flag is still set, so
                    // no later call retries the animation.
                    if (this.chartObject.Series != null)
                    {
                        foreach (var series in this.chartObject.Series)
                        {
                            series.Animate();
                        }
                    }
                    animationShown = true;
                }
            }
        }

    }
}

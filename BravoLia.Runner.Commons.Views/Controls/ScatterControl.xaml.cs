/*
 * A Xamarin.Forms view wraps a Syncfusion scatter chart and exposes bindable properties that push
 * their values into the named XAML elements. Title, height and command go straight to their
 * elements. Color, list and trial-mode changes are first copied into the Model* properties, and
 * then update() rebuilds the series source, series color, color circle and premium button from
 * those three values together. In trial mode, a shared random sample of 100 light-gray points
 * replaces the real data. Axis label callbacks are relayed to the LabelXCreated and LabelYCreated
 * events, and AnimateIfVisible plays the series animations once, when the control first reaches
 * the visible part of the page.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;
using BravoLia.Runner.Commons.ViewModels;
using Syncfusion.SfChart.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScatterControl : ContentView
    {
        public ScatterControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Static, so every instance shares it: SampleDataScatter builds it on first use, and all
        /// controls in trial mode then show the same points for the life of the process.
        /// </summary>
        private static IEnumerable<object> sampleDataScatter;
        /// <summary>
        /// Becomes true after the first animation and is never reset, so each instance animates at
        /// most once.
        /// </summary>
        private bool animationShown;
        public static readonly BindableProperty ChartTitleProperty = BindableProperty.Create(
            propertyName: "ChartTitle",
            returnType: typeof(string),
            declaringType: typeof(ScatterControl),
            defaultValue: "",
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: ChartTitlePropertyChanged);

        public string ChartTitle
        {
            get { return (string)GetValue(ChartTitleProperty); }
            set
            {
                // Skips SetValue when the label already shows the text; bindings set the property
                // through SetValue and bypass this check.
                if (TitleLabel.Text != value)
                {
                    SetValue(ChartTitleProperty, value);
                }
            }
        }

        private static void ChartTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            ((ScatterControl)bindable).TitleLabel.Text = (string)newValue;
        }

        public static readonly BindableProperty ChartColorProperty = BindableProperty.Create(
            propertyName: nameof(ChartColor),
            returnType: typeof(Color),
            declaringType: typeof(ScatterControl),
            defaultValue: Color.Black,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: ChartColorPropertyChanged);

        public Color ChartColor
        {
            get { return (Color)GetValue(ChartColorProperty); }
            set { SetValue(ChartColorProperty, value); }
        }

        private static void ChartColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // Stores the color and calls update(), because in trial mode the sample color must
            // still win over this value.
            var control = ((ScatterControl)bindable);
            control.ModelColor = (Color)newValue;
            control.update();
        }

        /// <summary>
        /// The Model* properties hold the latest values from the bindable properties; setting them
        /// directly does not call update(), so a change only shows after the next update().
        /// </summary>
        public IEnumerable<object> ModelItems { get; set; }

        public bool ModelTrialMode { get; set; }
        public Color ModelColor { get; set; }
        /// <summary>
        /// Shared gray used for both the series and the circle while in trial mode.
        /// </summary>
        private static Color SampleColor = Color.LightGray;

        public static readonly BindableProperty TrialModeProperty = BindableProperty.Create(
            propertyName: nameof(TrialMode),
            returnType: typeof(bool),
            declaringType: typeof(ScatterControl),
            defaultValue: false,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
           propertyChanged: TrialModePropertyChanged);

        public bool TrialMode
        {
            get { return (bool)GetValue(TrialModeProperty); }
            set { SetValue(TrialModeProperty, value); }
        }

        private static void TrialModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = ((ScatterControl)bindable);
            // Toggling trial mode switches the data, the colors and the premium button at once
            // through update().
            control.ModelTrialMode = (bool)newValue;
            control.update();
        }

        public static readonly BindableProperty TrialModeCommandProperty = BindableProperty.Create(
            propertyName: nameof(TrialModeCommand),
            returnType: typeof(ICommand),
            declaringType: typeof(ScatterControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay, validateValue: null, OnTrialModeCommandPropertyChanged);

        public ICommand TrialModeCommand
        {
            get { return (ICommand)GetValue(TrialModeCommandProperty); }
            set
            { SetValue(TrialModeCommandProperty, value); }
        }

        private static void OnTrialModeCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (ScatterControl)bindable;
            // The premium button gets the command directly; its visibility is handled separately
            // in update().
            control.buttonPremium.Command = (ICommand)newValue;
        }

        public static readonly BindableProperty ChartListProperty = BindableProperty.Create(
            propertyName: nameof(ChartList),
            returnType: typeof(IEnumerable<object>),
            declaringType: typeof(ScatterControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: ChartListPropertyChanged);

        public IEnumerable<object> ChartList
        {
            get { return (IEnumerable<object>)GetValue(ChartListProperty); }
            set { SetValue(ChartListProperty, value); }
        }

        private static void ChartListPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = ((ScatterControl)bindable);
            // A null list is stored as is; if trial mode is off, update() passes that null
            // straight to the series as its source.
            control.ModelItems = (IEnumerable<object>)newValue;
            control.update();
        }


        public static readonly BindableProperty ChartHeightProperty = BindableProperty.Create(
            propertyName: nameof(ChartHeight),
            returnType: typeof(double),
            declaringType: typeof(ScatterControl),
            defaultValue: null,
            defaultBindingMode: BindingMode.OneWay,
            validateValue: null,
            propertyChanged: ChartHeightPropertyChanged);

        public double ChartHeight
        {
            get { return (double)GetValue(ChartHeightProperty); }
            set { SetValue(ChartHeightProperty, value); }
        }

        private static void ChartHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = ((ScatterControl)bindable);
            // Only the chart's requested height changes; the title and the other elements keep
            // their size.
            control.chartObject.HeightRequest = (double)newValue;
        }


        /// <summary>
        /// Each of the color, list and trial-mode callbacks calls this, so the order in which they
        /// are set does not matter; for example, a ChartList set while TrialMode is true stays
        /// hidden behind the sample data until TrialMode becomes false.
        /// </summary>
        void update()
        {
            buttonPremium.IsVisible = ModelTrialMode;
            ScatterSeries.ItemsSource = ModelTrialMode ? SampleDataScatter : ModelItems;
            ColorCircle.BackgroundColor = ModelTrialMode ? SampleColor : ModelColor;
            ScatterSeries.Color = ModelTrialMode ? SampleColor : ModelColor;
        }

        public delegate void LabelEvent(object sender, ChartAxisLabelEventArgs e);

        public event LabelEvent LabelXCreated;
        public event LabelEvent LabelYCreated;

        /// <summary>
        /// Passes the chart's label event on to subscribers, if there are any, so that they can
        /// change the label text; the Y handler below works the same way.
        /// </summary>
        void labelFormatX(object sender, ChartAxisLabelEventArgs e)
        {
            if (LabelXCreated != null)
            {
                LabelXCreated(sender, e);
            }
        }

        void labelFormatY(object sender, ChartAxisLabelEventArgs e)
        {
            if (LabelYCreated != null)
            {
                LabelYCreated(sender, e);
            }
        }

        /// <summary>
        /// Lazily creates the static sample on the first read; later reads return the same list.
        /// </summary>
        private static IEnumerable<object> SampleDataScatter
        {
            get
            {
                if (sampleDataScatter == null)
                    SetSampleModelScatter();

                return sampleDataScatter;
            }
        }

        private static void SetSampleModelScatter()
        {
            // Seeded with the current millisecond (0–999), so the sample comes from at most 1000
            // different seeds.
            var rand = new Random(DateTime.Now.Millisecond);

            var model = new List<GenericItem>();
            // Makes 100 points, each with Double1 and Double2 in the range 0 up to but not
            // including 100.
            for (var i = 0; i < 100; i++)
            {
                var item = new GenericItem
                {
                    Double1 = rand.NextDouble() * 100,
                    Double2 = rand.NextDouble() * 100,
                };
                model.Add(item);
            }

            sampleDataScatter = model;
        }

        /// <summary>
        /// scrollY is the current scroll offset; the control counts as visible once its top is
        /// above the bottom edge of the scrolled page.
        /// </summary>
        public void AnimateIfVisible(double scrollY)
        {
            if (animationShown == false)
            {
                var height = Application.Current.MainPage.Height;
                var orY = this.Y;
                var ancestor = this.Parent as VisualElement;
                while (ancestor != null)
                {
                    // Adds up the Y offsets of the ancestors that are VisualElements to place the
                    // control's top relative to the outer layout.
                    orY = orY + ancestor.Y;
                    ancestor = ancestor.Parent as VisualElement;
                }
                // Example: a page height of 800 and scrollY of 200 give 1000; a top at 950 passes
                // the check, while a top at 1100 waits for more scrolling.
                if ((height + scrollY) > orY)
                {
                    if (chartObject.Series != null)
                        foreach (var serie in chartObject.Series)
                        {
                            serie.Animate();
                        }
                    // Set even when Series is null, so in that case no animation is attempted on
                    // later calls.
                    animationShown = true;
                }
            }
        }
    }
}

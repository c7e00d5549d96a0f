/*
 * A Xamarin.Forms view that shows a titled column chart and passes its bindable properties through
 * to the chart. Each change callback either copies the new value into a plain Model* property or
 * writes it straight into a named XAML element. The color, trial-mode and list callbacks then call
 * update. update either shows generated sample data in light gray with the premium button visible,
 * or shows the bound items and color. AnimateIfVisible takes the current scroll offset and plays
 * the series animations once the control's top scrolls into view.
 */
using BravoLia.Runner.Commons.ViewModels;

using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Input;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class HorizontalHistogramControl : ContentView
    {
        /// <summary>
        /// One static color, used for both the color circle and the series whenever trial mode is
        /// on.
        /// </summary>
        private static Color SampleColor = Color.LightGray;
        private static IEnumerable<object> sampleData;
        /// <summary>
        /// Builds 20 items on first use and caches them in a static field, so every instance shares
        /// one list. Double1 follows one sine period around 100 with amplitude 50, because d / 2 is
        /// integer division giving 10. For example, i = 5 gives 100 + 50·sin(1.57) ≈ 150, and i =
        /// 15 gives about 50.
        /// </summary>
        private static IEnumerable<object> SampleData
        {
            get
            {
                if (sampleData == null)
                {
                    var list = new List<GenericItem>();
                    var d = 20;
                    for (int i = 0; i < d; i++)
                    {
                        var item = new GenericItem() { String1 = "00.0", Double1 = 100.0 + 50 * Math.Sin(i * 3.14 / (d / 2))};
                        list.Add(item);
                    }
                    sampleData = list;
                }
                return sampleData;
            }
        }

        #region Public Variables

        public static readonly BindableProperty ChartTitleProperty =
            BindableProperty.Create(nameof(ChartTitle), typeof(string), typeof(HorizontalHistogramControl), "", defaultBindingMode: BindingMode.TwoWay, propertyChanged: ChartTitlePropertyChanged);

        public string ChartTitle
        {
            get { return (string)GetValue(ChartTitleProperty); }
            set
            {
                // This setter skips SetValue when the label already shows the value. Bindings call
                // SetValue directly, so they bypass this check.
                if (TitleLabel.Text != value)
                {
                    SetValue(ChartTitleProperty, value);
                }
            }
        }

        /// <summary>
        /// Keeps TitleLabel in sync with the property. The "" default raises no callback, so the
        /// label keeps its XAML text until a value is assigned.
        /// </summary>
        private static void ChartTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thisControl = (HorizontalHistogramControl)bindable;
            thisControl.TitleLabel.Text = (string)newValue;
        }

        public static readonly BindableProperty ChartColorProperty =
            BindableProperty.Create(nameof(ChartColor), typeof(Color), typeof(HorizontalHistogramControl), Color.Black, defaultBindingMode: BindingMode.TwoWay, propertyChanged: ChartColorPropertyChanged);

        public Color ChartColor
        {
            get { return (Color)GetValue(ChartColorProperty); }
            set
            {
                SetValue(ChartColorProperty, value);
            }
        }

        /// <summary>
        /// The color is stored even in trial mode, but update keeps showing SampleColor until trial
        /// mode is turned off.
        /// </summary>
        private static void ChartColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thisControl = (HorizontalHistogramControl)bindable;
            thisControl.ModelColor = (Color)newValue;
            thisControl.update();
        }

        public static readonly BindableProperty TrialModeProperty =
            BindableProperty.Create(nameof(TrialMode), typeof(bool), typeof(HorizontalHistogramControl), default(bool), defaultBindingMode: BindingMode.TwoWay, propertyChanged: TrialModePropertyChanged);

        public bool TrialMode
        {
            get { return (bool)GetValue(TrialModeProperty); }
            set
            {
                SetValue(TrialModeProperty, value);
            }
        }

        private static void TrialModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thisControl = (HorizontalHistogramControl)bindable;
            thisControl.ModelTrialMode = (bool)newValue;
            thisControl.update();
        }

        public static readonly BindableProperty TrialModeCommandProperty =
            BindableProperty.Create(nameof(TrialModeCommand), typeof(ICommand), typeof(HorizontalHistogramControl), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: OnTrialModeCommandPropertyChanged);

        public ICommand TrialModeCommand
        {
            get { return (ICommand)GetValue(TrialModeCommandProperty); }
            set { SetValue(TrialModeCommandProperty, value); }
        }

        /// <summary>
        /// Hands the command straight to buttonPremium, which update shows only in trial mode.
        /// </summary>
        private static void OnTrialModeCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (HorizontalHistogramControl)bindable;
            control.buttonPremium.Command = (ICommand)newValue;
        }


        public static readonly BindableProperty ChartListProperty =
            BindableProperty.Create(nameof(ChartList), typeof(IEnumerable<object>), typeof(HorizontalHistogramControl), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: ChartListPropertyChanged);

        public IEnumerable<object> ChartList
        {
            get { return (IEnumerable<object>)GetValue(ChartListProperty); }
            set
            {
                SetValue(ChartListProperty, value);
            }
        }

        /// <summary>
        /// A null list becomes a null ModelItems. Outside trial mode, that null is given to the
        /// series as its ItemsSource.
        /// </summary>
        private static void ChartListPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thisControl = (HorizontalHistogramControl)bindable;
            thisControl.ModelItems = (IEnumerable<object>)newValue;
            thisControl.update();
        }

        public static readonly BindableProperty ChartHeightProperty =
            BindableProperty.Create(nameof(ChartHeight), typeof(double), typeof(HorizontalHistogramControl), null, defaultBindingMode: BindingMode.TwoWay, propertyChanged: ChartHeightPropertyChanged);

        public double ChartHeight
        {
            get { return (double)GetValue(ChartHeightProperty); }
            set
            {
                SetValue(ChartHeightProperty, value);
            }
        }

        /// <summary>
        /// Only changes the chart's HeightRequest. It does not call update.
        /// </summary>
        private static void ChartHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var thisControl = (HorizontalHistogramControl)bindable;
            thisControl.chartObject.HeightRequest = (double)newValue;
        }

        /// <summary>
        /// The Model* properties hold the last values received through the bindable properties, and
        /// update reads them. Setting them directly changes nothing on screen until the next update
        /// call.
        /// </summary>
        public IEnumerable<object> ModelItems { get; set; }

        public bool ModelTrialMode { get; set; }

        public Color ModelColor { get; set; }

        #endregion

        #region Constructor

        public HorizontalHistogramControl()
        {
            InitializeComponent();
        }

        #endregion

        #region Animation Methods

        /// <summary>
        /// Adds up the Y offsets of every VisualElement ancestor to get the control's top relative
        /// to the root. That top is compared with the main page height plus the scroll offset. For
        /// example, with a page height of 800, a scroll of 300 and a top of 1000, 1100 &gt; 1000,
        /// so the series animate.
        /// </summary>
        public void AnimateIfVisible(double scrollY)
        {
            if (!animationShown)
            {
                double displayHeight = Application.Current.MainPage.Height;
                double controlY = this.Y;
                var parent = this.Parent as VisualElement;
                while (parent != null)
                {
                    controlY += parent.Y;
                    parent = parent.Parent as VisualElement;
                }
                if (displayHeight + scrollY > controlY) // this control becomes visible
                {
                    // animationShown is set even when there are no series, so a chart filled later
                    // is not animated by this method.
                    if (chartObject.Series != null)
                    {
                        foreach (var o in chartObject.Series)
                        {
                            o.Animate();
                        }
                    }
                    animationShown = true;
                }
            }
        }

        /// <summary>
        /// Once true, AnimateIfVisible does nothing, so each instance animates at most once.
        /// </summary>
        bool animationShown = false;

        #endregion

        #region Private Methods
        /// <summary>
        /// Every assignment depends on ModelTrialMode, and three callbacks call this method, so the
        /// display reflects whichever values have arrived so far. Before ChartColor is set,
        /// ModelColor holds the default Color.
        /// </summary>
        private void update()
        {
            buttonPremium.IsVisible = ModelTrialMode;
            ColumnSeries.ItemsSource = ModelTrialMode ? SampleData : ModelItems;
            ColorCircle.BackgroundColor = ModelTrialMode ? SampleColor : ModelColor;
            ColumnSeries.Color = ModelTrialMode ? SampleColor : ModelColor;
        }

        #endregion
    }
}

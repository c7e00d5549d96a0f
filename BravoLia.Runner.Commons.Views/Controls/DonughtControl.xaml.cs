/*
 * Shows a donut chart series together with a title label and a premium button, all set through
 * bindable properties. The chart list, color and trial-mode handlers each copy the new value into
 * a plain Model property and then call update. update picks between the real items and color and a
 * fixed placeholder data set in gray, depending on trial mode. The title, height and command
 * handlers instead write straight into named XAML elements. Because update reads all three Model
 * properties together, any one of them set earlier is re-applied whenever another of the three
 * changes.
 */
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using BravoLia.Runner.Commons.ViewModels;

namespace BravoLia.Runner.Commons.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DonughtControl : ContentView
    {
        /// <summary>
        /// Series color used in place of ModelColor while trial mode is on.
        /// </summary>
        private static  Color SampleColor = Color.LightGray;
        private static  IEnumerable<object> sampleDataDonught;
        /// <summary>
        /// Created on first read and then shared by every instance. It holds ten items with the
        /// same label text, and Double1 climbs by 0.1 from 0.0 to 0.9; for example, 3.00/10.0 gives
        /// 0.3.
        /// </summary>
        private static IEnumerable<object> SampleDataDonught => sampleDataDonught ??=
            new List<GenericItem>
            {
                new GenericItem { String1 = "###", Double1 = 0.00/10.0},
                new GenericItem { String1 = "###", Double1 = 1.00/10.0},
                new GenericItem { String1 = "###", Double1 = 2.00/10.0},   
                new GenericItem { String1 = "###", Double1 = 3.00/10.0},  
                new GenericItem { String1 = "###", Double1 = 4.00/10.0},
                new GenericItem { String1 = "###", Double1 = 5.00/10.0},
                new GenericItem { String1 = "###", Double1 = 6.00/10.0},
                new GenericItem { String1 = "###", Double1 = 7.00/10.0},
                new GenericItem { String1 = "###", Double1 = 8.00/10.0},
                new GenericItem { String1 = "###", Double1 = 9.00/10.0} };

        public static readonly BindableProperty ChartTitleProperty = BindableProperty.Create(nameof(ChartTitle), typeof(string), typeof(DonughtControl), "", BindingMode.OneWay, propertyChanged: ChartTitlePropertyChanged);
        public string ChartTitle
        {
            get => (string)GetValue(ChartTitleProperty);
            set
            {
                // Compares against the label rather than the stored value. Bindings call SetValue
                // directly and skip this setter, so the check only affects code that assigns
                // through ChartTitle.
                if (TitleLabel.Text != value)
                {
                    SetValue(ChartTitleProperty, value);
                }
            }
        }
        private static void ChartTitlePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            DonughtControl view = (DonughtControl)bindable;
            // A null title passes through as null label text.
            view.TitleLabel.Text = (string) newValue;
        }
        
        
        /// <summary>
        /// The changed callback runs only when the value actually changes. The default black is
        /// therefore never copied into ModelColor until a different color is set.
        /// </summary>
        public static readonly BindableProperty ChartColorProperty = BindableProperty.Create(nameof(ChartColor), typeof(Xamarin.Forms.Color), typeof(DonughtControl), Color.Black, BindingMode.OneWay, propertyChanged: ChartColorPropertyChanged);
        public Color ChartColor
        {
            get => (Color)GetValue(ChartColorProperty);
            set
            {
                SetValue(ChartColorProperty, value);
            }
        }
        private static void ChartColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            DonughtControl view = (DonughtControl)bindable;
            // The color is stored before update runs, so it is kept and shown again when trial
            // mode is later switched off.
            view.ModelColor = (Color)newValue;
            view.update();
        }
        
        public static readonly BindableProperty TrialModeProperty = BindableProperty.Create(nameof(TrialMode), typeof(bool), typeof(DonughtControl), default(bool), BindingMode.OneWay, propertyChanged: TrialModePropertyChanged);
        public bool TrialMode
        {
            get => (bool)GetValue(TrialModeProperty);
            set 
            {
                SetValue(TrialModeProperty, value);
            }
        }
        private static void TrialModePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            DonughtControl view = (DonughtControl)bindable;
            // Toggling this swaps both the data and the color in one update, and it also shows or
            // hides the premium button.
            view.ModelTrialMode = (bool)newValue;
            view.update();
        }

        public static readonly BindableProperty TrialModeCommandProperty = BindableProperty.Create(nameof(TrialModeCommand), typeof(System.Windows.Input.ICommand), typeof(DonughtControl), default(System.Windows.Input.ICommand), BindingMode.OneWay, propertyChanged: OnTrialModeCommandPropertyChanged);
        public System.Windows.Input.ICommand TrialModeCommand
        {
            get => (System.Windows.Input.ICommand)GetValue(TrialModeCommandProperty);
            set
            {
                SetValue(TrialModeCommandProperty, value);
            }
        }
        private static void OnTrialModeCommandPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            DonughtControl view = (DonughtControl)bindable;
            // The command goes straight to the button, which is visible only while trial mode is
            // on.
            view.buttonPremium.Command = (System.Windows.Input.ICommand) newValue;
        }
        
        public static readonly BindableProperty ChartListProperty = BindableProperty.Create(nameof(ChartList), typeof(IEnumerable<object>), typeof(DonughtControl), default(IEnumerable<object>), BindingMode.OneWay, propertyChanged: ChartListPropertyChanged);
        public IEnumerable<object> ChartList
        {
            get => (IEnumerable<object>)GetValue(ChartListProperty);
            set
            {
                SetValue(ChartListProperty, value);
            }
        }
        private static void ChartListPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            DonughtControl view = (DonughtControl)bindable;
            // A null list is stored as is, so with trial mode off the series ends up with a null
            // ItemsSource.
            view.ModelItems = (IEnumerable<object>)newValue;
            view.update();
        }
        
        public static readonly BindableProperty ChartHeightProperty = BindableProperty.Create(nameof(ChartHeight), typeof(double), typeof(DonughtControl), default(double), BindingMode.OneWay, propertyChanged: ChartHeightPropertyChanged);
        public double ChartHeight
        {
            get => (double)GetValue(ChartHeightProperty);
            set
            {
                SetValue(ChartHeightProperty, value);
            }
        }
        private static void ChartHeightPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            DonughtControl view = (DonughtControl)bindable;
            // Only the chart element is resized; the control's own height request stays as it is.
            view.chartObject.HeightRequest = (double)newValue;
        }
        
        /// <summary>
        /// These setters do not call update, so assigning them directly changes nothing on screen
        /// until a bindable property handler runs.
        /// </summary>
        public IEnumerable<object> ModelItems {get;set;}
        public bool ModelTrialMode {get;set;}
        public Color ModelColor {get;set;}


        public DonughtControl()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Applies the cached model state to the chart. For example, with trial mode on, the sample
        /// list and light gray are shown whatever ModelItems and ModelColor hold.
        /// </summary>
        private void update()
        {
            buttonPremium.IsVisible = ModelTrialMode;
            donughtSeries.ItemsSource = ModelTrialMode ? SampleDataDonught : ModelItems;
            donughtSeries.Color = ModelTrialMode ? SampleColor : ModelColor;
        }
    }
}

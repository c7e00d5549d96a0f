/*
 * A Xamarin.Forms view that shows a main and a bottom text in two labels, with the main label's
 * text color also settable. Each bindable property's changed callback copies the new value onto
 * its label from the XAML, so the labels change only when a property value actually changes. The
 * setters and callbacks read labelMain and labelBottom, which exist only after InitializeComponent
 * has run in the constructor.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views.Controls
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TextGaugeControl : ContentView
    {
        /// <summary>
        /// Two-way by default with an empty-string default; each change is pushed to the label by
        /// MainTextPropertyChanged.
        /// </summary>
        public static readonly BindableProperty MainTextProperty = BindableProperty.Create(
            nameof(MainText),
            typeof(string),
            typeof(TextGaugeControl),
            "",
            BindingMode.TwoWay,
            propertyChanged: MainTextPropertyChanged);

        public string MainText
        {
            get => (string)GetValue(MainTextProperty);
            set
            {
                // Compares against what the label shows, not the stored value: if the label
                // already displays this text, SetValue is skipped and no change notification is
                // raised.
                if (labelMain.Text != value)
                {
                    SetValue(MainTextProperty, value);
                }
            }
        }

        private static void MainTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (TextGaugeControl)bindable;
            // Mirrors the new value onto the label defined in the XAML.
            control.labelMain.Text = (string)newValue;
        }

        public static readonly BindableProperty MainTextColorProperty = BindableProperty.Create(
            nameof(MainTextColor),
            typeof(Color),
            typeof(TextGaugeControl),
            Color.AliceBlue,
            BindingMode.TwoWay,
            propertyChanged: MainTextColorPropertyChanged);

        public Color MainTextColor
        {
            get => (Color)GetValue(MainTextColorProperty);
            set
            {
                SetValue(MainTextColorProperty, value);
            }
        }

        private static void MainTextColorPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (TextGaugeControl)bindable;

            var defaultValue = control.Resources["ColorOrangePrinovo"];
            // Applies the new color; the AliceBlue default never reaches the label, since the
            // constructor sets the label's color itself.
            control.labelMain.TextColor = (Color)newValue;
        }

        public static readonly BindableProperty BottomTextProperty = BindableProperty.Create(
            nameof(BottomText),
            typeof(string),
            typeof(TextGaugeControl),
            "",
            BindingMode.TwoWay,
            propertyChanged: BottomTextPropertyChanged);

        public string BottomText
        {
            get => (string)GetValue(BottomTextProperty);
            set
            {
                // Same label-based check as MainText, here against the bottom label.
                if (labelBottom.Text != value)
                {
                    SetValue(BottomTextProperty, value);
                }
            }
        }

        private static void BottomTextPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var control = (TextGaugeControl)bindable;
            control.labelBottom.Text = (string)newValue;
        }

        public TextGaugeControl()
        {
            InitializeComponent();
            // Writes the label color directly from resources rather than through MainTextColor, so
            // MainTextColor still reads AliceBlue until it is set; the cast expects this resource
            // entry to hold a Color.
            this.labelMain.TextColor = (Color)this.Resources["ColorTextPrinovo"];
        }
    }
}

namespace BravoLia.Runner.Commons.Views
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShareFitnessActivity2View : ContentPage
    {
        /// <summary>
        /// Initializes a new instance of the ShareFitnessActivity2View class.
        /// </summary>
        public ShareFitnessActivity2View() : base()
        {
            // Builds the controls declared in the XAML; named elements are null until this call
            // returns.
            InitializeComponent();
        }
    }
}

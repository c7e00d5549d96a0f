using Xamarin.Forms;

namespace BravoLia.Runner.Commons.ViewModels
{
    /// <summary>
    /// One page of the premium presentation: a picture with a line of text over it.
    /// </summary>
    public class PremiumPageItem
    {
        public ImageSource ImageSourceForms { get; set; }

        public string Text { get; set; }

        public Color Color { get; set; }
    }
}

// Stands in for Syncfusion.XForms.PopupLayout.SfPopupLayout, PopupView and RelativePosition
// (Syncfusion.SfPopupLayout.XForms): while open, the popup view shows the content built from its
// ContentTemplate with the layout's BindingContext.
using Xamarin.Forms;

namespace Syncfusion.XForms.PopupLayout
{
    public enum RelativePosition
    {
        AlignBottom
    }

    public class SfPopupLayout : ContentView
    {
        private bool isOpen;

        public SfPopupLayout()
        {
            PopupView = new PopupView();
        }

        public PopupView PopupView { get; }

        public bool IsOpen
        {
            get => isOpen;
            set
            {
                isOpen = value;
                PopupView.Content = value ? (View)PopupView.ContentTemplate?.CreateContent() : null;
            }
        }

        public void ShowRelativeToView(View relativeView, RelativePosition position, double absoluteX, double absoluteY)
        {
            IsOpen = true;
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            SetInheritedBindingContext(PopupView, BindingContext);
        }
    }

    public class PopupView : ContentView
    {
        public DataTemplate ContentTemplate { get; set; }
    }
}

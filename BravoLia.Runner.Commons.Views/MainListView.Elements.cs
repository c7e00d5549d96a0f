using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Expander;
using Xamarin.Forms;

namespace BravoLia.Runner.Commons.Views
{
    public partial class MainListView : ContentPage
    {
        // Named elements that InitializeComponent (MainListView.Layout) creates and the handlers use.
        private SfExpander expanderAdvanced;
        private SfListView listView;
        private DataTemplate RightSwipeTemplate;

        /// <summary>
        /// The template loaders InitializeComponent hands to its DataTemplates: the chips and the swipe panel are
        /// built by MainListView.Templates, the list row by the ItemTemplate of MainListView.ItemTemplate, which looks its styles up in
        /// this page first.
        /// </summary>
        private object LoadChipsTextYearTemplate()
        {
            return CreateTextItemTemplate().CreateContent();
        }

        private object LoadChipsTextMonthTemplate()
        {
            return CreateTextItemTemplate().CreateContent();
        }

        private object LoadChipsImageTemplate()
        {
            return CreateImageItemTemplate().CreateContent();
        }

        private object LoadRightSwipeTemplate()
        {
            return CreateRightSwipeTemplate().CreateContent();
        }

        private object LoadItemTemplate()
        {
            return new ItemTemplate { parentValues = new object[] { this } }.LoadDataTemplate();
        }

        private sealed partial class ItemTemplate
        {
            internal object[] parentValues;
        }
    }
}

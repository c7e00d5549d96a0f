/*
 * Code-behind for a page that forwards list and chip-group events to the MainListViewModel set as
 * its BindingContext, casting it again in each handler. Ending a swipe stores the swiped item in a
 * field, and the delete handler later passes that stored item to the delete command, so a swipe
 * has to come before a delete. Chip selection changes go through a premium check before any filter
 * command runs.
 */
using System;
using BravoLia.Runner.Commons.Views;
using BravoLia.Runner.Commons.ViewModels;

using Syncfusion.ListView.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Syncfusion.Buttons.XForms;

namespace BravoLia.Runner.Commons.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MainListView : ContentPage
    {
        /// <summary>
        /// Holds the item from the most recent completed swipe. It is null until the first swipe
        /// ends and is not cleared after a delete.
        /// </summary>
        GenericItem itemData;
        public MainListView()
        {
            InitializeComponent();
        }
        void listView_ItemTapped(object sender, Syncfusion.ListView.XForms.ItemTappedEventArgs e)
        {
            ((MainListViewModel)BindingContext).GoToDataDetailCommand.Execute(e.ItemData);
        }

        /// <summary>
        /// Deletes whichever item the latest swipe recorded, not the element that raised this
        /// event.
        /// </summary>
        void DeleteItem_Tapped(object sender, EventArgs e)
        {
            ((MainListViewModel)BindingContext).DeleteDataCommand.Execute(itemData);
        }

        void listView_SwipeEnded(object sender, Syncfusion.ListView.XForms.SwipeEndedEventArgs e)
        {
            this.itemData = (GenericItem)e.ItemData;
        }

        void SfChipGroup_SelectionChanging(object sender, Syncfusion.Buttons.XForms.SfChip.SelectionChangingEventArgs e)
        {
            var vm = (MainListViewModel) this.BindingContext;

            // For non-premium users this runs the upgrade command and cancels the chip selection
            // instead of letting it change.
            if (!vm.IsPremium)
            {
                vm.GoPremiumCommand.Execute(null);
                e.Cancel = true;
            }
        }

        void SfChipGroup_Types_SelectionChanged(object sender, Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs e)
        {
            var vm = (MainListViewModel)BindingContext;

            vm.TypesSelectionChanged.Execute(null);
        }

        void SfChipGroup_Years_SelectionChanged(object sender, Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs e)
        {
            var vm = (MainListViewModel)BindingContext;

            vm.YearsSelectionChanged.Execute(null);
        }

        void SfChipGroup_Months_SelectionChanged(object sender, Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs e)
        {
            var vm = (MainListViewModel)BindingContext;

            vm.MonthsSelectionChanged.Execute(null);
        }

        void SfChipGroup_Types_ChipClicked(object sender, EventArgs e)
        {
            var vm = (MainListViewModel)BindingContext;

            vm.TypesSelectionClicked.Execute(null);
        }

        void SfChipGroup_Months_ChipClicked(object sender, EventArgs e)
        {
            var vm = (MainListViewModel)BindingContext;

            vm.MonthsSelectionClicked.Execute(null);
        }

        void SfChipGroup_Years_ChipClicked(object sender, EventArgs e)
        {
            var vm = (MainListViewModel)BindingContext;

            vm.YearsSelectionClicked.Execute(null);
        }

        /// <summary>
        /// Flips the advanced-tools expander only while the view model has at least one activity.
        /// With zero activities it is forced closed.
        /// </summary>
        public void ToggledvancedTools()
        {
            if (((MainListViewModel)BindingContext).Activities.Count > 0)
                expanderAdvanced.IsExpanded = !expanderAdvanced.IsExpanded;
            else
                expanderAdvanced.IsExpanded = false;
        }
    }
}

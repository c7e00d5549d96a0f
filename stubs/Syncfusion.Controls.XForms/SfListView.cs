// Stands in for Syncfusion.ListView.XForms.SfListView (Syncfusion.SfListView.XForms): one row a bound item,
// built from ItemTemplate with the item as BindingContext, rebuilt when the items or their collection change.
// Swiping is the user's; its event is declared for the page to handle. TapItem stands for a user's tap on a row.
using System;
using System.Collections;
using System.Collections.Specialized;
using Xamarin.Forms;

namespace Syncfusion.ListView.XForms
{
    public enum SelectionMode
    {
        None
    }

    public class SfListView : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfListView), null,
                propertyChanged: ItemsSourcePropertyChanged);

        private DataTemplate itemTemplate;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => itemTemplate;
            set
            {
                itemTemplate = value;
                BuildRows();
            }
        }

        public DataTemplate RightSwipeTemplate { get; set; }

        public bool AllowSwiping { get; set; }

        /// <summary>
        /// ItemSize is only kept here, and each row takes its template's own height, unlike
        /// Syncfusion's list, which gives every row this size.
        /// </summary>
        public double ItemSize { get; set; }

        public SelectionMode SelectionMode { get; set; }

        public Color SelectionBackgroundColor { get; set; }

        public event EventHandler<ItemTappedEventArgs> ItemTapped;

        /// <summary>
        /// Nothing here raises SwipeEnded, and AllowSwiping and RightSwipeTemplate are only kept,
        /// whereas Syncfusion's list raises this event when a user's swipe on a row ends.
        /// </summary>
        public event EventHandler<SwipeEndedEventArgs> SwipeEnded;

        /// <summary>A user's tap on the row of this item.</summary>
        public void TapItem(object item)
        {
            ItemTapped?.Invoke(this, new ItemTappedEventArgs { ItemData = item });
        }

        private static void ItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var listView = (SfListView)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= listView.Items_CollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += listView.Items_CollectionChanged;
            listView.BuildRows();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildRows();
        }

        private void BuildRows()
        {
            var rows = new StackLayout { Spacing = 0 };
            if (ItemsSource != null && itemTemplate != null)
            {
                foreach (var item in ItemsSource)
                {
                    var row = (View)itemTemplate.CreateContent();
                    row.BindingContext = item;
                    rows.Children.Add(row);
                }
            }
            Content = rows;
        }
    }

    public class ItemTappedEventArgs : EventArgs
    {
        public object ItemData { get; set; }
    }

    public class SwipeEndedEventArgs : EventArgs
    {
        public object ItemData { get; set; }
    }
}

// Stands in for Syncfusion.SfRotator.XForms.SfRotator: a view that shows one of its items at a time, built
// from ItemTemplate with the item as BindingContext. Setting SelectedIndex (what a swipe does) shows that item and
// raises SelectedIndexChanged; with EnableAutoPlay the rotator moves on to the next item every NavigationDelay ms.
using System;
using System.Collections;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Syncfusion.SfRotator.XForms
{
    /// <summary>
    /// Unlike the real rotator, there is no swipe, animation or navigation strip here. Only the
    /// selected item's view exists, rebuilt from ItemTemplate on each change, and Content is null
    /// when the index has no item or the item is null. Autoplay checks every 100 ms.
    /// </summary>
    public class SfRotator : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfRotator), null,
                propertyChanged: (bindable, oldValue, newValue) => ((SfRotator)bindable).ShowSelectedItem());

        private DataTemplate itemTemplate;
        private int selectedIndex;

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
                ShowSelectedItem();
            }
        }

        private bool enableAutoPlay;

        public bool EnableAutoPlay
        {
            get => enableAutoPlay;
            set
            {
                var starts = value && !enableAutoPlay;
                enableAutoPlay = value;
                if (starts)
                {
                    AutoPlay();
                }
            }
        }

        private async void AutoPlay()
        {
            var shown = DateTime.UtcNow;
            while (enableAutoPlay)
            {
                await Task.Delay(100);
                var count = ItemsSource?.Cast<object>().Count() ?? 0;
                if (enableAutoPlay && count > 0 && (DateTime.UtcNow - shown).TotalMilliseconds >= NavigationDelay)
                {
                    SelectedIndex = (selectedIndex + 1) % count;
                    shown = DateTime.UtcNow;
                }
            }
        }

        public int NavigationDelay { get; set; }

        public int SelectedIndex
        {
            get => selectedIndex;
            set
            {
                selectedIndex = value;
                ShowSelectedItem();
                SelectedIndexChanged?.Invoke(this, new SelectedIndexChangedEventArgs { Index = value });
            }
        }

        public event EventHandler<SelectedIndexChangedEventArgs> SelectedIndexChanged;

        private void ShowSelectedItem()
        {
            var item = ItemsSource?.Cast<object>().ElementAtOrDefault(selectedIndex);
            if (item == null || itemTemplate == null)
            {
                Content = null;
                return;
            }
            var view = (View)itemTemplate.CreateContent();
            view.BindingContext = item;
            Content = view;
        }
    }

    public class SelectedIndexChangedEventArgs : EventArgs
    {
        public int Index { get; set; }
    }
}

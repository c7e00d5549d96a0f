// Stand-in for Syncfusion.XForms.Buttons.SfChipGroup (not served here): one chip a bound item, built from
// ItemTemplate with the item as BindingContext. TapChip stands for the user's tap on a chip: the selection
// can be cancelled in SelectionChanging, is applied to SelectedItem with SelectionChanged, then ChipClicked
// is raised. Own code, written from 009's callers.
using System;
using System.Collections;
using System.Collections.Specialized;
using Syncfusion.Buttons.XForms.SfChip;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    /// <summary>
    /// Chips are rebuilt from scratch into a horizontal StackLayout on every change of template,
    /// source or collection. Type and the selected-chip colours are only stored, whereas the real
    /// control applies them to the selected chip.
    /// </summary>
    public class SfChipGroup : ContentView
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfChipGroup), null,
                propertyChanged: ItemsSourcePropertyChanged);

        public static readonly BindableProperty SelectedItemProperty =
            BindableProperty.Create(nameof(SelectedItem), typeof(object), typeof(SfChipGroup), null, BindingMode.TwoWay);

        private DataTemplate itemTemplate;

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public object SelectedItem
        {
            get => GetValue(SelectedItemProperty);
            set => SetValue(SelectedItemProperty, value);
        }

        public DataTemplate ItemTemplate
        {
            get => itemTemplate;
            set
            {
                itemTemplate = value;
                BuildChips();
            }
        }

        public SfChipsType Type { get; set; }

        public Color SelectedChipBackgroundColor { get; set; }

        public Color SelectedChipTextColor { get; set; }

        public event EventHandler<SelectionChangingEventArgs> SelectionChanging;

        public event EventHandler<Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs> SelectionChanged;

        public event EventHandler<EventArgs> ChipClicked;

        public void TapChip(object item)
        {
            var changing = new SelectionChangingEventArgs();
            SelectionChanging?.Invoke(this, changing);
            if (!changing.Cancel)
            {
                SelectedItem = item;
                SelectionChanged?.Invoke(this, new Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs());
            }
            ChipClicked?.Invoke(this, EventArgs.Empty);
        }

        private static void ItemsSourcePropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var chipGroup = (SfChipGroup)bindable;
            if (oldValue is INotifyCollectionChanged oldCollection)
                oldCollection.CollectionChanged -= chipGroup.Items_CollectionChanged;
            if (newValue is INotifyCollectionChanged newCollection)
                newCollection.CollectionChanged += chipGroup.Items_CollectionChanged;
            chipGroup.BuildChips();
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            BuildChips();
        }

        private void BuildChips()
        {
            var chips = new StackLayout { Orientation = StackOrientation.Horizontal };
            if (ItemsSource != null && itemTemplate != null)
            {
                foreach (var item in ItemsSource)
                {
                    var chip = (View)itemTemplate.CreateContent();
                    chip.BindingContext = item;
                    chips.Children.Add(chip);
                }
            }
            Content = chips;
        }
    }
}

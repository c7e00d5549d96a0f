// Stand-in for Syncfusion.XForms.Buttons.SfSegmentedControl (not served here): a row of segments with one
// selected, both bound; a change of the selected index to a segment it has raises SelectionChanged. Own code, written from 009's
// callers.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfSegmentedControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create("ItemsSource", typeof(IEnumerable), typeof(SfSegmentedControl), null);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create("SelectedIndex", typeof(int), typeof(SfSegmentedControl), -1, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) =>
                {
                    var control = (SfSegmentedControl)bindable;
                    if (control.ItemsSource is IList items && (int)newValue >= 0 && (int)newValue < items.Count)
                        control.SelectionChanged?.Invoke(bindable, new SelectionChangedEventArgs());
                });

        public IEnumerable ItemsSource => (IEnumerable)GetValue(ItemsSourceProperty);

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }
}

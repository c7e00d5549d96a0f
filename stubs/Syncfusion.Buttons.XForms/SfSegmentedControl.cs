// Stand-in for Syncfusion.XForms.Buttons.SfSegmentedControl (not served here): a row of segments with one
// selected; a change of SelectedIndex (the user's tap or the bound value) raises SelectionChanged. Own code,
// written from 009's callers.
using System;
using System.Collections;
using Xamarin.Forms;

namespace Syncfusion.XForms.Buttons
{
    public class SfSegmentedControl : View
    {
        public static readonly BindableProperty ItemsSourceProperty =
            BindableProperty.Create(nameof(ItemsSource), typeof(IEnumerable), typeof(SfSegmentedControl), null);

        public static readonly BindableProperty SelectedIndexProperty =
            BindableProperty.Create(nameof(SelectedIndex), typeof(int), typeof(SfSegmentedControl), -1, BindingMode.TwoWay,
                propertyChanged: (bindable, oldValue, newValue) => ((SfSegmentedControl)bindable).SelectionChanged?.Invoke(
                    bindable, new SelectionChangedEventArgs { Index = (int)newValue }));

        public IEnumerable ItemsSource
        {
            get => (IEnumerable)GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public int SelectedIndex
        {
            get => (int)GetValue(SelectedIndexProperty);
            set => SetValue(SelectedIndexProperty, value);
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;
    }
}

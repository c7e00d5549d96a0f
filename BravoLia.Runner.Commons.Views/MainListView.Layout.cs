/*
 * Builds the page's whole visual tree in code instead of loading XAML. It loads a shared resource
 * dictionary, merges it into the page resources along with the chip templates, and then stacks
 * several views in a RelativeLayout: a pull-to-refresh holding an expander of chip filters above
 * the activity list, a busy indicator, a bottom progress bar, an empty-list message and a floating
 * add button. Every dynamic value comes from bindings to the page's binding context. Resources
 * must be assigned before any FindResource call.
 */
using BravoLia.Runner.Commons.Views.Converters;
using BravoLia.Runner.Commons.Views.Resources;
using Syncfusion.ListView.XForms;
using Syncfusion.SfPullToRefresh.XForms;
using Syncfusion.XForms.Border;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.Expander;
using Syncfusion.XForms.ProgressBar;
using System;
using System.Collections.Generic;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BravoLia.Runner.Commons.Views
{
    public partial class MainListView : ContentPage
    {
        private void InitializeComponent()
        {
            var commonResources = new ResourceDictionary();
            commonResources.SetAndLoadSource(
                new Uri("Resources\\CommonResources.xaml;assembly=BravoLia.Runner.Commons.Views", UriKind.RelativeOrAbsolute),
                "Resources/CommonResources.xaml",
                typeof(MainListView).GetTypeInfo().Assembly,
                null);

            var pageResources = new ResourceDictionary();
            pageResources.MergedDictionaries.Add(commonResources);
            pageResources.Add("chipsTextYearTemplate", new DataTemplate(LoadChipsTextYearTemplate));
            pageResources.Add("chipsTextMonthTemplate", new DataTemplate(LoadChipsTextMonthTemplate));
            pageResources.Add("chipsImageTemplate", new DataTemplate(LoadChipsImageTemplate));
            Resources = pageResources;

            BackgroundColor = (Color)FindResource("ColorBackgroudPrinovo");

            var rootLayout = new RelativeLayout
            {
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };

            // Filters shown inside the expander
            var filtersStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Padding = new Thickness(0, 12, 0, 0),
                BackgroundColor = Color.White,
                Spacing = 0
            };

            filtersStack.Children.Add(CreateFilterLabel("TextResource[String_ActivityType]"));
            filtersStack.Children.Add(CreateChipScrollView("ActivityTypes", "chipsImageTemplate", "SelectedActivityType",
                SfChipGroup_Types_SelectionChanged, SfChipGroup_Types_ChipClicked));

            filtersStack.Children.Add(CreateFilterLabel("TextResource[String_FilterYear]"));
            filtersStack.Children.Add(CreateChipScrollView("Years", "chipsTextYearTemplate", "SelectedYear",
                SfChipGroup_Years_SelectionChanged, SfChipGroup_Years_ChipClicked));

            var monthStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };
            monthStack.SetBinding(VisualElement.IsVisibleProperty, "IsSelectedYear");
            monthStack.Children.Add(CreateFilterLabel("TextResource[String_FilterMonth]"));
            monthStack.Children.Add(CreateChipScrollView("Months", "chipsTextMonthTemplate", "SelectedMonth",
                SfChipGroup_Months_SelectionChanged, SfChipGroup_Months_ChipClicked));
            filtersStack.Children.Add(monthStack);

            var filtersLabel = new Label
            {
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold | FontAttributes.Italic,
                HorizontalOptions = LayoutOptions.Center,
                Padding = new Thickness(24, 0, 24, 0),
                Margin = new Thickness(0),
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("Prinovo.Text")
            };
            filtersLabel.SetBinding(Label.TextProperty, "TextResource[String_Filters]");

            var filtersBorder = new SfBorder
            {
                BorderColor = Color.Gray,
                HorizontalOptions = LayoutOptions.Center,
                CornerRadius = new Thickness(6, 6, 0, 0),
                Margin = new Thickness(0, 6, 0, 0),
                BackgroundColor = Color.Gray,
                Content = filtersLabel
            };
            filtersStack.Children.Add(filtersBorder);

            var horizontalLine = new BoxView
            {
                Style = (Style)FindResource("Prinovo.HorizontalLine"),
                HeightRequest = 3,
                Margin = new Thickness(0)
            };
            filtersStack.Children.Add(horizontalLine);

            var premiumLabel = new Label
            {
                TextColor = Color.White,
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = (Color)FindResource("ColorOrangePrinovo"),
                HorizontalTextAlignment = TextAlignment.Center,
                VerticalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("Prinovo.Text")
            };
            premiumLabel.SetBinding(Label.TextProperty, "TextResource[String_Premium]");
            premiumLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsPremium", converter: new InvertBoolean()));
            filtersStack.Children.Add(premiumLabel);

            expanderAdvanced = new SfExpander
            {
                Content = filtersStack
            };

            // Activity list
            listView = new SfListView();
            listView.SetBinding(SfListView.ItemsSourceProperty, "Activities");
            listView.AllowSwiping = true;
            listView.ItemSize = 62;
            listView.SelectionMode = Syncfusion.ListView.XForms.SelectionMode.None;
            listView.SelectionBackgroundColor = (Color)FindResource("ColorYellowPrinovo20");
            listView.ItemTapped += listView_ItemTapped;
            listView.SwipeEnded += listView_SwipeEnded;
            RightSwipeTemplate = new DataTemplate(LoadRightSwipeTemplate);
            listView.RightSwipeTemplate = RightSwipeTemplate;
            listView.ItemTemplate = new DataTemplate(LoadItemTemplate);

            var contentStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Spacing = 0
            };
            contentStack.Children.Add(expanderAdvanced);
            contentStack.Children.Add(listView);

            var pullToRefresh = new SfPullToRefresh
            {
                ProgressStrokeColor = (Color)FindResource("ColorYellowPrinovo"),
                ProgressStrokeWidth = 12,
                RefreshContentHeight = 50,
                RefreshContentWidth = 50,
                TransitionMode = TransitionType.Push,
                HorizontalOptions = LayoutOptions.Fill,
                VerticalOptions = LayoutOptions.Fill
            };
            pullToRefresh.SetBinding(SfPullToRefresh.IsRefreshingProperty, "SynchronizingData");
            pullToRefresh.SetBinding(SfPullToRefresh.RefreshCommandProperty, "ReloadDataCommand");
            pullToRefresh.PullableContent = contentStack;
            ((ICollection<View>)rootLayout.Children).Add(pullToRefresh);

            // Busy indicator
            var activityIndicator = new ActivityIndicator
            {
                Margin = new Thickness(0, 20, 0, 0),
                HeightRequest = 100,
                HorizontalOptions = LayoutOptions.FillAndExpand
            };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, "SynchronizingData");
            RelativeLayout.SetWidthConstraint(activityIndicator, Constraint.RelativeToParent(parent => parent.Width));
            ((ICollection<View>)rootLayout.Children).Add(activityIndicator);

            // Background task progress
            var backgroundTaskProgress = new SfLinearProgressBar
            {
                HeightRequest = 6,
                ProgressColor = (Color)FindResource("ColorOrangePrinovo"),
                TrackColor = Color.LightGray,
                TrackHeight = 6,
                Minimum = 0
            };
            backgroundTaskProgress.SetBinding(VisualElement.IsVisibleProperty, "SynchronizingDataBackgroundTask");
            backgroundTaskProgress.SetBinding(ProgressBarBase.ProgressProperty, "BackgroundTaskProgressCurrent");
            backgroundTaskProgress.SetBinding(ProgressBarBase.MaximumProperty, "BackgroundTaskProgressMax");
            RelativeLayout.SetYConstraint(backgroundTaskProgress, Constraint.RelativeToParent(parent => parent.Height - 6));
            RelativeLayout.SetWidthConstraint(backgroundTaskProgress, Constraint.RelativeToParent(parent => parent.Width));
            ((ICollection<View>)rootLayout.Children).Add(backgroundTaskProgress);

            // Empty list message
            var noActivitiesStack = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                Margin = new Thickness(0, 96, 0, 0)
            };
            RelativeLayout.SetWidthConstraint(noActivitiesStack, Constraint.RelativeToParent(parent => parent.Width));
            noActivitiesStack.SetBinding(VisualElement.IsVisibleProperty, new Binding("NoActivities", converter: new InvertBoolean()));

            var sadLabel = new Label
            {
                Text = ":-(",
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("Prinovo.Text.Large")
            };
            noActivitiesStack.Children.Add(sadLabel);

            var noActivityLabel = new Label
            {
                Margin = new Thickness(0, 24, 0, 0),
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.Center,
                Style = (Style)FindResource("Prinovo.Text.Medium")
            };
            noActivityLabel.SetBinding(Label.TextProperty, "TextResource[String_NoActivityFound]");
            noActivitiesStack.Children.Add(noActivityLabel);
            ((ICollection<View>)rootLayout.Children).Add(noActivitiesStack);

            // Add activity button
            var addButton = new SfButton();
            AbsoluteLayout.SetLayoutFlags(addButton, AbsoluteLayoutFlags.PositionProportional);
            RelativeLayout.SetXConstraint(addButton, Constraint.RelativeToParent(parent => parent.Width - 70));
            RelativeLayout.SetYConstraint(addButton, Constraint.RelativeToParent(parent => parent.Height - 70));
            addButton.SetBinding(SfButton.CommandProperty, "AddActivityCommand");
            addButton.BackgroundColor = (Color)FindResource("ColorYellowPrinovo");
            addButton.SetValue(SfBorder.CornerRadiusProperty, new Thickness(30));
            addButton.SetValue(SfBorder.HasShadowProperty, true);

            var addImage = new Image
            {
                WidthRequest = 25,
                HeightRequest = 25,
                Margin = new Thickness(15)
            };
            var addImageResource = new ImageResourceExtension
            {
                Source = "BravoLia.Runner.Commons.Views.Resources.Image.Others.button_yellow_add_v2.png"
            };
            addImage.Source = (ImageSource)((IMarkupExtension)addImageResource).ProvideValue(null);
            addButton.Content = addImage;
            ((ICollection<View>)rootLayout.Children).Add(addButton);

            Content = rootLayout;
        }

        private Label CreateFilterLabel(string textPath)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, textPath);
            label.TextColor = (Color)FindResource("ColorTextPrinovo");
            label.HorizontalTextAlignment = TextAlignment.Start;
            label.VerticalTextAlignment = TextAlignment.Center;
            label.FontAttributes = FontAttributes.Bold;
            label.Margin = new Thickness(12, 0, 12, 0);
            label.Style = (Style)FindResource("Prinovo.Text");
            return label;
        }

        /// <summary>
        /// Wraps a filter chip group in a horizontal scroll view so that long chip rows can scroll
        /// sideways. All groups share one SelectionChanging handler, and each group gets its own
        /// changed and clicked handlers.
        /// </summary>
        private ScrollView CreateChipScrollView(string itemsPath, string templateKey, string selectedPath,
            EventHandler<Syncfusion.Buttons.XForms.SfChip.SelectionChangedEventArgs> selectionChanged,
            EventHandler<EventArgs> chipClicked)
        {
            var chipGroup = new SfChipGroup
            {
                Type = SfChipsType.Filter,
                SelectedChipBackgroundColor = (Color)FindResource("ColorYellowPrinovo"),
                SelectedChipTextColor = Color.Black
            };
            chipGroup.SetBinding(SfChipGroup.ItemsSourceProperty, itemsPath);
            // Resolves the template from the page resources, so it only works after
            // InitializeComponent has added the chip templates.
            chipGroup.ItemTemplate = (DataTemplate)FindResource(templateKey);
            chipGroup.SetBinding(SfChipGroup.SelectedItemProperty, selectedPath);
            chipGroup.SelectionChanging += SfChipGroup_SelectionChanging;
            chipGroup.SelectionChanged += selectionChanged;
            chipGroup.ChipClicked += chipClicked;
            chipGroup.Margin = new Thickness(3);

            return new ScrollView
            {
                Orientation = ScrollOrientation.Horizontal,
                HorizontalScrollBarVisibility = ScrollBarVisibility.Never,
                Content = chipGroup
            };
        }

        /// <summary>
        /// Looks up the page resources first, including the merged common dictionary, and only then
        /// falls back to the application-wide resources.
        /// </summary>
        private object FindResource(string key)
        {
            if (Resources != null && Resources.TryGetValue(key, out object value))
            {
                return value;
            }
            return Application.Current.Resources[key];
        }
    }

}

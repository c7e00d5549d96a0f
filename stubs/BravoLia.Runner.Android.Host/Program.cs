// Stand-in for the Android host (the system that launches an installed app; there is no Android here). It does
// Android's part of a launch and no more: it creates the application class the app marks [Application] and calls
// its OnCreate, then starts the activity marked MainLauncher through the stand-in lifecycle; the app does the rest.
// Once the screen has settled it prints what is on it: the activity, its fragments, their native views' texts and
// states and the Forms page's texts and values. Each argument is a user's tap on the visible view with that text
// (a menu row, a button), after which the screen is printed again.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using Android.App;
using Android.Runtime;
using AndroidX.Fragment.App;
using MvvmCross;
using MvvmCross.Platforms.Android;
using MvvmCross.Platforms.Android.Views;
using Android.Views;
using Android.Widget;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;
using Application = Android.App.Application;
using Button = Xamarin.Forms.Button;
using View = Android.Views.View;

namespace BravoLia.Runner.Android.Host
{
    public static class Program
    {
        public static async Task Main(string[] taps)
        {
            Launch();
            foreach (var line in await Screen())
                Console.WriteLine(line);
            foreach (var text in taps)
            {
                Console.WriteLine("tap " + text);
                if (!await Tap(text))
                    Console.WriteLine("  nothing visible shows " + text);
                foreach (var line in await Screen())
                    Console.WriteLine(line);
            }
        }

        /// <summary>
        /// A user's tap on the first visible view that shows this text: a native view (or the row or card holding it),
        /// else a Forms button, or the element with a tap gesture or the list row that holds the text; waits up to 30 s
        /// for one to show, as a user waits.
        /// </summary>
        public static async Task<bool> Tap(string text)
        {
            for (var wait = 0; wait < 300; wait++, await Task.Delay(100))
            {
                var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
                var content = activity.FindViewById(global::Android.Resource.Id.Content);
                for (View view = Visible(content).OfType<TextView>().FirstOrDefault(v => v.Text == text); view != null; view = view.Parent)
                    if (view.PerformClick())
                        return true;
                var shown = Shown(activity).OfType<PageFragment>().SelectMany(f => Visible(f.Page)).FirstOrDefault(e => e is Button b ? b.Text == text && b.IsEnabled : e is Label l && l.Text == text);
                if (shown is IButtonController button)
                {
                    button.SendClicked();
                    return true;
                }
                for (var element = shown; element != null; element = element.Parent)
                {
                    if (element is Xamarin.Forms.View tapped && tapped.GestureRecognizers.OfType<TapGestureRecognizer>().FirstOrDefault() is TapGestureRecognizer gesture)
                    {
                        gesture.SendTapped(tapped);
                        return true;
                    }
                    if (element.Parent?.Parent is Syncfusion.ListView.XForms.SfListView list)
                    {
                        list.TapItem(element.BindingContext);
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>The activity's fragments whose view is on its screen (a fragment's view goes with the view that holds it).</summary>
        static List<Fragment> Shown(Activity activity)
        {
            var content = activity.FindViewById(global::Android.Resource.Id.Content);
            return ((activity as FragmentActivity)?.SupportFragmentManager.Fragments ?? new List<Fragment>()).Where(f =>
            {
                var view = f.View;
                while (view != null && view != content)
                    view = view.Parent;
                return view != null;
            }).ToList();
        }

        static IEnumerable<Element> Visible(Element element)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                yield break;
            yield return element;
            foreach (var child in ((IElementController)element).LogicalChildren.ToList())
                foreach (var shown in Visible(child))
                    yield return shown;
        }

        static IEnumerable<View> Visible(View view)
        {
            if (view == null || view.Visibility != ViewStates.Visible)
                yield break;
            yield return view;
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    foreach (var child in Visible(group.GetChildAt(i)))
                        yield return child;
        }

        /// <summary>Android's part of a launch, as the app's manifest attributes name the classes; the app's documents folder exists.</summary>
        public static void Launch()
        {
            Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments, Environment.SpecialFolderOption.Create);
            var types = typeof(MainApplication).Assembly.GetTypes();
            var application = (Application)Activator.CreateInstance(types.Single(t => t.IsDefined(typeof(ApplicationAttribute))), IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
            Application.Context = application;
            application.OnCreate();
            var launcher = (Activity)Activator.CreateInstance(types.Single(t => t.GetCustomAttribute<ActivityAttribute>()?.MainLauncher == true));
            launcher.PerformCreate(null);
        }

        /// <summary>What the screen shows, once two looks a second apart see the same.</summary>
        public static async Task<List<string>> Screen()
        {
            List<string> last = null, now = Describe();
            for (var wait = 0; wait < 30 && (last == null || !now.SequenceEqual(last)); wait++)
            {
                await Task.Delay(1000);
                (last, now) = (now, Describe());
            }
            return now;
        }

        static List<string> Describe()
        {
            var activity = Mvx.IoCProvider.Resolve<IMvxAndroidCurrentTopActivity>().Activity;
            var lines = new List<string> { "activity " + Name(activity) };
            var fragments = Shown(activity);
            var fragmentViews = new HashSet<View>(fragments.Select(f => f.View));
            Describe(activity.FindViewById(global::Android.Resource.Id.Content), "  ", lines, fragmentViews);
            foreach (var fragment in fragments)
            {
                lines.Add("  fragment " + Name(fragment));
                if (fragment is PageFragment page)
                    Describe(page.Page, "    ", lines);
                else if (fragment.View != null)
                    Describe(fragment.View, "    ", lines, new HashSet<View>(fragmentViews.Where(v => v != fragment.View)));
            }
            return lines;
        }

        /// <summary>The visible native views' texts in the layout's order: a button as [text], a switch as [on] or [off] and its text, a spinner's choice as &lt;text&gt; (or its row), a toolbar's title.</summary>
        static void Describe(View view, string indent, List<string> lines, HashSet<View> skipped)
        {
            if (view == null || view.Visibility != ViewStates.Visible || skipped.Contains(view))
                return;
            var text = view switch
            {
                CompoundButton button => (button.Checked ? "[on] " : "[off] ") + button.Text,
                global::Android.Widget.Button button when button.Text.Length > 0 => "[" + button.Text + "]",
                TextView label => label.Text,
                AndroidX.AppCompat.Widget.Toolbar toolbar => toolbar.Title,
                Spinner spinner when spinner.ChildCount == 0 && spinner.SelectedItemPosition >= 0 && spinner.Adapter is ArrayAdapter<object> items => "<" + items.GetItem(spinner.SelectedItemPosition) + ">",
                Spinner spinner when spinner.SelectedItemPosition >= 0 && spinner.Adapter is ArrayAdapter<string> texts => "<" + texts.GetItem(spinner.SelectedItemPosition) + ">",
                _ => null,
            };
            if (!string.IsNullOrEmpty(text))
                lines.Add(indent + text);
            if (view is ViewGroup group)
                for (var i = 0; i < group.ChildCount; i++)
                    Describe(group.GetChildAt(i), indent, lines, skipped);
        }

        static string Name(object view) => view.GetType().Name + ((view as IMvxAndroidView)?.ViewModel is object viewModel ? " (" + viewModel.GetType().Name + ")" : "");

        /// <summary>The visible elements' texts, and each chart's points, in the page's order.</summary>
        static void Describe(Element element, string indent, List<string> lines)
        {
            if (element is VisualElement visual && !visual.IsVisible)
                return;
            var text = element switch
            {
                Page page => page.GetType().Name + " (" + page.BindingContext?.GetType().Name + ")",
                Label label => label.Text,
                Button button => "[" + button.Text + "]",
                Syncfusion.SfChart.XForms.SfChart chart => string.Join(", ", chart.Series.SelectMany(s => ((IEnumerable)s.ItemsSource ?? new object[0]).Cast<object>().Select(p => Value(p, s.XBindingPath) + " " + Value(p, s.YBindingPath)))),
                _ => null,
            };
            if (!string.IsNullOrEmpty(text))
                lines.Add(indent + text);
            foreach (var child in ((IElementController)element).LogicalChildren)
                Describe(child, indent + (text == null ? "" : "  "), lines);
        }

        static string Value(object point, string path) => point.GetType().GetProperty(path)?.GetValue(point) switch { double number => number.ToString("0.##"), var value => value?.ToString() };
    }
}

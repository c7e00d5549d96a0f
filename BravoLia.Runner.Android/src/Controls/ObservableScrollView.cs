/*
 * A ScrollView that re-publishes every scroll position change as a ScrollChanged event, carrying
 * the new and the previous horizontal and vertical offsets so other code can follow scrolling
 * without subclassing.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Widget;

namespace BravoLia.Runner.Android.Controls
{
	public class ObservableScrollViewEventArgs : EventArgs
	{
		public Int32 Left {get; set;}
		public Int32 Top {get; set;}
		public Int32 OldLeft {get; set;}
		public Int32 OldTop {get; set;}
	}
	public class ObservableScrollView : ScrollView
	{
		public event ObservableScrollViewEventHandler ScrollChanged;
		public ObservableScrollView(Context context, IAttributeSet attrs) : base (context, attrs)
		{
		}
		/// <summary>
		/// The base handler runs first, and the event is raised only when at least one handler is
		/// attached, with l, t, oldl and oldt copied into Left, Top, OldLeft and OldTop.
		/// </summary>
		protected override void OnScrollChanged(int l, int t, int oldl, int oldt)
		{
			base.OnScrollChanged(l, t, oldl, oldt);
			if (ScrollChanged != null)
				ScrollChanged(this, new ObservableScrollViewEventArgs() {Left = l, Top = t, OldLeft = oldl, OldTop = oldt});
		}
	}
}

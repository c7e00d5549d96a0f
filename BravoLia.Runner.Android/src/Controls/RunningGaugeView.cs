/*
 * Vertical gauge with header, body and footer text views inflated from its own layout, each
 * exposed through a string property. Extra flags control whether the header is shown and whether
 * the body is drawn in red or black. XML-built instances first inflate the layout and then apply
 * the five styled attributes to those properties, so every setter runs after the text views exist.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Util;
using Android.Widget;

namespace BravoLia.Runner.Android.Controls
{
    public class RunningGaugeView : LinearLayout
    {
        #region UI References
        TextView textHeader;
        TextView textBody;
        TextView textFooter;
        #endregion

        #region Public Properties
        public string HeaderText
        {
            get
            {
                return textHeader.Text;
            }
            set
            {
                textHeader.Text = value;
            }
        }
        /// <summary>
        /// True only while the header is Visible. Setting false hides it with Invisible, which
        /// keeps its space in the layout rather than collapsing it.
        /// </summary>
        public bool HeaderTextVisibility
        {
            get
            {
                return textHeader.Visibility == global::Android.Views.ViewStates.Visible;
            }
            set
            {
                textHeader.Visibility = value ? global::Android.Views.ViewStates.Visible : global::Android.Views.ViewStates.Invisible;
            }
        }
        public string BodyText
        {
            get
            {
                return textBody.Text;
            }
            set
            {
                textBody.Text = value;
            }
        }
        public string FooterText
        {
            get
            {
                return textFooter.Text;
            }
            set
            {
                textFooter.Text = value;
            }
        }
        public bool RedBodyText
        {
            get
            {
                return false;
            }
            // Setting true colours the body red and false sets it black, replacing any colour
            // given by the layout.
            set
            {
                if (value)
                {
                    textBody.SetTextColor(Color.Red);
                }
                else
                {
                    textBody.SetTextColor(Color.Black);
                }
            }
        }
        #endregion

        #region Constructor
        public RunningGaugeView(Context context) : base(context)
        {
            Initialize();
        }

        public RunningGaugeView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
            // Attribute indexes are 2 header, 3 header visibility (default true, so the header
            // shows unless turned off), 0 body, 1 footer and 4 red body (default false, giving
            // black text).
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.RunningGaugeView, 0, 0);
            HeaderText = a.GetString(2);
            HeaderTextVisibility = a.GetBoolean(3, true);
            BodyText = a.GetString(0);
            FooterText = a.GetString(1);
            RedBodyText = a.GetBoolean(4, false);
            // Released only after every attribute has been read.
            a.Recycle();
        }

        public RunningGaugeView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.RunningGaugeView, 0, 0);
            HeaderText = a.GetString(2);
            HeaderTextVisibility = a.GetBoolean(3, true);
            BodyText = a.GetString(0);
            FooterText = a.GetString(1);
            RedBodyText = a.GetBoolean(4, false);
            a.Recycle();
        }
        /// <summary>
        /// Inflates with this view as the root so the three text views become its children, then
        /// caches them for the properties.
        /// </summary>
        private void Initialize()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.RunningGaugeView, this);

            textHeader = FindViewById<TextView>(Resource.Id.text_header);
            textBody = FindViewById<TextView>(Resource.Id.text_body);
            textFooter = FindViewById<TextView>(Resource.Id.text_footer);
        }
        #endregion
    }
}

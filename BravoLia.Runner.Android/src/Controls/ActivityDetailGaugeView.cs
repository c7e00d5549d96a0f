/*
 * Composite vertical view that inflates its own layout and exposes the two text views in it as
 * body and footer strings. When built from XML, the constructors seed those strings from styled
 * attributes after the layout is in place.
 */
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Widget;

namespace BravoLia.Runner.Android.Controls
{
    public class ActivityDetailGaugeView : LinearLayout
    {
        #region UI References
        TextView textBody;
        TextView textFooter;
        #endregion

        #region Public Properties
        /// <summary>
        /// Pass-through to the inflated text view, so it works only after Initialize has run.
        /// </summary>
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
        #endregion

        #region Constructor
        public ActivityDetailGaugeView(Context context) : base(context)
        {
            Initialize();
        }

        public ActivityDetailGaugeView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
            // Reads from the RunningGaugeView attribute set: index 0 fills the body and index 1
            // the footer. Initialize must come first because the setters dereference the text
            // views.
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.RunningGaugeView, 0, 0);
            BodyText = a.GetString(0);
            FooterText = a.GetString(1);
            // Returns the typed array to the framework, so it must not be read after this.
            a.Recycle();
        }
        public ActivityDetailGaugeView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
            var a = context.Theme.ObtainStyledAttributes(attrs, Resource.Styleable.RunningGaugeView, 0, 0);
            BodyText = a.GetString(0);
            FooterText = a.GetString(1);
            a.Recycle();
        }
        private void Initialize()
        {
            Orientation = Orientation.Vertical;
            Inflate(Context, Resource.Layout.ActivityDetailGaugeView, this);

            textBody = FindViewById<TextView>(Resource.Id.text_body);
            textFooter = FindViewById<TextView>(Resource.Id.text_footer);
        }
        #endregion
    }
}

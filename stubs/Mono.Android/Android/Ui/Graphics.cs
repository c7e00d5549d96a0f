// Stand-in for Mono.Android's Android.Graphics (+ .Drawables), Android.Animation and Android.Text (+ .Method): colours,
// bitmaps and drawables keep their values (nothing is painted); a value animator runs to its end value at once.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Android.Runtime;
using Android.Ui;

namespace Android.Graphics
{
    public struct Color
    {
        readonly int _argb;

        public Color(int argb) { _argb = argb; }
        public Color(int r, int g, int b) : this(r, g, b, 255) { }
        public Color(int r, int g, int b, int a) { _argb = (a << 24) | (r << 16) | (g << 8) | b; }

        public static Color Black => new Color(unchecked((int)0xFF000000));
        public static Color Blue => new Color(unchecked((int)0xFF0000FF));
        public static Color Green => new Color(unchecked((int)0xFF00FF00));
        public static Color Pink => new Color(unchecked((int)0xFFFFC0CB));
        public static Color Red => new Color(unchecked((int)0xFFFF0000));

        public static implicit operator int(Color color) => color._argb;
    }

    public sealed class Bitmap : Java.Lang.Object
    {
        Bitmap(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }

        /// <summary>
        /// Any size is accepted here and the config is ignored, while Android throws an
        /// IllegalArgumentException when width or height is not positive.
        /// </summary>
        public static Bitmap CreateBitmap(int width, int height, Config config) => new Bitmap(width, height);

        public static Bitmap CreateScaledBitmap(Bitmap src, int dstWidth, int dstHeight, bool filter) => new Bitmap(dstWidth, dstHeight);

        internal static Bitmap OfSize(int width, int height) => new Bitmap(width, height);

        public sealed class Config : Java.Lang.Object
        {
            Config() { }

            public static Config Argb8888 { get; } = new Config();
        }
    }

    public class BitmapFactory : Java.Lang.Object
    {
        /// <summary>The PNG of a drawable or mipmap resource (res/drawable*/, res/mipmap*/), its size read from the header; null if none.</summary>
        public static Bitmap DecodeResource(Content.Res.Resources res, int id)
        {
            var name = ResourceFiles.NameOf(id);
            var folder = Path.Combine(AppContext.BaseDirectory, "res");
            // The first such folder holding the file wins, in file-system order, while Android
            // picks the folder whose qualifiers best match the device.
            var file = name == null || !Directory.Exists(folder) ? null
                : Directory.GetDirectories(folder).Where(d => Path.GetFileName(d).StartsWith("drawable") || Path.GetFileName(d).StartsWith("mipmap"))
                    .Select(d => Path.Combine(d, name.ToLowerInvariant() + ".png")).FirstOrDefault(File.Exists);
            if (file == null)
                return null;
            var header = File.ReadAllBytes(file);
            if (header.Length < 24)
                return null;
            int Int(int at) => (header[at] << 24) | (header[at + 1] << 16) | (header[at + 2] << 8) | header[at + 3];
            // No density scaling is done here; Android scales a resource bitmap from its folder's
            // density to the screen's.
            return Bitmap.OfSize(Int(16), Int(20));
        }
    }

    public class Paint : Java.Lang.Object
    {
    }

    public class Canvas : Java.Lang.Object
    {
        public Canvas(Bitmap bitmap) { Bitmap = bitmap; }

        public Bitmap Bitmap { get; }

        /// <summary>
        /// Paints nothing here, unlike Android.
        /// </summary>
        public void DrawBitmap(Bitmap bitmap, float left, float top, Paint paint) { }
    }
}

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        public int Alpha { get; private set; } = 255;
        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }

        public void SetAlpha(int alpha) => Alpha = alpha;

        public void SetBounds(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        public virtual void Draw(Canvas canvas) { }
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color) { Color = color; }

        public Color Color { get; }
    }

    /// <summary>Stand-in hook: the drawable of a resource, carrying the resource's name.</summary>
    public sealed class ResourceDrawable : Drawable
    {
        internal ResourceDrawable(string name) { Name = name; }

        public string Name { get; }
    }
}

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
        protected readonly List<IAnimatorListener> Listeners = new List<IAnimatorListener>();

        public void AddListener(IAnimatorListener listener) => Listeners.Add(listener);

        public abstract void Start();

        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationCancel(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationRepeat(Animator animation);
            void OnAnimationStart(Animator animation);
        }
    }

    /// <summary>Start runs at once, without timing: start, an update for each value up to the last, end.</summary>
    public class ValueAnimator : Animator
    {
        readonly List<IAnimatorUpdateListener> _updateListeners = new List<IAnimatorUpdateListener>();
        float[] _values;

        public long Duration { get; private set; } = 300;
        public object AnimatedValue { get; private set; }

        public static ValueAnimator OfFloat(params float[] values) => new ValueAnimator { _values = values };

        public ValueAnimator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public void AddUpdateListener(IAnimatorUpdateListener listener) => _updateListeners.Add(listener);

        public override void Start()
        {
            // All callbacks come synchronously within Start here, while Android delivers later
            // updates and the end on following animation frames.
            Listeners.ToList().ForEach(l => l.OnAnimationStart(this));
            foreach (var value in _values)
            {
                AnimatedValue = value;
                _updateListeners.ToList().ForEach(l => l.OnAnimationUpdate(this));
            }
            Listeners.ToList().ForEach(l => l.OnAnimationEnd(this));
        }

        public interface IAnimatorUpdateListener : IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }
    }
}

namespace Android.Text
{
    public interface ISpanned : Java.Lang.ICharSequence
    {
    }

    public class TextChangedEventArgs : System.EventArgs
    {
    }
}

namespace Android.Text.Method
{
    public interface IMovementMethod : IJavaObject
    {
    }

    public class LinkMovementMethod : Java.Lang.Object, IMovementMethod
    {
        LinkMovementMethod() { }

        public static IMovementMethod Instance { get; } = new LinkMovementMethod();
    }
}

// Stand-in for Android.Gms.Maps.Model (Xamarin.GooglePlayServices.Maps): points, bounds, camera positions and the
// options and shapes added to a map, each keeping its values; a shape's Remove takes it off its map.
using System;
using System.Collections.Generic;

namespace Android.Gms.Maps.Model
{
    public class LatLng : Java.Lang.Object
    {
        /// <summary>
        /// Latitude and longitude are kept exactly as given, where the library clamps latitude to
        /// -90..90 and wraps longitude into -180..180.
        /// </summary>
        public LatLng(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class LatLngBounds : Java.Lang.Object
    {
        /// <summary>
        /// Nothing is checked here, where the library throws when the southern latitude lies above
        /// the northern one.
        /// </summary>
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }
        public LatLng Northeast { get; }
        /// <summary>
        /// This is a plain average, so bounds crossing the 180th meridian are not handled:
        /// southwest longitude 170 and northeast -170 give 0 here, where the library puts the
        /// centre on the 180th meridian.
        /// </summary>
        public LatLng Center => new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2);
    }

    public class CameraPosition : Java.Lang.Object
    {
        internal CameraPosition(LatLng target, float zoom, float tilt)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
        }

        public LatLng Target { get; }
        public float Zoom { get; }
        public float Tilt { get; set; }

        public class Builder : Java.Lang.Object
        {
            LatLng _target = new LatLng(0, 0);
            float _zoom;
            float _tilt;

            public Builder Target(LatLng location) { _target = location; return this; }
            public Builder Zoom(float zoom) { _zoom = zoom; return this; }
            public Builder Tilt(float tilt) { _tilt = tilt; return this; }
            public CameraPosition Build() => new CameraPosition(_target, _zoom, _tilt);
        }
    }

    public class BitmapDescriptor : Java.Lang.Object
    {
        internal BitmapDescriptor(int resourceId) { ResourceId = resourceId; }

        public int ResourceId { get; }
    }

    public static class BitmapDescriptorFactory
    {
        public static BitmapDescriptor FromResource(int resourceId) => new BitmapDescriptor(resourceId);
    }

    public class PatternItem : Java.Lang.Object
    {
        protected PatternItem(float length) { Length = length; }

        public float Length { get; }
    }

    public class Gap : PatternItem
    {
        public Gap(float length) : base(length) { }
    }

    public class Dash : PatternItem
    {
        public Dash(float length) : base(length) { }
    }

    public class Cap : Java.Lang.Object
    {
    }

    public class CustomCap : Cap
    {
        public CustomCap(BitmapDescriptor bitmapDescriptor, float refWidth)
        {
            BitmapDescriptor = bitmapDescriptor;
            RefWidth = refWidth;
        }

        public BitmapDescriptor BitmapDescriptor { get; }
        public float RefWidth { get; }
    }

    public class PolylineOptions : Java.Lang.Object
    {
        public List<LatLng> Points { get; } = new List<LatLng>();
        /// <summary>
        /// Width and Color start at 0 here, where the library's defaults are a 10-pixel black line.
        /// </summary>
        public float Width { get; private set; }
        public int Color { get; private set; }
        public float ZIndex { get; private set; }
        public IList<PatternItem> Pattern { get; private set; }
        public Cap StartCap { get; private set; }

        public PolylineOptions Add(LatLng point) { Points.Add(point); return this; }
        public PolylineOptions Add(params LatLng[] points) { Points.AddRange(points); return this; }
        public PolylineOptions InvokeWidth(float width) { Width = width; return this; }
        public PolylineOptions InvokeColor(int color) { Color = color; return this; }
        public PolylineOptions InvokeZIndex(float zIndex) { ZIndex = zIndex; return this; }
        public PolylineOptions InvokePattern(IList<PatternItem> pattern) { Pattern = pattern; return this; }
        public PolylineOptions InvokeStartCap(Cap startCap) { StartCap = startCap; return this; }
    }

    public class Polyline : Java.Lang.Object
    {
        readonly Action<Polyline> _remove;

        internal Polyline(PolylineOptions options, Action<Polyline> remove)
        {
            // Only points, width, colour and z-index are copied, so a pattern or start cap set on
            // the options is lost, unlike the library's Polyline, which reports both.
            Points = new List<LatLng>(options.Points);
            Width = options.Width;
            Color = options.Color;
            ZIndex = options.ZIndex;
            _remove = remove;
        }

        public IList<LatLng> Points { get; }
        public float Width { get; }
        public int Color { get; }
        public float ZIndex { get; }

        public void Remove() => _remove(this);
    }

    public class CircleOptions : Java.Lang.Object
    {
        public LatLng Center { get; private set; }
        public double Radius { get; private set; }
        public int FillColor { get; private set; }
        public int StrokeColor { get; private set; }
        public float StrokeWidth { get; private set; }

        public CircleOptions InvokeCenter(LatLng center) { Center = center; return this; }
        public CircleOptions InvokeRadius(double radius) { Radius = radius; return this; }
        public CircleOptions InvokeFillColor(int color) { FillColor = color; return this; }
        public CircleOptions InvokeStrokeColor(int color) { StrokeColor = color; return this; }
        public CircleOptions InvokeStrokeWidth(float width) { StrokeWidth = width; return this; }
    }

    public class Circle : Java.Lang.Object
    {
        readonly Action<Circle> _remove;

        internal Circle(CircleOptions options, Action<Circle> remove)
        {
            Center = options.Center;
            Radius = options.Radius;
            FillColor = options.FillColor;
            StrokeColor = options.StrokeColor;
            StrokeWidth = options.StrokeWidth;
            _remove = remove;
        }

        public LatLng Center { get; }
        public double Radius { get; }
        public int FillColor { get; }
        public int StrokeColor { get; }
        public float StrokeWidth { get; }

        public void Remove() => _remove(this);
    }

    public class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }
        public string Title { get; private set; }
        public string Snippet { get; private set; }
        public BitmapDescriptor Icon { get; private set; }

        public MarkerOptions SetPosition(LatLng position) { Position = position; return this; }
        public MarkerOptions SetTitle(string title) { Title = title; return this; }
        public MarkerOptions SetSnippet(string snippet) { Snippet = snippet; return this; }
        public MarkerOptions SetIcon(BitmapDescriptor icon) { Icon = icon; return this; }
    }

    public class Marker : Java.Lang.Object
    {
        readonly Action<Marker> _remove;

        internal Marker(MarkerOptions options, Action<Marker> remove)
        {
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
            Icon = options.Icon;
            _remove = remove;
        }

        public LatLng Position { get; }
        public string Title { get; }
        public string Snippet { get; }
        public BitmapDescriptor Icon { get; }
        public float ZIndex { get; set; }
        public bool IsInfoWindowShown { get; private set; }

        public void ShowInfoWindow() => IsInfoWindowShown = true;

        public void Remove() => _remove(this);
    }
}

// Stand-in for Android.Gms.Maps (Xamarin.GooglePlayServices.Maps): the map fragment, which hands its map to the
// callbacks once its view is in place, and the map, which keeps the lines, circles and markers added to it, its
// camera, map type and settings, and raises its camera-move and click events.
using System;
using System.Collections.Generic;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;
using Android.Widget;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    public class GoogleMapOptions : Java.Lang.Object
    {
        internal int MapType = GoogleMap.MapTypeNormal;
        internal bool ZoomControlsEnabled;
        internal bool CompassEnabled;

        public GoogleMapOptions InvokeMapType(int mapType) { MapType = mapType; return this; }
        public GoogleMapOptions InvokeZoomControlsEnabled(bool enabled) { ZoomControlsEnabled = enabled; return this; }
        public GoogleMapOptions InvokeCompassEnabled(bool enabled) { CompassEnabled = enabled; return this; }
    }

    public class SupportMapFragment : AndroidX.Fragment.App.Fragment
    {
        GoogleMap _map;
        readonly List<IOnMapReadyCallback> _callbacks = new List<IOnMapReadyCallback>();

        public static SupportMapFragment NewInstance(GoogleMapOptions options) => new SupportMapFragment { _map = new GoogleMap(options) };

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (View == null)
                _callbacks.Add(callback);
            else
                callback.OnMapReady(_map);
        }

        /// <summary>
        /// The view is an empty FrameLayout here, where the Maps SDK's fragment shows a drawn,
        /// interactive map.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => new FrameLayout(Context);

        // The view is in its container by now: the waiting callbacks get the map.
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            foreach (var callback in _callbacks.ToArray())
                callback.OnMapReady(_map);
            _callbacks.Clear();
        }
    }

    public class UiSettings : Java.Lang.Object
    {
        public bool MyLocationButtonEnabled { get; set; } = true;
        public bool ZoomControlsEnabled { get; set; }
        public bool CompassEnabled { get; set; }
        public bool AllGesturesEnabled { get; private set; } = true;

        public void SetAllGesturesEnabled(bool enabled) => AllGesturesEnabled = enabled;
    }

    public class CameraUpdate : Java.Lang.Object
    {
        internal readonly Func<CameraPosition, CameraPosition> Apply;

        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply) { Apply = apply; }
    }

    public static class CameraUpdateFactory
    {
        public static CameraUpdate NewCameraPosition(CameraPosition cameraPosition) => new CameraUpdate(_ => cameraPosition);

        public static CameraUpdate NewLatLng(LatLng latLng) => new CameraUpdate(c => new CameraPosition(latLng, c.Zoom, c.Tilt));

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom) => new CameraUpdate(c => new CameraPosition(latLng, zoom, c.Tilt));

        // No screen to fit the bounds to here: the camera centres on them and keeps its zoom.
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int padding) => new CameraUpdate(c => new CameraPosition(bounds.Center, c.Zoom, c.Tilt));
    }

    public class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNone = 0;
        public const int MapTypeNormal = 1;
        public const int MapTypeSatellite = 2;
        public const int MapTypeTerrain = 3;

        internal GoogleMap(GoogleMapOptions options)
        {
            MapType = options.MapType;
            UiSettings.ZoomControlsEnabled = options.ZoomControlsEnabled;
            UiSettings.CompassEnabled = options.CompassEnabled;
        }

        public event EventHandler<MapClickEventArgs> MapClick;
        public event EventHandler CameraMove;

        public int MapType { get; set; }
        public UiSettings UiSettings { get; } = new UiSettings();
        public bool MyLocationEnabled { get; set; }
        public bool BuildingsEnabled { get; set; }
        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), 2, 0);
        public List<Polyline> Polylines { get; } = new List<Polyline>();
        public List<Circle> Circles { get; } = new List<Circle>();
        public List<Marker> Markers { get; } = new List<Marker>();

        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Apply(CameraPosition);
            CameraMove?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The camera jumps at once through MoveCamera here, with no animation over time as in
        /// Google Maps, so CameraMove is raised just once.
        /// </summary>
        public void AnimateCamera(CameraUpdate update) => MoveCamera(update);

        public Polyline AddPolyline(PolylineOptions options) => Added(Polylines, new Polyline(options, p => Polylines.Remove(p)));

        public Circle AddCircle(CircleOptions options) => Added(Circles, new Circle(options, c => Circles.Remove(c)));

        public Marker AddMarker(MarkerOptions options) => Added(Markers, new Marker(options, m => Markers.Remove(m)));

        // A tap on the map at the given point, as the user's finger would give it.
        public void PerformClick(LatLng point) => MapClick?.Invoke(this, new MapClickEventArgs(point));

        static T Added<T>(List<T> list, T item)
        {
            list.Add(item);
            return item;
        }

        public class MapClickEventArgs : EventArgs
        {
            public MapClickEventArgs(LatLng point) { Point = point; }

            public LatLng Point { get; }
        }
    }
}

/*
 * Draws the live run on a Google map: the recorded path as red polylines, an optional dashed line
 * and marker back to the start, and two sets of debug circles. The map comes from a
 * SupportMapFragment added through the parent fragment manager and arrives asynchronously in
 * OnMapReady; until then _map is null and the handlers skip their work. Drawing is driven by
 * view-model events, mainly OnUpdateUIWithoutBinding, which is posted to the UI thread. A map tap,
 * or the activity's DisableMapGestures event, toggles between a follow mode that recenters on each
 * update and a free mode with gestures on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using BravoLia.Runner.Commons.Abstractions;
using BravoLia.Runner.Commons.Interfaces;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.Models.Utilities;
using BravoLia.Runner.Commons.ViewModels;
using Plugin.Media.Abstractions;

namespace BravoLia.Runner.Android.Fragments
{
    public class RunningMapFragment : BaseFragment<RunningMapViewModel>, IOnMapReadyCallback
    {
        private SupportMapFragment _mapFragment;
        private GoogleMap _map;

        private View viewMapTexts;

        /// <summary>
        /// Set and cleared together by _addPath, so both are null or both refer to live map
        /// objects.
        /// </summary>
        private Polyline _takeMeHomeLine;
        private Marker _markerHome;

        /// <summary>
        /// End of the last drawn batch, carried so the next batch's polyline starts there and the
        /// path stays joined; null makes the next batch start unjoined.
        /// </summary>
        private LatLng _lastPolylinePoint;

        /// <summary>
        /// Circles currently on the map for each debug list, kept so they can be removed before the
        /// next redraw.
        /// </summary>
        private List<Circle> _debugCicles;
        private List<Circle> _debugCicles2;

        protected override int FragmentId => Resource.Layout.fragment_running_map;

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Creates a view model when none was assigned, before the base view is built and the
            // events below are subscribed.
            if (ViewModel == null)
            {
                ViewModel = new RunningMapViewModel();
            }

            var view = base.OnCreateView(inflater, container, savedInstanceState);

            ViewModel.OnUpdateUIWithoutBinding += ViewModel_OnUpdateUIWithoutBinding;
            ViewModel.OnMapChangeStyle += ViewModel_OnMapChangeStyle;
            ViewModel.OnMapSetCenter += ViewModel_OnMapSetCenter;
            ((Activities.RunningActivity)Activity).DisableMapGestures += RunningMapFragment_DisableMapGestures;

            viewMapTexts = view.FindViewById<View>(Resource.Id.viewMapTexts);

            initMapFragment();    

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
        }

        public override void OnDetach()
        {
            // Runs before base.OnDetach, while Activity is still set for the cast to
            // RunningActivity.
            ViewModel.OnUpdateUIWithoutBinding -= ViewModel_OnUpdateUIWithoutBinding;
            ((Activities.RunningActivity)Activity).DisableMapGestures -= RunningMapFragment_DisableMapGestures;
            base.OnDetach();
        }

        /// <summary>
        /// Cycles Normal to Satellite to Terrain and back to Normal on each request; None and any
        /// other type stay unchanged.
        /// </summary>
        private void ViewModel_OnMapChangeStyle(object sender, EventArgs e)
        {
            if (_map != null)
            {
                switch (_map.MapType)
                {
                    case GoogleMap.MapTypeNone:
                        break;
                    case GoogleMap.MapTypeNormal:
                        _map.MapType = GoogleMap.MapTypeSatellite;
                        break;
                    case GoogleMap.MapTypeSatellite:
                        _map.MapType = GoogleMap.MapTypeTerrain;
                        break;
                    case GoogleMap.MapTypeTerrain:
                        _map.MapType = GoogleMap.MapTypeNormal;
                        break;
                }
            }
        }

        private void ViewModel_OnUpdateUIWithoutBinding(object sender, EventArgs args)
        {
            // Every map call in the handler runs on the UI thread, whatever thread raised the
            // event.
            Activity.RunOnUiThread(delegate
            {
                try
                {
                    if (_map != null)
                    {
                        GpsPosition currentPosition = ViewModel.currentPosition;
                        // In follow mode (gestures off) the camera jumps to the current position
                        // and keeps its zoom and tilt; with gestures on, the user's view is left
                        // alone.
                        if (!ViewModel.MapAllGesturesEnabled && currentPosition != null)
                        {
                            var cameraUpdate = CameraUpdateFactory.NewLatLng(new LatLng(currentPosition.Latitude, currentPosition.Longitude));

                            _map.MoveCamera(cameraUpdate);
                        }

                        _addPath();
                        addDebugCircles();
                    }
                }
                catch (Exception ex)
                {
                    PrinovoLogger<RunningMapFragment>.Trace($"RunningMapFragment - OnUpdateUIWithoutBinding - " + ex.Message);
                    PrinovoTelemetry.SendException(ex, new Dictionary<string, string>(), new Dictionary<string, string>()
                {
                    { "trace.txt", PrinovoLogger<RunningMapFragment>.GetLastTraces() }
                });
                }
            });
        }

        private void ViewModel_OnMapSetCenter(object sender, EventArgs e)
        {
            if (_map != null && ViewModel.currentPosition != null)
            {
                // Animates to the current position at zoom level 20, whereas the follow move keeps
                // the existing zoom.
                var cameraUpdate = CameraUpdateFactory.NewLatLngZoom(new LatLng(ViewModel.currentPosition.Latitude, ViewModel.currentPosition.Longitude), 20);
                _map.AnimateCamera(cameraUpdate);
            }
        }

        /// <summary>
        /// Redraws both debug lists from scratch on each update. Old circles are removed and
        /// disposed, then one circle per item is added, centred at Double1/Double2 with radius
        /// Double3: pink for DebugCircles, green for DebugCircles2.
        /// </summary>
        private void addDebugCircles()
        {
            if (_debugCicles != null)
            {
                foreach (var item in _debugCicles)
                {
                    item.Remove();
                    item.Dispose();
                }
            }

            _debugCicles = new List<Circle>();

            foreach (var item in ViewModel.DebugCircles)
            {
                using (var options = new CircleOptions())
                {
                    using (var point = new LatLng(item.Double1, item.Double2)) { 

                        // Alpha 0 makes the white fill fully transparent, so only the 4-pixel
                        // outline shows.
                        options.InvokeFillColor(new Color(255, 255, 255, 0))
                        .InvokeStrokeColor(Color.Pink)
                        .InvokeStrokeWidth(4)
                        .InvokeRadius(item.Double3)
                        .InvokeCenter(point);

                        _debugCicles.Add(_map.AddCircle(options));
                    }
                }
            }

            if (_debugCicles2 != null)
            {
                foreach (var item in _debugCicles2)
                {
                    item.Remove();
                    item.Dispose();
                }
            }

            _debugCicles2 = new List<Circle>();

            foreach (var item in ViewModel.DebugCircles2)
            {
                using (var options = new CircleOptions())
                {
                    using (var point = new LatLng(item.Double1, item.Double2)) { 
                        options.InvokeFillColor(new Color(255, 255, 255, 0))
                        .InvokeStrokeColor(Color.Green)
                        .InvokeStrokeWidth(4)
                        .InvokeRadius(item.Double3)
                        .InvokeCenter(point);

                        _debugCicles2.Add(_map.AddCircle(options));
                    }
                }
            }
        }

        /// <summary>
        /// Draws only path items flagged by Bool3 and clears the flag, so each point is drawn once
        /// across calls. Bool1 closes the current polyline and starts a new one. Example: carried
        /// point P, then items A and B, where B has Bool1, gives a line P-A and a line starting at
        /// B. P then becomes B unless B has Bool2.
        /// </summary>
        private void _addPath()
        {
            var polyLineOptions = _newPolylineOptions();
            if (_lastPolylinePoint != null) { 
                polyLineOptions.Add(_lastPolylinePoint);
            }

            // Materialized so the Count check after the loop still sees these items once their
            // Bool3 flags are cleared.
            var pathItems = ViewModel.Path.Where(a => a.Bool3).ToArray();
            foreach (var item in pathItems)
            {
                if (item.Bool1)
                {
                    _map.AddPolyline(polyLineOptions);
                    polyLineOptions = _newPolylineOptions();
                }

                using (var latLng = new LatLng(item.Double1, item.Double2))
                {
                    polyLineOptions.Add(latLng);
                }

                item.Bool3 = false;

                if (!item.Bool2)
                {
                    _lastPolylinePoint = new LatLng(item.Double1, item.Double2);
                } else
                {
                    _lastPolylinePoint?.Dispose();
                    _lastPolylinePoint = null;
                }
            }

            // With no new items nothing is added, and the carried point is kept for the next call.
            if (pathItems.Count() > 0)
            {
                _map.AddPolyline(polyLineOptions);
                polyLineOptions.Dispose();
            }

            // The home line and marker are rebuilt on every update, so the previous pair is
            // removed first.
            if (_takeMeHomeLine != null)
            {
                _takeMeHomeLine.Remove();
                _takeMeHomeLine.Dispose();

                _markerHome.Remove();
                _markerHome.Dispose();

                _takeMeHomeLine = null;
                _markerHome = null;
            }

            // Drawn only when requested and when both the current position and a start position
            // with both coordinates are known.
            if (ViewModel.ShowTakeMeHomeInfo && ViewModel.currentPosition != null && ViewModel.StartPosition != null && ViewModel.StartPosition.Longitude != null && ViewModel.StartPosition.Latitude != null)
            {
                var options = _newTakeMeHomelineOptions();
                using (var latlngMeHome = new LatLng(ViewModel.currentPosition.Latitude, ViewModel.currentPosition.Longitude))
                {
                    using (var latlngHome = new LatLng(ViewModel.StartPosition.Latitude.Value, ViewModel.StartPosition.Longitude.Value))
                    {
                        // The start position is the first point, so the arrow start cap sits at
                        // the start end of the dashed line.
                        options.Add(latlngHome, latlngMeHome);

                        _takeMeHomeLine = _map.AddPolyline(options);

                        MarkerOptions markerOptions = new MarkerOptions();

                        // The marker sits at the runner's current position, with the distance from
                        // start as title, and its info window is opened at once.
                        markerOptions.SetPosition(latlngMeHome);
                        markerOptions.SetSnippet(ViewModel[nameof(Strings.String_TakeMeHome)]);
                        markerOptions.SetTitle(ViewModel.DistanceFromStart);
                        markerOptions.SetIcon(BitmapDescriptorFactory.FromResource(Resource.Drawable.marker_bus));

                        _markerHome = _map.AddMarker(markerOptions);
                        _markerHome.ShowInfoWindow();
                        _markerHome.ZIndex = 0;
                    }
                }
            }
        }

        private static PolylineOptions _newPolylineOptions()
        {
            var polyLineOptions = new PolylineOptions();
            polyLineOptions
                    .InvokeWidth(12)
                    .InvokeZIndex(1)
                    .InvokeColor(Color.Red);

            return polyLineOptions;
        }

        /// <summary>
        /// Built once on first use and shared by every later take-me-home line, together with
        /// _arrowCap.
        /// </summary>
        static List<PatternItem> _pattern; 
        private static CustomCap _arrowCap;
        private static PolylineOptions _newTakeMeHomelineOptions()
        {          
            if (_pattern == null)
            {
                _pattern = new List<PatternItem>();
                // The dashed look repeats a 20-pixel gap followed by a 40-pixel dash.
                _pattern.Add(new Gap(20));
                _pattern.Add(new Dash(40));

                _arrowCap = new CustomCap(BitmapDescriptorFactory.FromResource(Resource.Drawable.arrow_blue), 6);
            }

            var color = Color.Blue;

            var polyLineOptions = new PolylineOptions();
            polyLineOptions
                    .InvokeWidth(8)
                    .InvokePattern(_pattern)
                    .InvokeStartCap(_arrowCap)
                    .InvokeZIndex(1)
                    .InvokeColor(color);

            return polyLineOptions;
        }

        /// <summary>
        /// Disposes any old map reference and removes a previous fragment tagged "map", then adds a
        /// fresh SupportMapFragment into the map container. The map arrives later in OnMapReady,
        /// which turns the zoom and compass controls set here off again.
        /// </summary>
        private void initMapFragment()
        {
            if (_map != null)
            {
                _map.Dispose();
                _map = null;
            }

            _mapFragment = ParentFragmentManager.FindFragmentByTag("map") as SupportMapFragment;

            if (_mapFragment != null)
            {
                var ft = ParentFragmentManager.BeginTransaction();
                ft.Remove(_mapFragment);
                ft.Commit();
            }

            var options = new GoogleMapOptions()
                            .InvokeMapType(GoogleMap.MapTypeTerrain)
                            .InvokeZoomControlsEnabled(true)
                            .InvokeCompassEnabled(true);
            var ft2 = ParentFragmentManager.BeginTransaction();
            _mapFragment = SupportMapFragment.NewInstance(options);
            ft2.Add(Resource.Id.map, _mapFragment, "map");
            ft2.Commit();
            _mapFragment.GetMapAsync(this);
        }

        /// <summary>
        /// Starts in follow mode: gestures, compass, zoom and location button are off, and the view
        /// model's flag matches. The camera starts at 0,0 with zoom 17 and 45° tilt; the first
        /// update with a position recenters it and keeps that zoom and tilt.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            _map = googleMap;

            _map.MapClick += _map_MapClick;

            _map.MyLocationEnabled = true;
            _map.BuildingsEnabled = true;

            _map.UiSettings.CompassEnabled = false;
            _map.UiSettings.ZoomControlsEnabled = false;
            _map.UiSettings.SetAllGesturesEnabled(false);
            _map.UiSettings.MyLocationButtonEnabled = false;

            ViewModel.MapAllGesturesEnabled = false;

            using (var built = new CameraPosition.Builder())
            {
                built.Target(new LatLng(0, 0));
                built.Zoom(17);
                built.Tilt(45);

                using (var cameraPosition = built.Build())
                {
                    _map.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));
                }
            }
        }

        /// <summary>
        /// Flips follow and free mode: gestures follow the flag, the text overlay is hidden while
        /// gestures are on, and the activity gets the same flag.
        /// </summary>
        private void MapClickAction()
        {
            ViewModel.MapAllGesturesEnabled = !ViewModel.MapAllGesturesEnabled;
            _map.UiSettings.SetAllGesturesEnabled(ViewModel.MapAllGesturesEnabled);
            viewMapTexts.Visibility = ViewModel.MapAllGesturesEnabled ? ViewStates.Invisible : ViewStates.Visible;
            ((Activities.RunningActivity)Activity).MapAllGesturesEnabled = ViewModel.MapAllGesturesEnabled;
        }

        private void _map_MapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            MapClickAction();
        }

        /// <summary>
        /// Runs the same toggle as a map tap.
        /// </summary>
        private void RunningMapFragment_DisableMapGestures(object sender, EventArgs e)
        {
            MapClickAction();
        }
    }
}

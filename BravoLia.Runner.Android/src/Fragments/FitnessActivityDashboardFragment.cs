/*
 * Shows a recorded fitness activity as a Google map above a scrollable details panel, and lets the
 * user switch the map between a compact and a full-height mode. OnCreateView creates a view model
 * if none was supplied and subscribes to its changes and to the host FitnessActivity's
 * DisableMapGestures event. It then rebuilds the map child fragment and requests the map
 * asynchronously. OnMapReady configures the map, points it at a random landmark, draws the track
 * and sets the compact height. Every later "MapList" change redraws the track through _drawPath,
 * which splits it into polylines at resume points and fits the camera to the track's bounds. The
 * host activity must be a FitnessActivity, because several handlers cast Activity to it.
 */
using Android.Content;
using Android.Gms.Maps;
using Android.Gms.Maps.Model;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using BravoLia.Runner.Android.Activities;
using BravoLia.Runner.Android.Apps;
using BravoLia.Runner.Android.Helpers;
using BravoLia.Runner.Android.Resources.Drawables;
using BravoLia.Runner.Commons;
using BravoLia.Runner.Commons.Models;
using BravoLia.Runner.Commons.ViewModels;
using BravoLia.Runner.Models;
using Google.Android.Material.Snackbar;
using MikePhil.Charting.Charts;
using MikePhil.Charting.Components;
using MikePhil.Charting.Data;
using MikePhil.Charting.Interfaces.Datasets;
using MvvmCross.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

using Utilities = BravoLia.Runner.Commons.Models.Utilities;

namespace BravoLia.Runner.Android.Fragments
{
    /// <summary>
    /// Register fixes the Java class name, so Android can recreate this fragment by that name.
    /// </summary>
    [Register("bravolia.runner.android.fragments.FitnessActivityDashboardFragment")]
    public class FitnessActivityDashboardFragment : BaseFragment<FitnessActivityDashboardViewModel>, IOnMapReadyCallback
    {
        #region fields

        /// <summary>
        /// The map fragment is looked up again by its "map" tag in _setMapSize, so the tag used
        /// here must stay in step with that lookup.
        /// </summary>
        private SupportMapFragment _mapFragment;
        /// <summary>
        /// Null until OnMapReady runs, which is why the style switch and _drawPath check it before
        /// use.
        /// </summary>
        private GoogleMap _map;

        private ScrollView _scrollviewDetails;
        /// <summary>
        /// Covers the compact map; a tap on it switches to full-height mode.
        /// </summary>
        private Button _buttonMapCliccableArea;

        protected override int FragmentId
        {
            get
            {
                return Resource.Layout.fitness_activity_dashboard_layout;
            }
        }

        #endregion

        #region view's events and overrides

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // Created before base.OnCreateView so that the bindings made during inflation attach
            // to this instance.
            if (ViewModel == null)
                ViewModel = new FitnessActivityDashboardViewModel();

            var v =  base.OnCreateView(inflater, container, savedInstanceState);            

            // PropertyChanged is removed again in OnDetach.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            ViewModel.OnMapChangeStyle += ViewModel_OnMapChangeStyle;

            ((FitnessActivity) Activity).DisableMapGestures += FitnessActivityDashboardFragment_DisableMapGestures;

            _scrollviewDetails = v.FindViewById<ScrollView>(Resource.Id.scrollviewDetails);
            _buttonMapCliccableArea = v.FindViewById<Button>(Resource.Id.btnMapDisabledArea);
            _buttonMapCliccableArea.Click += _viewMapCliccableArea_Click;
            // Runs after the views are found, because the map setup later sizes the map inside
            // this layout.
            _initMapFragment();

            return v;
        }

        /// <summary>
        /// Each request moves one step through the cycle Normal → Satellite → Terrain → Normal. For
        /// example, two requests on a normal map leave it on terrain. Map types outside that cycle,
        /// and any request made before the map is ready, leave the map unchanged.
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
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Unsubscribes while Activity is still set, because the handler is removed from the
        /// activity through the same cast.
        /// </summary>
        public override void OnDetach()
        {
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
            ((FitnessActivity)Activity).DisableMapGestures -= FitnessActivityDashboardFragment_DisableMapGestures;
            base.OnDetach();
        }

        /// <summary>
        /// Expands the map: gestures are enabled, the details are hidden, and with no argument
        /// _setMapSize uses this fragment's full view height. Invisible keeps the panel's layout
        /// space.
        /// </summary>
        private void _viewMapCliccableArea_Click(object sender, EventArgs e)
        {
            ((FitnessActivity)Activity).MapAllGesturesEnabled = true;
            _scrollviewDetails.Visibility = ViewStates.Invisible;
            _setMapSize();
        }

        #endregion

        #region map helper

        /// <summary>
        /// Collapses the map back to 300 dp and shows the details again. The event arguments are
        /// not read, so passing null is allowed.
        /// </summary>
        private void _map_MapClick(object sender, GoogleMap.MapClickEventArgs e)
        {
            ((FitnessActivity)Activity).MapAllGesturesEnabled = false;
            _scrollviewDetails.Visibility = ViewStates.Visible;
            _setMapSize(300);
        }

        /// <summary>
        /// Lets the activity force the compact mode by reusing the map-click path.
        /// </summary>
        private void FitnessActivityDashboardFragment_DisableMapGestures(object sender, EventArgs e)
        {
            _map_MapClick(this, null);
        }

        /// <summary>
        /// Holds the polylines currently on the map, so the next redraw can remove them first.
        /// </summary>
        private List<Polyline> _paths = new List<Polyline>();
        
        /// <summary>
        /// Initial camera targets; one is picked at random before the track bounds replace the
        /// view.
        /// </summary>
        private static LatLng[] landmarks = new LatLng[]{
            new LatLng(41.8901463, 12.4920002),     //0 Colosseo
            new LatLng(48.8587654, 2.2946261),      //1 Tour Eiffel
            new LatLng(29.9790506, 31.1346898),     //2 Giza
            new LatLng(51.503354, -0.1195752),      //3 Londra
            new LatLng(37.7952031, -122.3945669),   //4 San Francisco
            new LatLng(40.7080363, -74.0109821),    //5 New York
            new LatLng(36.1132147, -115.1723942)    //6 Las Vegas
        };

        /// <summary>
        /// Drops any previous map, removes an existing "map" fragment from the parent fragment
        /// manager and adds a new one into Resource.Id.map. GetMapAsync then calls OnMapReady once
        /// the map is available. Removal and addition are committed as two separate transactions.
        /// </summary>
        private void _initMapFragment()
        {
            if (_map != null)
            {
                _map.Dispose();
                _map = null;
            }

            _mapFragment = ParentFragmentManager.FindFragmentByTag("map").JavaCast<SupportMapFragment>();

            if (_mapFragment != null)
            {
                FragmentTransaction fragmentTransaction = ParentFragmentManager.BeginTransaction();
                fragmentTransaction.Remove(_mapFragment);
                fragmentTransaction.Commit();
            }

            // Zoom controls are asked for here but are turned off again in OnMapReady.
            GoogleMapOptions mapOptions = new GoogleMapOptions()
                            .InvokeMapType(GoogleMap.MapTypeNormal)
                            .InvokeZoomControlsEnabled(true)
                            .InvokeCompassEnabled(true);
                            
            FragmentTransaction fragTx = ParentFragmentManager.BeginTransaction();
            _mapFragment= SupportMapFragment.NewInstance(mapOptions);
            fragTx.Add(Resource.Id.map, _mapFragment, "map");
            fragTx.Commit();            

            _mapFragment.GetMapAsync(this);
        }

        /// <summary>
        /// Only a change to "MapList" triggers a redraw; other property changes are ignored.
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "MapList")
            {
                _drawPath();
            }
        }

        public override void OnDestroy()
        {            
            base.OnDestroy();
            // The view model's cleanup runs after the fragment's own OnDestroy.
            ViewModel.OnDestroy();
        }

        /// <summary>
        /// Any exception during setup is only traced, so the map can stay partly configured.
        /// </summary>
        public void OnMapReady(GoogleMap googleMap)
        {
            try
            {
                _map = googleMap;
                _map.MapClick += _map_MapClick;
                _map.UiSettings.MyLocationButtonEnabled = false;
                _map.MyLocationEnabled = false;
                _map.BuildingsEnabled = true;                
                _map.UiSettings.ZoomControlsEnabled = false;
                _map.UiSettings.SetAllGesturesEnabled(true);

                // Seeding with the current second gives 60 possible seeds. Next(0, 7) returns an
                // index from 0 to 6, which covers every landmark.
                Random random = new Random(DateTime.Now.Second);
                LatLng landmark = landmarks[random.Next(0, landmarks.Count())];
                CameraPosition cameraPosition = new CameraPosition.Builder()
                                                            .Target(landmark)
                                                            .Zoom(16)
                                                            .Tilt(45)
                                                            .Build();
                _map.MoveCamera(CameraUpdateFactory.NewCameraPosition(cameraPosition));


                // _drawPath moves the camera to the track bounds when there are points, which
                // replaces the landmark view.
                _drawPath();
                _setMapSize(300);
                
            }
            catch (Exception ex)
            {
                Utilities.PrinovoLogger<FitnessActivityDashboardFragment>.Trace("OnMapReady > " + ex.Message);
            }
        }

        /// <summary>
        /// Rebuilds the track from ViewModel.MapList, using Double2 as latitude, Double3 as
        /// longitude and Integer2 as point type. A resume point closes the current polyline and
        /// starts a new one that begins at that point, so the gap between a pause and the next
        /// resume is not drawn. For example, types START, GPS, PAUSE, RESUME, GPS, END give two
        /// lines: START–GPS–PAUSE and RESUME–GPS–END. An exception on one point is traced and
        /// reported with the serialized list and the recent traces, and the loop goes on with the
        /// next point.
        /// </summary>
        private void _drawPath()
        {
            foreach (var path in _paths)
            {
                path.Remove();
                path.Dispose();
            }

            _paths.Clear();

            if (ViewModel.MapList != null && _map != null)
            {
                PolylineOptions currentPolylinesOptions = _newPolylineOptions();

                // NaN marks "no point seen yet"; the first point sets all four bounds at once.
                double? minLat = double.NaN;
                double? minLon = double.NaN;
                double? maxLat = double.NaN;
                double? maxLon = double.NaN;

                foreach (var point in ViewModel.MapList)
                {
                    try
                    {
                        if (double.IsNaN((double)minLat))
                        {
                            minLat = maxLat = point.Double2;
                            minLon = maxLon = point.Double3;
                        }

                        if (point.Double2 < minLat) minLat = point.Double2;
                        if (point.Double2 > maxLat) maxLat = point.Double2;
                        if (point.Double3 < minLon) minLon = point.Double3;
                        if (point.Double3 > maxLon) maxLon = point.Double3;

                        // Of all the point types, only RESUME changes the drawing; every other
                        // value, including unknown ones, just extends the current line.
                        switch (point.Integer2)
                        {
                            case POINTTYPE_RESUME:
                                _paths.Add(_map.AddPolyline(currentPolylinesOptions));
                                currentPolylinesOptions = _newPolylineOptions();
                                break;
                            case POINTTYPE_START:
                            case POINTTYPE_GPS:
                            case POINTTYPE_END:
                            case POINTTYPE_PAUSE:
                            case POINTTYPE_MANUAL:
                            default:
                                //do nothing                                
                                break;
                        }

                        using (var latLng = new LatLng(point.Double2, point.Double3)) 
                            currentPolylinesOptions.Add(latLng);
                    }
                    catch (Exception ex)
                    {
                        Utilities.PrinovoLogger<FitnessActivityDashboardFragment>.Trace(ex.Message);

                        var dict = new System.Collections.Generic.Dictionary<string, string>();
                        dict.Add("currentActivity", JsonConvert.SerializeObject(ViewModel.MapList, Formatting.Indented));

                        var attachments = new System.Collections.Generic.Dictionary<string, string>();
                        attachments.Add("trace.txt", Utilities.PrinovoLogger<FitnessActivityDashboardFragment>.GetLastTraces());

                        PrinovoTelemetry.SendException(ex, dict, attachments);
                    }
                }

                // The last segment is always added, even when it holds no points.
                _paths.Add(_map.AddPolyline(currentPolylinesOptions));                

                // Runs only when at least one point set the bounds, so an empty list leaves the
                // camera where it is.
                if (!double.IsNaN((double)minLat))
                {
                    // Fits the bounding box of all points with 48 pixels of padding.
                    var cameraUpdate = CameraUpdateFactory.NewLatLngBounds(
                    new LatLngBounds(
                        new LatLng((double)minLat, (double)minLon),
                        new LatLng((double)maxLat, (double)maxLon)), 48);
                    // Attached before the move so that the handler sees the camera change this
                    // move causes.
                    _map.CameraMove += _googleMap_CameraMove;
                    _map.MoveCamera(cameraUpdate);
                }                

                currentPolylinesOptions.Dispose();
            }
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself on the first camera move it receives.
        /// </summary>
        private void _googleMap_CameraMove(object sender, EventArgs e)
        {
            _map.CameraPosition.Tilt = 45f;
            _map.CameraMove -= _googleMap_CameraMove;
        }

        #region Polyline options

        /// <summary>
        /// Each segment needs its own options object, because all points added to one object form a
        /// single polyline. The lines are red and 10 pixels wide.
        /// </summary>
        private static PolylineOptions _newPolylineOptions()
        {
            int selectedColor = (int)Color.Red;
            var rectOptions = new PolylineOptions();
            rectOptions.InvokeWidth(10f)
                       .InvokeColor(selectedColor);
            return rectOptions;
        }

        #endregion

        #endregion

        #region utilities

        /// <summary>
        /// A null measure means the full height of this fragment's view; any other value is taken
        /// in dp and converted to pixels. The map fragment must already have its view, because its
        /// layout parameters are changed in place and then set back.
        /// </summary>
        private void _setMapSize(int? measure = null)
        {
            var fragment = (Fragment)ParentFragmentManager.FindFragmentByTag("map");
            ViewGroup.LayoutParams layoutParams = fragment.View.LayoutParameters;

            layoutParams.Height = (measure == null) ? this.View.Height : _dp2pixels((int)measure);
            fragment.View.LayoutParameters = layoutParams;

        }

        /// <summary>
        /// Converts dp to pixels and rounds to nearest. For example, 300 dp at density 2.625 gives
        /// 787.5 + 0.5 = 788 pixels, and at density 2.0 it gives 600.
        /// </summary>
        int _dp2pixels(int measure)
        {
            float density = this.Context.Resources.DisplayMetrics.Density;

            return (int)(measure * density + 0.5f);
        }

        #endregion

        #region trainer emulation constAnDVars

        /// <summary>
        /// Point type codes compared with Integer2 in _drawPath.
        /// </summary>
        public const int POINTTYPE_START = 1;
        public const int POINTTYPE_GPS = 0;
        public const int POINTTYPE_END = 2;
        public const int POINTTYPE_PAUSE = 3;
        public const int POINTTYPE_RESUME = 4;
        public const int POINTTYPE_MANUAL = 5;

        #endregion

    }
}   

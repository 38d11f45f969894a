// Stand-in for Google Maps (Android.Gms.Maps): the map fragment, the map with its markers and
// camera, and camera updates. Nothing is drawn; the map keeps what the app put on it.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Gms.Maps.Model;
using Android.OS;
using Android.Views;

namespace Android.Gms.Maps
{
    public interface IOnMapReadyCallback
    {
        void OnMapReady(GoogleMap googleMap);
    }

    /// <summary>
    /// The map's user-interface switches.
    /// </summary>
    public sealed class UiSettings : Java.Lang.Object
    {
        public bool ZoomControlsEnabled { get; set; }
        public bool ZoomGesturesEnabled { get; set; } = true;
        public bool CompassEnabled { get; set; } = true;
        public bool MyLocationButtonEnabled { get; set; } = true;
        public bool MapToolbarEnabled { get; set; } = true;
    }

    /// <summary>
    /// A change of camera, applied by GoogleMap.MoveCamera.
    /// </summary>
    public sealed class CameraUpdate : Java.Lang.Object
    {
        internal CameraUpdate(Func<CameraPosition, CameraPosition> apply)
        {
            Apply = apply;
        }

        internal Func<CameraPosition, CameraPosition> Apply { get; }
    }

    /// <summary>
    /// Camera updates. Zoom follows Web Mercator: at zoom z the world is 256·2^z pixels wide.
    /// </summary>
    public static class CameraUpdateFactory
    {
        public const float MinZoom = 2f;
        public const float MaxZoom = 21f;

        public static CameraUpdate ZoomTo(float zoom)
        {
            return new CameraUpdate(p => new CameraPosition(p.Target, Clamp(zoom), p.Tilt, p.Bearing));
        }

        public static CameraUpdate ZoomIn()
        {
            return new CameraUpdate(p => new CameraPosition(p.Target, Clamp(p.Zoom + 1), p.Tilt, p.Bearing));
        }

        public static CameraUpdate ZoomOut()
        {
            return new CameraUpdate(p => new CameraPosition(p.Target, Clamp(p.Zoom - 1), p.Tilt, p.Bearing));
        }

        public static CameraUpdate NewLatLng(LatLng latLng)
        {
            return new CameraUpdate(p => new CameraPosition(latLng, p.Zoom, p.Tilt, p.Bearing));
        }

        public static CameraUpdate NewLatLngZoom(LatLng latLng, float zoom)
        {
            return new CameraUpdate(p => new CameraPosition(latLng, Clamp(zoom), p.Tilt, p.Bearing));
        }

        /// <summary>
        /// Centres the bounds and zooms as far in as fits them into width×height less padding on
        /// each side.
        /// </summary>
        public static CameraUpdate NewLatLngBounds(LatLngBounds bounds, int width, int height, int padding)
        {
            return new CameraUpdate(p =>
            {
                double usableWidth = width - 2.0 * padding;
                double usableHeight = height - 2.0 * padding;
                if (usableWidth <= 0 || usableHeight <= 0)
                {
                    throw new InvalidOperationException("View size is too small after padding is applied.");
                }
                double lngFraction = (bounds.Northeast.Longitude - bounds.Southwest.Longitude) / 360.0;
                double latFraction = (MercatorY(bounds.Northeast.Latitude) - MercatorY(bounds.Southwest.Latitude)) / (2 * Math.PI);
                double zoom = MaxZoom;
                if (lngFraction > 0)
                {
                    zoom = Math.Min(zoom, Math.Log(usableWidth / (256 * lngFraction), 2));
                }
                if (latFraction > 0)
                {
                    zoom = Math.Min(zoom, Math.Log(usableHeight / (256 * latFraction), 2));
                }
                return new CameraPosition(bounds.Center, Clamp((float)zoom), p.Tilt, p.Bearing);
            });
        }

        private static double MercatorY(double latitude)
        {
            double rad = Math.Max(-85.05112878, Math.Min(85.05112878, latitude)) * Math.PI / 180;
            return Math.Log(Math.Tan(Math.PI / 4 + rad / 2));
        }

        private static float Clamp(float zoom)
        {
            return Math.Max(MinZoom, Math.Min(MaxZoom, zoom));
        }
    }

    /// <summary>
    /// The map: keeps its markers and camera, and raises InfoWindowClick when the user taps a
    /// marker's info window (PerformInfoWindowClick, which the device calls).
    /// </summary>
    public sealed class GoogleMap : Java.Lang.Object
    {
        public const int MapTypeNormal = 1;

        /// <summary>
        /// Data of the InfoWindowClick event.
        /// </summary>
        public class InfoWindowClickEventArgs : EventArgs
        {
            public InfoWindowClickEventArgs(Marker marker)
            {
                Marker = marker;
            }

            public Marker Marker { get; }
        }

        private readonly List<Marker> markers = new List<Marker>();
        private int nextMarkerId;

        internal GoogleMap()
        {
        }

        public event EventHandler<InfoWindowClickEventArgs> InfoWindowClick;

        public UiSettings UiSettings { get; } = new UiSettings();

        public bool MyLocationEnabled { get; set; }

        public int MapType { get; set; } = MapTypeNormal;

        public CameraPosition CameraPosition { get; private set; } = new CameraPosition(new LatLng(0, 0), CameraUpdateFactory.MinZoom, 0, 0);

        /// <summary>
        /// Stand-in only: the markers on the map, in the order they were added.
        /// </summary>
        public IReadOnlyList<Marker> Markers
        {
            get { return markers.AsReadOnly(); }
        }

        public Marker AddMarker(MarkerOptions options)
        {
            if (options.Position == null)
            {
                throw new ArgumentException("Position must be specified");
            }
            Marker marker = new Marker("m" + nextMarkerId++, options, m => markers.Remove(m));
            markers.Add(marker);
            return marker;
        }

        public void MoveCamera(CameraUpdate update)
        {
            CameraPosition = update.Apply(CameraPosition);
        }

        public void AnimateCamera(CameraUpdate update)
        {
            MoveCamera(update);
        }

        public void Clear()
        {
            markers.Clear();
        }

        /// <summary>
        /// Stand-in only: the user taps the info window of this marker.
        /// </summary>
        public void PerformInfoWindowClick(Marker marker)
        {
            marker.ShowInfoWindow();
            InfoWindowClick?.Invoke(this, new InfoWindowClickEventArgs(marker));
        }
    }

    /// <summary>
    /// The view a map fragment shows; it holds the fragment's map.
    /// </summary>
    public class MapView : ViewGroup
    {
        public MapView(Context context)
            : base(context)
        {
        }

        /// <summary>
        /// Stand-in only: the map shown here.
        /// </summary>
        public GoogleMap Map { get; internal set; }
    }

    /// <summary>
    /// A fragment showing a map. GetMapAsync hands the map to the callback on the UI thread once
    /// the fragment's view exists (posted, as the map is never ready within the call).
    /// </summary>
    public class MapFragment : Android.App.Fragment
    {
        private readonly GoogleMap map = new GoogleMap();
        private readonly List<IOnMapReadyCallback> waiting = new List<IOnMapReadyCallback>();
        private MapView mapView;

        public static MapFragment NewInstance()
        {
            return new MapFragment();
        }

        public void GetMapAsync(IOnMapReadyCallback callback)
        {
            if (mapView != null)
            {
                UiThread.Post(() => callback.OnMapReady(map));
            }
            else
            {
                waiting.Add(callback);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            mapView = new MapView(container?.Context ?? Android.App.Application.Context) { Map = map };
            foreach (IOnMapReadyCallback callback in waiting)
            {
                UiThread.Post(() => callback.OnMapReady(map));
            }
            waiting.Clear();
            return mapView;
        }
    }
}

// Stand-in for Google Maps (Android.Gms.Maps.Model): positions, bounds, markers and camera positions.
using System;
using System.Globalization;

namespace Android.Gms.Maps.Model
{
    /// <summary>
    /// A latitude (clamped to ±90) and longitude (wrapped to [-180, 180)).
    /// </summary>
    public sealed class LatLng : Java.Lang.Object
    {
        public LatLng(double latitude, double longitude)
        {
            Latitude = Math.Max(-90.0, Math.Min(90.0, latitude));
            Longitude = -180.0 <= longitude && longitude < 180.0 ? longitude : ((longitude - 180.0) % 360.0 + 360.0) % 360.0 - 180.0;
        }

        public double Latitude { get; }

        public double Longitude { get; }

        public override bool Equals(object obj)
        {
            return obj is LatLng other && other.Latitude == Latitude && other.Longitude == Longitude;
        }

        public override int GetHashCode()
        {
            return Latitude.GetHashCode() ^ Longitude.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "lat/lng: ({0},{1})", Latitude, Longitude);
        }
    }

    /// <summary>
    /// A rectangle of latitudes and longitudes (no wrap across the antimeridian).
    /// </summary>
    public sealed class LatLngBounds : Java.Lang.Object
    {
        public LatLngBounds(LatLng southwest, LatLng northeast)
        {
            if (northeast.Latitude < southwest.Latitude)
            {
                throw new ArgumentException($"southern latitude exceeds northern latitude ({southwest.Latitude} > {northeast.Latitude})");
            }
            Southwest = southwest;
            Northeast = northeast;
        }

        public LatLng Southwest { get; }

        public LatLng Northeast { get; }

        /// <summary>
        /// Averages the longitudes plainly. For bounds that cross the antimeridian, the Maps SDK
        /// adds 360 first: bounds from 170 to -170 give a centre longitude of 0 here, but -180
        /// there.
        /// </summary>
        public LatLng Center
        {
            get { return new LatLng((Southwest.Latitude + Northeast.Latitude) / 2, (Southwest.Longitude + Northeast.Longitude) / 2); }
        }

        /// <summary>
        /// Compares longitudes directly, so bounds whose southwest longitude lies east of the
        /// northeast one contain no point. The Maps SDK reads such bounds as crossing the
        /// antimeridian and checks across the wrap.
        /// </summary>
        public bool Contains(LatLng point)
        {
            return point.Latitude >= Southwest.Latitude && point.Latitude <= Northeast.Latitude
                && point.Longitude >= Southwest.Longitude && point.Longitude <= Northeast.Longitude;
        }

        public LatLngBounds Including(LatLng point)
        {
            return new LatLngBounds(new LatLng(Math.Min(Southwest.Latitude, point.Latitude), Math.Min(Southwest.Longitude, point.Longitude)),
                new LatLng(Math.Max(Northeast.Latitude, point.Latitude), Math.Max(Northeast.Longitude, point.Longitude)));
        }

        public override string ToString()
        {
            return $"LatLngBounds{{southwest={Southwest}, northeast={Northeast}}}";
        }

        /// <summary>
        /// Collects points; Build throws when none was included.
        /// </summary>
        public sealed class Builder : Java.Lang.Object
        {
            private LatLngBounds bounds;

            public Builder Include(LatLng point)
            {
                bounds = bounds == null ? new LatLngBounds(point, point) : bounds.Including(point);
                return this;
            }

            public LatLngBounds Build()
            {
                if (bounds == null)
                {
                    throw new InvalidOperationException("no included points");
                }
                return bounds;
            }
        }
    }

    /// <summary>
    /// What AddMarker should show.
    /// </summary>
    public sealed class MarkerOptions : Java.Lang.Object
    {
        public LatLng Position { get; private set; }

        public string Title { get; private set; }

        public string Snippet { get; private set; }

        public MarkerOptions SetPosition(LatLng latlng)
        {
            Position = latlng ?? throw new ArgumentNullException(nameof(latlng), "latlng cannot be null - a position is required.");
            return this;
        }

        public MarkerOptions SetTitle(string title)
        {
            Title = title;
            return this;
        }

        public MarkerOptions SetSnippet(string snippet)
        {
            Snippet = snippet;
            return this;
        }
    }

    /// <summary>
    /// A marker on the map.
    /// </summary>
    public sealed class Marker : Java.Lang.Object
    {
        internal Marker(string id, MarkerOptions options, Action<Marker> remove)
        {
            Id = id;
            Position = options.Position;
            Title = options.Title;
            Snippet = options.Snippet;
            Visible = true;
            this.remove = remove;
        }

        private readonly Action<Marker> remove;

        public string Id { get; }

        public LatLng Position { get; set; }

        public string Title { get; set; }

        public string Snippet { get; set; }

        public bool Visible { get; set; }

        public bool IsInfoWindowShown { get; private set; }

        public void ShowInfoWindow()
        {
            IsInfoWindowShown = true;
        }

        public void HideInfoWindow()
        {
            IsInfoWindowShown = false;
        }

        public void Remove()
        {
            remove(this);
        }

        public override string ToString()
        {
            return $"{Title} ({Snippet}) at {Position}";
        }
    }

    /// <summary>
    /// Where the camera looks and how far it is zoomed.
    /// </summary>
    public sealed class CameraPosition : Java.Lang.Object
    {
        /// <summary>
        /// Keeps any target, tilt and bearing as given. The Maps SDK rejects a null target and a
        /// tilt outside 0 to 90, and brings the bearing into [0, 360).
        /// </summary>
        public CameraPosition(LatLng target, float zoom, float tilt, float bearing)
        {
            Target = target;
            Zoom = zoom;
            Tilt = tilt;
            Bearing = bearing;
        }

        public LatLng Target { get; }

        public float Zoom { get; }

        public float Tilt { get; }

        public float Bearing { get; }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "CameraPosition{{target={0}, zoom={1}, tilt={2}, bearing={3}}}", Target, Zoom, Tilt, Bearing);
        }
    }
}

// Stand-in for Xamarin.Essentials' Vibration and Geolocation (the served build throws for both here):
// the vibrator is a device, so Vibration records whether the phone vibrates; Geolocation answers the
// location a run sets in BRITEREN_LOCATION as "latitude,longitude", or null when none is set.
using System;
using System.Globalization;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message)
        {
        }
    }

    public static class Vibration
    {
        public static bool IsVibrating { get; private set; }

        public static void Vibrate()
        {
            Vibrate(TimeSpan.FromMilliseconds(500));
        }

        public static void Vibrate(TimeSpan duration)
        {
            IsVibrating = true;
        }

        public static void Cancel()
        {
            IsVibrating = false;
        }
    }

    public class Location
    {
        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync()
        {
            return GetLocationAsync();
        }

        public static Task<Location> GetLocationAsync()
        {
            var parts = (Environment.GetEnvironmentVariable("BRITEREN_LOCATION") ?? "").Split(',');
            if (parts.Length != 2)
                return Task.FromResult<Location>(null);
            return Task.FromResult(new Location(
                double.Parse(parts[0], CultureInfo.InvariantCulture),
                double.Parse(parts[1], CultureInfo.InvariantCulture)));
        }
    }
}

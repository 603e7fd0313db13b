using CoreLocation;
using Google.Maps;
using UIKit;

namespace EnCore.Maps.iOS.GoogleMaps
{
	/// <summary>
	/// Map extension methods.
	/// </summary>
	public static class GoogleMapsExtensionMethods
    {
		/// <summary>
		/// Converts the location.
		/// </summary>
		/// <returns>The location.</returns>
		/// <param name="loc">Location.</param>
		public static CLLocationCoordinate2D ConvertLocation(this Location loc)
        {
            // Only latitude and longitude are carried over; any other data on the location is
            // dropped.
            return new CLLocationCoordinate2D(loc.Latitude, loc.Longitude);
        }

		/// <summary>
		/// Converts the location.
		/// </summary>
		/// <returns>The location.</returns>
		/// <param name="loc">Location.</param>
		public static Location ConvertLocation(this CLLocationCoordinate2D loc)
        {
            // The reverse conversion keeps the same latitude then longitude order.
            return new Location(loc.Latitude, loc.Longitude);
        }
    }
}

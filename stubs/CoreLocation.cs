// Stand-in for the iOS SDK's CoreLocation: a coordinate in degrees and a device location.
namespace CoreLocation
{
	public struct CLLocationCoordinate2D
	{
		public CLLocationCoordinate2D(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
	}

	public class CLLocation
	{
		public CLLocation(double latitude, double longitude)
		{
			Coordinate = new CLLocationCoordinate2D(latitude, longitude);
		}

		public CLLocationCoordinate2D Coordinate { get; }
	}
}

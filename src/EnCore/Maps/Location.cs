namespace EnCore.Maps
{
	/// <summary>
	/// A point in degrees; NaN in either coordinate leaves it undefined.
	/// </summary>
	public class Location
	{
		public Location(double latitude, double longitude)
		{
			Latitude = latitude;
			Longitude = longitude;
		}

		public double Latitude { get; }
		public double Longitude { get; }
		public bool Undefined => double.IsNaN(Latitude) || double.IsNaN(Longitude);
	}
}

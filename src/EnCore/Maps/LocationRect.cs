namespace EnCore.Maps
{
	/// <summary>
	/// A rectangle given by two opposite corners, kept as given.
	/// </summary>
	public class LocationRect
	{
		public LocationRect(Location first, Location second)
		{
			TopLeft = first;
			BottomRight = second;
		}

		public Location TopLeft { get; }
		public Location BottomRight { get; }
		public Location Center => new Location((TopLeft.Latitude + BottomRight.Latitude) / 2, (TopLeft.Longitude + BottomRight.Longitude) / 2);
	}
}

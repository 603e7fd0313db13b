using System.Collections;
using System.ComponentModel;

namespace EnCore.Maps
{
	/// <summary>
	/// The model of a map: its camera, its items and the user's gestures on it.
	/// </summary>
	public interface IMapFrame : INotifyPropertyChanged
	{
		Location Center { get; set; }

		/// <summary>
		/// From 0 to 20, whatever the map's own range.
		/// </summary>
		int ZoomLevel { get; set; }

		LocationRect ViewPort { get; set; }
		double HeightToWidthAspect { get; set; }
		IEnumerable DataSource { get; }
		Location UserLocation { get; set; }

		/// <summary>
		/// The item's style, which names the nibs of its popups.
		/// </summary>
		string GetItemType(object item);

		void MapPinClick(object item);
		void ItemClick(object item);
		void ItemLongClick(object item);
		void MapClick(Location location);
		void MapLongClick(Location location);
	}
}

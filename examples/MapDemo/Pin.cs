/*
 * A place on the map with a location and a title. Each setter raises PropertyChanged with the
 * property's name, which lets a bound marker follow the change.
 */
using System.ComponentModel;
using EnCore.Bindings;
using EnCore.Maps;
using EnCore.Maps.Core;

namespace MapDemo
{
	/// <summary>
	/// The app's item view-model: a titled place on the map.
	/// </summary>
	public class Pin : IItemVM, IMapPinFrame
	{
		Location _location;
		string _title;

		public Pin(Location location, string title)
		{
			_location = location;
			_title = title;
		}

		public event PropertyChangedEventHandler PropertyChanged;

		public Location Location
		{
			get { return _location; }
			// This raises the event even when the value is the same, because no comparison is
			// made.
			set { _location = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Location))); }
		}

		public string Title
		{
			get { return _title; }
			set { _title = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title))); }
		}
	}
}

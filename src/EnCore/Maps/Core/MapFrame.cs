/*
 * Map model for items of T. The camera, the data source and the user location are properties whose
 * setters all go through Set, which raises PropertyChanged with the property's name. The click
 * methods turn the binder's gesture calls into typed events for the app, and an item that is not a
 * T reaches the handlers as null.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using EnCore.Bindings;

namespace EnCore.Maps.Core
{
	/// <summary>
	/// A map of items of type T; each gesture on it raises an event that the app handles.
	/// </summary>
	public class MapFrame<T> : IMapFrame where T : class, IItemVM, IMapPinFrame
	{
		/// <summary>
		/// The centre starts at 0,0 and the zoom at 0. ViewPort and UserLocation stay null until
		/// they are set.
		/// </summary>
		Location _center = new Location(0, 0);
		int _zoomLevel;
		LocationRect _viewPort;
		double _heightToWidthAspect;
		/// <summary>
		/// The data source starts empty rather than null, so a binder can enumerate it before the
		/// app sets one.
		/// </summary>
		IEnumerable<T> _dataSource = Array.Empty<T>();
		Location _userLocation;

		public event PropertyChangedEventHandler PropertyChanged;
		public event EventHandler<T> MapPinClicked;
		public event EventHandler<T> ItemClicked;
		public event EventHandler<T> ItemLongClicked;
		public event EventHandler<Location> MapClicked;
		public event EventHandler<Location> MapLongClicked;

		public Location Center { get { return _center; } set { Set(ref _center, value); } }
		public int ZoomLevel { get { return _zoomLevel; } set { Set(ref _zoomLevel, value); } }
		public LocationRect ViewPort { get { return _viewPort; } set { Set(ref _viewPort, value); } }
		public double HeightToWidthAspect { get { return _heightToWidthAspect; } set { Set(ref _heightToWidthAspect, value); } }
		public IEnumerable<T> DataSource { get { return _dataSource; } set { Set(ref _dataSource, value); } }
		public Location UserLocation { get { return _userLocation; } set { Set(ref _userLocation, value); } }

		IEnumerable IMapFrame.DataSource => DataSource;

		public string GetItemType(object item)
		{
			// Returns the item's runtime class name, which names its popup nibs; for example, a
			// Pin gives "Pin". A null item gives null.
			return item?.GetType().Name;
		}

		public void MapPinClick(object item)
		{
			MapPinClicked?.Invoke(this, item as T);
		}

		public void ItemClick(object item)
		{
			ItemClicked?.Invoke(this, item as T);
		}

		public void ItemLongClick(object item)
		{
			ItemLongClicked?.Invoke(this, item as T);
		}

		public void MapClick(Location location)
		{
			MapClicked?.Invoke(this, location);
		}

		public void MapLongClick(Location location)
		{
			MapLongClicked?.Invoke(this, location);
		}

		void Set<TValue>(ref TValue field, TValue value, [CallerMemberName] string propertyName = null)
		{
			// Notifies even when the value is unchanged, so setting a property to its own value
			// still reaches the binder.
			field = value;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
	}
}

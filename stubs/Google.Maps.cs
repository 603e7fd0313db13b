// Stand-in for the Google Maps SDK for iOS. The camera, the markers on the map and the visible
// region are kept for real; tiles, drawing and touches are not simulated: the host calls the
// delegate's callbacks as the SDK would.
using System;
using System.Collections.Generic;
using CoreLocation;
using UIKit;

namespace Google.Maps
{
	public static class MapServices
	{
		public static string ApiKey { get; private set; }

		public static void ProvideApiKey(string key)
		{
			ApiKey = key;
		}
	}

	public class MapView : UIView
	{
		internal readonly List<Marker> _markers = new List<Marker>();

		public MapView()
		{
			Projection = new Projection(this);
		}

		public MapViewDelegate Delegate { get; set; }
		public CameraPosition Camera { get; set; } = new CameraPosition(new CLLocationCoordinate2D(0, 0), 0, 0, 0);
		public float MaxZoom { get; set; } = 21;
		public bool MyLocationEnabled { get; set; }
		public CLLocation MyLocation { get; set; }
		public Projection Projection { get; }
		public IReadOnlyList<Marker> Markers => _markers;

		public void Clear()
		{
			foreach (var marker in _markers.ToArray()) marker.Map = null;
		}
	}

	public class Marker
	{
		MapView _map;

		public CLLocationCoordinate2D Position { get; set; }
		public string Title { get; set; }

		public MapView Map
		{
			get { return _map; }
			set
			{
				_map?._markers.Remove(this);
				_map = value;
				_map?._markers.Add(this);
			}
		}
	}

	public class MapViewDelegate
	{
		public virtual bool TappedMarker(MapView mapView, Marker marker) { return false; }
		public virtual void DidTapInfoWindowOfMarker(MapView mapView, Marker marker) { }
		public virtual void DidLongPressInfoWindowOfMarker(MapView mapView, Marker marker) { }
		public virtual UIView MarkerInfoContents(MapView mapView, Marker marker) { return null; }
		public virtual UIView MarkerInfoWindow(MapView mapView, Marker marker) { return null; }
		public virtual void DidChangeCameraPosition(MapView mapView, CameraPosition position) { }
		public virtual bool DidTapMyLocationButton(MapView mapView) { return false; }
		public virtual void DidTapAtCoordinate(MapView mapView, CLLocationCoordinate2D coordinate) { }
		public virtual void DidLongPressAtCoordinate(MapView mapView, CLLocationCoordinate2D coordinate) { }
		public virtual void DidFinishTileRendering(MapView mapView) { }
	}

	public class CameraPosition
	{
		/// <summary>
		/// This stub drops bearing and tilt, unlike the SDK, whose camera position keeps both.
		/// </summary>
		public CameraPosition(CLLocationCoordinate2D target, float zoom, double bearing, double tilt)
		{
			Target = target;
			Zoom = zoom;
		}

		public CLLocationCoordinate2D Target { get; }
		public float Zoom { get; }
	}

	public class Projection
	{
		readonly MapView _map;

		internal Projection(MapView map)
		{
			_map = map;
		}

		/// <summary>
		/// The camera's target at the middle of the bounds, one point spanning 360/(256·2^zoom) degrees.
		/// </summary>
		public VisibleRegion VisibleRegion
		{
			get
			{
				// The stub spreads latitude evenly and ignores bearing and tilt, unlike the SDK,
				// whose region follows the Mercator projection and the camera's angle.
				var degreesPerPoint = 360 / (256 * Math.Pow(2, _map.Camera.Zoom));
				var halfLat = _map.Bounds.Height / 2 * degreesPerPoint;
				var halfLon = _map.Bounds.Width / 2 * degreesPerPoint;
				var target = _map.Camera.Target;
				// The stub gives only two corners, unlike the SDK's visible region, which has
				// four: near and far, left and right.
				return new VisibleRegion(
					new CLLocationCoordinate2D(target.Latitude - halfLat, target.Longitude - halfLon),
					new CLLocationCoordinate2D(target.Latitude + halfLat, target.Longitude + halfLon));
			}
		}
	}

	public class VisibleRegion
	{
		internal VisibleRegion(CLLocationCoordinate2D nearLeft, CLLocationCoordinate2D farRight)
		{
			NearLeft = nearLeft;
			FarRight = farRight;
		}

		public CLLocationCoordinate2D NearLeft { get; }
		public CLLocationCoordinate2D FarRight { get; }
	}

	public class CoordinateBounds
	{
		public CoordinateBounds(CLLocationCoordinate2D coord1, CLLocationCoordinate2D coord2)
		{
			SouthWest = new CLLocationCoordinate2D(Math.Min(coord1.Latitude, coord2.Latitude), Math.Min(coord1.Longitude, coord2.Longitude));
			NorthEast = new CLLocationCoordinate2D(Math.Max(coord1.Latitude, coord2.Latitude), Math.Max(coord1.Longitude, coord2.Longitude));
		}

		internal CLLocationCoordinate2D SouthWest { get; }
		internal CLLocationCoordinate2D NorthEast { get; }
	}

	public class CameraUpdate
	{
		readonly Func<MapView, CameraPosition> _apply;

		CameraUpdate(Func<MapView, CameraPosition> apply)
		{
			_apply = apply;
		}

		public static CameraUpdate ZoomIn => ZoomBy(1);
		public static CameraUpdate ZoomOut => ZoomBy(-1);

		public static CameraUpdate SetCamera(CameraPosition camera)
		{
			return new CameraUpdate(map => camera);
		}

		/// <summary>
		/// The centre of the bounds, at the largest zoom whose visible region holds them.
		/// </summary>
		public static CameraUpdate FitBounds(CoordinateBounds bounds, float padding)
		{
			return new CameraUpdate(map =>
			{
				var latSpan = bounds.NorthEast.Latitude - bounds.SouthWest.Latitude;
				var lonSpan = bounds.NorthEast.Longitude - bounds.SouthWest.Longitude;
				var scale = Math.Min((map.Bounds.Height - 2 * padding) / latSpan, (map.Bounds.Width - 2 * padding) / lonSpan);
				var zoom = Math.Min(Math.Log2(scale * 360 / 256), map.MaxZoom);
				var center = new CLLocationCoordinate2D(bounds.SouthWest.Latitude + latSpan / 2, bounds.SouthWest.Longitude + lonSpan / 2);
				return new CameraPosition(center, (float)zoom, 0, 0);
			});
		}

		static CameraUpdate ZoomBy(float delta)
		{
			return new CameraUpdate(map => new CameraPosition(map.Camera.Target, map.Camera.Zoom + delta, 0, 0));
		}

		internal CameraPosition Apply(MapView map)
		{
			return _apply(map);
		}
	}

	public static class MapViewAnimation
	{
		/// <summary>
		/// Moves the camera, then tells the delegate, as the SDK does when the camera moves.
		/// </summary>
		public static void Animate(MapView mapView, CameraUpdate update)
		{
			// The stub moves the camera at once and calls the delegate one time, unlike the SDK,
			// which animates the move over a span of time.
			mapView.Camera = update.Apply(mapView);
			mapView.Delegate?.DidChangeCameraPosition(mapView, mapView.Camera);
		}
	}
}

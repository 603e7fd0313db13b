/*
 * xunit checks of the Google Maps binding, run with the demo's Pin and modules on a 320-by-480
 * map. xunit builds a fresh pin, frame and map for each test, and the Bind helper binds them. The
 * tests drive the binder through the map delegate's callbacks and MapViewAnimation, as the SDK
 * would. DidFinishTileRendering marks the first render: until then no markers are placed and
 * camera moves are not written back. QueueContext holds posted work until a test runs it, so a
 * test can count UI passes.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Threading;
using CoreGraphics;
using CoreLocation;
using EnCore;
using EnCore.Maps;
using EnCore.Maps.Core;
using EnCore.Maps.iOS.GoogleMaps;
using EnCore.Trimming;
using Google.Maps;
using MapDemo;
using UIKit;
using Xunit;

namespace Tests
{
	public class MapBindingTests
	{
		/// <summary>
		/// Load adds to process-wide registries, so it runs once for the class rather than once per
		/// test.
		/// </summary>
		static MapBindingTests()
		{
			Module.Load(new GoogleMapsModule("test-key"), new DemoModule());
		}

		readonly Pin _pin = new Pin(new Location(1, 2), "A");
		readonly ObservableCollection<Pin> _pins = new ObservableCollection<Pin>();
		readonly MapFrame<Pin> _frame = new MapFrame<Pin>();
		readonly MapView _map = new MapView { Bounds = new CGRect(0, 0, 320, 480) };

		/// <summary>
		/// A null context makes the controller run its work at once. Passing a QueueContext defers
		/// that work until RunAll.
		/// </summary>
		MapViewDelegate Bind(SynchronizationContext uiContext = null)
		{
			// xunit runs a test under its own context, which would post to other threads.
			SynchronizationContext.SetSynchronizationContext(uiContext);
			// The pin is added here, so a test that added it first gets it twice.
			_pins.Add(_pin);
			_frame.DataSource = _pins;
			_map.Bind(_frame);
			return _map.Delegate;
		}

		/// <summary>
		/// Plays a user's camera move: the camera changes, then the delegate hears of it.
		/// </summary>
		void Pan(double latitude, double longitude, float zoom)
		{
			MapViewAnimation.Animate(_map, CameraUpdate.SetCamera(new CameraPosition(new CLLocationCoordinate2D(latitude, longitude), zoom, 0, 0)));
		}

		[Fact]
		public void ModuleGivesTheKeyAndANewBinderForEachBinding()
		{
			// A second map bound to its own frame shows that controllers are not shared.
			var other = new MapView();
			Bind();
			other.Bind(new MapFrame<Pin>());
			var marker = new Marker();
			// A lone marker can be bound to a pin without any map; the pin controller copies the
			// title.
			marker.Bind(_pin);

			Assert.Equal("test-key", MapServices.ApiKey);
			// The delegate is a type nested in the map binder.
			Assert.Equal(typeof(MapFrameWithGoogleMapsViewBinder), _map.Delegate.GetType().DeclaringType);
			Assert.NotSame(_map.Delegate, other.Delegate);
			Assert.Equal("A", marker.Title);
		}

		[Fact]
		public void FirstRenderPlacesOneMarkerPerItemAndTheCamera()
		{
			_frame.Center = new Location(10, 20);
			_frame.ZoomLevel = 10;
			// The pin twice: one marker per distinct item.
			_pins.Add(_pin);
			var map = Bind();
			// Height to width at bind: 480 / 320 = 1.5.
			Assert.Equal(1.5, _frame.HeightToWidthAspect);
			Assert.Empty(_map.Markers);

			// The first render places the one marker; the second render must not add another.
			map.DidFinishTileRendering(_map);
			var marker = Assert.Single(_map.Markers);
			map.DidFinishTileRendering(_map);

			Assert.Same(marker, Assert.Single(_map.Markers));
			Assert.Same(_pin, marker.GetBindedFrame());
			Assert.Equal(("A", 1d, 2d), (marker.Title, marker.Position.Latitude, marker.Position.Longitude));
			Assert.Equal((10d, 20d, 10f), (_map.Camera.Target.Latitude, _map.Camera.Target.Longitude, _map.Camera.Zoom));
		}

		[Fact]
		public void ModelMovesTheCameraAndFollowsOnlyTheNewDataSource()
		{
			Bind().DidFinishTileRendering(_map);
			_frame.ZoomLevel = 20;
			_frame.Center = new Location(5, 6);
			// Frame level 20, the top of the frame's range, gives the map's MaxZoom of 21.
			Assert.Equal((5d, 6d, 21f), (_map.Camera.Target.Latitude, _map.Camera.Target.Longitude, _map.Camera.Zoom));

			_frame.ViewPort = new LocationRect(new Location(40, 3), new Location(41, 2));
			// The camera centres on the viewport's midpoint: (40 + 41) / 2 = 40.5 and (3 + 2) / 2
			// = 2.5.
			Assert.Equal((40.5, 2.5), (_map.Camera.Target.Latitude, _map.Camera.Target.Longitude));

			var replaced = new ObservableCollection<Pin>();
			// The markers of the old list go at once.
			_frame.DataSource = replaced;
			Assert.Empty(_map.Markers);
			// After the swap, a change to the old list adds nothing; only the new list's pin
			// shows.
			_pins.Add(new Pin(new Location(0, 0), "old"));
			replaced.Add(new Pin(new Location(0, 0), "new"));
			Assert.Equal("new", Assert.Single(_map.Markers).Title);
		}

		[Fact]
		public void BurstOfChangesRebuildsOncePerUIPass()
		{
			// Work posted by the controller waits here until RunAll.
			var uiThread = new QueueContext();
			Bind(uiThread).DidFinishTileRendering(_map);
			// Clears whatever the bind and the first render posted, so the count below covers only
			// the two adds.
			uiThread.RunAll();
			_pins.Add(new Pin(new Location(0, 0), "B"));
			_pins.Add(new Pin(new Location(0, 0), "C"));

			// Nothing is rebuilt until the queued work runs.
			Assert.Single(_map.Markers);
			// Two adds queue a single rebuild; running it gives the first pin plus B and C.
			Assert.Equal(1, uiThread.RunAll());
			Assert.Equal(3, _map.Markers.Count);
		}

		[Fact]
		public void CameraMovesWriteBackAfterTheFirstRenderOnly()
		{
			var map = Bind();
			Pan(50, 1, 10.5f);
			// Before the first render, a camera move leaves the frame's centre at its initial 0,0.
			Assert.Equal(0, _frame.Center.Latitude);

			map.DidFinishTileRendering(_map);
			Pan(50, 1, 10.5f);

			// Map zoom 10.5 comes back as frame level 10, while the camera itself keeps 10.5.
			Assert.Equal((50d, 1d, 10), (_frame.Center.Latitude, _frame.Center.Longitude, _frame.ZoomLevel));
			Assert.Equal(10.5f, _map.Camera.Zoom);
			// At zoom 10.5 one point spans 360/(256·2^10.5) ≈ 0.00097 degrees, so the region
			// reaches about 0.23 degrees of latitude and 0.16 of longitude on either side of 50,1.
			var region = _map.Projection.VisibleRegion;
			Assert.Equal((region.NearLeft.Latitude, region.FarRight.Longitude), (_frame.ViewPort.TopLeft.Latitude, _frame.ViewPort.TopLeft.Longitude));
			Assert.Equal((region.FarRight.Latitude, region.NearLeft.Longitude), (_frame.ViewPort.BottomRight.Latitude, _frame.ViewPort.BottomRight.Longitude));
			Assert.Equal(320d / 480, _frame.HeightToWidthAspect, 9);
		}

		[Fact]
		public void GesturesReachTheModel()
		{
			var seen = new List<string>();
			_frame.MapPinClicked += (sender, pin) => seen.Add("pin " + pin.Title);
			_frame.ItemClicked += (sender, pin) => seen.Add("item " + pin.Title);
			_frame.ItemLongClicked += (sender, pin) => seen.Add("long item " + pin.Title);
			_frame.MapClicked += (sender, location) => seen.Add("map " + location.Latitude);
			_frame.MapLongClicked += (sender, location) => seen.Add("long map " + location.Latitude);
			var map = Bind();
			map.DidFinishTileRendering(_map);
			var marker = _map.Markers[0];
			// With the layer on but no device location, the button tap leaves UserLocation null.
			_map.MyLocationEnabled = true;
			map.DidTapMyLocationButton(_map);
			Assert.Null(_frame.UserLocation);
			// Layer off: the tap further down must ignore the location set here.
			_map.MyLocationEnabled = false;
			_map.MyLocation = new CLLocation(7, 8);

			// A marker tap, an info window tap and an info window long press become MapPinClicked,
			// ItemClicked and ItemLongClicked, in that order.
			map.TappedMarker(_map, marker);
			map.DidTapInfoWindowOfMarker(_map, marker);
			map.DidLongPressInfoWindowOfMarker(_map, marker);
			map.DidTapAtCoordinate(_map, new CLLocationCoordinate2D(3, 4));
			map.DidLongPressAtCoordinate(_map, new CLLocationCoordinate2D(5, 6));
			map.DidTapMyLocationButton(_map);
			Assert.Null(_frame.UserLocation);
			_map.MyLocationEnabled = true;
			// With the layer on and a location set, the tap copies 7,8 into the frame.
			map.DidTapMyLocationButton(_map);

			Assert.Equal(new[] { "pin A", "item A", "long item A", "map 3", "long map 5" }, seen);
			Assert.Equal(8, _frame.UserLocation.Longitude);
		}

		[Fact]
		public void MarkerFollowsItsPinUntilUnbound()
		{
			var marker = new Marker();
			marker.Bind(_pin);
			// Each change raises PropertyChanged, and the bound marker copies it at once.
			_pin.Location = new Location(3, 4);
			_pin.Title = "B";
			Assert.Equal(("B", 3d, 4d), (marker.Title, marker.Position.Latitude, marker.Position.Longitude));

			// After unbinding, the pin's later changes no longer reach the marker.
			marker.Unbind();
			_pin.Title = "C";
			Assert.Equal("B", marker.Title);
		}

		[Fact]
		public void PopupIsAFactoryViewWhereItsNibIsInTheBundle()
		{
			var map = Bind();
			map.DidFinishTileRendering(_map);

			// The contents come back as a view bound to the pin. A null window lets the map draw
			// its default frame around them.
			var content = map.MarkerInfoContents(_map, _map.Markers[0]);
			Assert.Same(_pin, content.GetBindedFrame());
			Assert.Null(map.MarkerInfoWindow(_map, _map.Markers[0]));
		}

		[Fact]
		public void CustomAdapterMakesMarkersAndPopups()
		{
			var adapter = new TestAdapter();
			// With the adapter attached to the frame, the binder asks it for markers and popups.
			_frame.GMWithAdapter(adapter);
			Bind().DidFinishTileRendering(_map);

			Assert.Same(adapter.Marker, Assert.Single(_map.Markers));
			Assert.Same(adapter.View, _map.Delegate.MarkerInfoWindow(_map, adapter.Marker));
			// The style passed to the adapter is GetItemType's class name of the item, "Pin".
			Assert.Equal("Pin", adapter.Style);
		}

		[Fact]
		public void UnbindTakesEverythingOff()
		{
			var map = Bind();
			map.DidFinishTileRendering(_map);
			var marker = _map.Markers[0];
			_map.MyLocationEnabled = true;

			// Unbinding takes the markers off, ends each marker's binding and turns the location
			// layer off.
			_map.Unbind();
			// The frame's later changes must not move the camera, which stays at the 0,0 of the
			// render.
			_frame.Center = new Location(9, 9);

			Assert.Empty(_map.Markers);
			Assert.Null(marker.GetBindedFrame());
			Assert.False(_map.MyLocationEnabled);
			Assert.Equal(0, _map.Camera.Target.Latitude);
		}

		[Fact]
		public void BindersAreRegisteredForReflection()
		{
			Assert.Contains(typeof(MapFrameWithGoogleMapsViewBinder), ReflectionTypes.Types);
			Assert.Contains(typeof(IMapPinFrameWithMarkerBinder), ReflectionTypes.Types);
		}

		/// <summary>
		/// Converting to a coordinate and back must keep both values exactly.
		/// </summary>
		[Fact]
		public void LocationsConvertBothWays()
		{
			var coordinate = new Location(1.5, -2.5).ConvertLocation();
			var location = coordinate.ConvertLocation();
			Assert.Equal((1.5, -2.5, 1.5, -2.5), (coordinate.Latitude, coordinate.Longitude, location.Latitude, location.Longitude));
		}

		class QueueContext : SynchronizationContext
		{
			readonly Queue<Action> _posted = new Queue<Action>();

			/// <summary>
			/// Posted work is queued rather than run, so a test controls when the UI pass happens.
			/// </summary>
			public override void Post(SendOrPostCallback callback, object state)
			{
				_posted.Enqueue(() => callback(state));
			}

			/// <summary>
			/// Runs the queued work in order on the calling thread. Work posted during the run also
			/// runs, but the returned count is only what was queued at the start.
			/// </summary>
			public int RunAll()
			{
				var count = _posted.Count;
				while (_posted.Count > 0) _posted.Dequeue()();
				return count;
			}
		}

		/// <summary>
		/// Records the style it is given and returns one fixed marker and one fixed window view, so
		/// a test can check identity.
		/// </summary>
		class TestAdapter : IMapFrameToMapViewAdapter
		{
			public readonly Marker Marker = new Marker();
			public readonly UIView View = new UIView();
			public string Style;

			public Marker CreateAnnotation(object item, string style)
			{
				Style = style;
				return Marker;
			}

			public UIView CreateInfoContent(Marker marker, object item, string style)
			{
				// A null here leaves the contents to the map.
				return null;
			}

			public UIView CreateInfoWindow(Marker marker, object item, string style)
			{
				return View;
			}
		}
	}
}

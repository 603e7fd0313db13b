/*
 * Binds a map frame to a Google Maps view in both directions. Frame property changes move the
 * camera or rebuild the markers. The nested delegate turns map taps, long presses and camera moves
 * into frame calls and property writes. The first tile render after binding triggers one full
 * refresh of markers, zoom and center on the UI thread, and camera moves before that render are
 * not written back. Frame zoom uses a 0–20 scale, mapped linearly onto the view's maximum zoom.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using CoreLocation;
using Google.Maps;

namespace EnCore.Maps.iOS.GoogleMaps
{
	public class MapFrameWithGoogleMapsViewBinder : BindingController<MapView, IMapFrame>
	{
		/// <summary>
		/// Reads the adapter, frame and view through the owning binder on each call, so it always
		/// sees the binder's current values.
		/// </summary>
		class MapDelegate : MapViewDelegate
		{
			readonly MapFrameWithGoogleMapsViewBinder _contr;
			readonly Action _onRendered;

            IMapFrameToMapViewAdapter Adapter => _contr._adapter;
            IMapFrame Frame => _contr.Frame;
            MapView View => _contr.View;

            public MapDelegate(MapFrameWithGoogleMapsViewBinder contr, Action onRendered)
			{
				_contr = contr;
				_onRendered = onRendered;
			}

            /// <summary>
            /// Reports the tapped marker's bound item. Returning false leaves the map's own marker
            /// tap handling in place.
            /// </summary>
            public override bool TappedMarker(MapView mapView, Marker marker)
            {
                Frame.MapPinClick(marker.GetBindedFrame());
                return false;
            }

            public override void DidTapInfoWindowOfMarker(MapView mapView, Marker marker)
            {
                Frame.ItemClick(marker.GetBindedFrame());
            }

            /// <summary>
            /// Builds info contents through the adapter, using the item's type as the style. A null
            /// view is passed back unbound, so the map uses its default contents.
            /// </summary>
            public override UIKit.UIView MarkerInfoContents(MapView mapView, Marker marker)
            {
                var item = marker.GetBindedFrame();
				var style = Frame.GetItemType(item);
                var view = Adapter.CreateInfoContent(marker, item, style);
                if (view == null) return null;
				view.Bind(item);
                return view;
            }

            public override UIKit.UIView MarkerInfoWindow(MapView mapView, Marker marker)
			{
                var item = marker.GetBindedFrame();
                var style = Frame.GetItemType(item);
                var view = Adapter.CreateInfoWindow(marker, item, style);
                if (view == null) return null;
                view.Bind(item);
                return view;
            }

            /// <summary>
            /// Writes the camera into the frame only while bound and after the first render, so the
            /// map's initial camera cannot overwrite frame values before they are applied.
            /// </summary>
            public override void DidChangeCameraPosition(MapView mapView, CameraPosition position)
			{
                if (!_contr.IsBinded) return;
				if (!_initialRenderedCalled) return;
                // Detached so the writes below do not run OnFramePropertyChanged, which would
                // animate the camera back. The finally block reattaches it even if a write throws.
                Frame.PropertyChanged -= _contr.OnFramePropertyChanged;
                try
                {
                    Frame.Center = position.Target.ConvertLocation();
                    // Maps the SDK zoom onto the frame's 0–20 scale. With MaxZoom 21 and zoom
                    // 10.5, 20 × 0.5 = 10.
                    var zoom = (int)Math.Round(20 * ((double)position.Zoom / View.MaxZoom));
                    Frame.ZoomLevel = zoom;
                    var vr = View.Projection.VisibleRegion;
                    var bl = vr.FarRight;
                    var tr = vr.NearLeft;
                    var minLoc = new Location(tr.Latitude, bl.Longitude);
                    var maxLoc = new Location(bl.Latitude, tr.Longitude);
                    Frame.ViewPort = new LocationRect(minLoc, maxLoc);
                    // Visible longitude span over latitude span. A region 2° wide and 1° tall
                    // gives 2.
                    Frame.HeightToWidthAspect = Math.Abs(bl.Longitude - tr.Longitude) / Math.Abs(bl.Latitude - tr.Latitude);
                }
                finally
                {
                    Frame.PropertyChanged += _contr.OnFramePropertyChanged;
                }
            }

            public override bool DidTapMyLocationButton(MapView mapView)
            {
                if (mapView.MyLocationEnabled && mapView.MyLocation != null)
                {
                    // The location is read only while the location layer is on and has a fix.
                    Frame.UserLocation = mapView.MyLocation.Coordinate.ConvertLocation();
                }
                return false;
            }

            public override void DidTapAtCoordinate(MapView mapView, CLLocationCoordinate2D coordinate)
            {
                Frame.MapClick(coordinate.ConvertLocation());
            }

            public override void DidLongPressAtCoordinate(MapView mapView, CLLocationCoordinate2D coordinate)
            {
                Frame.MapLongClick(coordinate.ConvertLocation());
            }

            public override void DidLongPressInfoWindowOfMarker(MapView mapView, Marker marker)
            {
                Frame.ItemLongClick(marker.GetBindedFrame());
            }

            bool _initialRenderedCalled;

            /// <summary>
            /// Fires the refresh callback once, on the first render that happens while bound. A
            /// render before binding leaves the flag clear, so a later render can still fire it.
            /// </summary>
            public override void DidFinishTileRendering(MapView mapView)
            {
                if (_initialRenderedCalled) return;
                if (!_contr.IsBinded) return;
                _onRendered?.Invoke();
                _initialRenderedCalled = true;
            }
        }

		INotifyCollectionChanged _itemsSource;
        IMapFrameToMapViewAdapter _adapter;
        ITimer _timer;
        /// <summary>
        /// Set when a marker refresh has been posted and cleared by UpdateMapItems, so a burst of
        /// collection changes causes one rebuild.
        /// </summary>
        bool _refreshScheduled;
        Dictionary<object, Marker> _annotations;
        MapViewDelegate _delegate;

        /// <summary>
        /// The adapter is chosen before the property handler is attached, because a DataSource
        /// change creates markers through it. A frame extended by GMWithAdapter overrides the
        /// default. The delegate's first-render callback pushes the initial markers and camera.
        /// </summary>
        protected override void Bind()
		{
            _adapter = Frame.As<IMapFrameToMapViewAdapter>() ?? new DefaultMapFrameToMapViewAdapter();
			Frame.HeightToWidthAspect = View.Bounds.Height / View.Bounds.Width;
			Frame.PropertyChanged += OnFramePropertyChanged;
			SubscribeItemsChanged();
            View.Delegate = _delegate = new MapDelegate(this, () => RunOnUIThread(() =>
			{
                UpdateMapItems();
                UpdateZoomLevel();
                UpdateCenter();
            }));
		}

		/// <summary>
		/// Markers are unbound and taken off the map before the view is cleared. Both subscriptions
		/// are dropped, so later frame or collection events do not reach the released view.
		/// </summary>
		protected override void Unbind()
		{
			_timer?.Dispose();
			if (_annotations != null)
			{
				foreach (var marker in _annotations.Values)
				{
					marker.Unbind();
					marker.Map = null;
				}
				_annotations.Clear();
			}
            View.MyLocationEnabled = false;
			View.Clear();
			UnsubscribeItemsChanged();
			Frame.PropertyChanged -= OnFramePropertyChanged;
			base.Unbind();
		}

        void OnFramePropertyChanged(object sender, PropertyChangedEventArgs args)
		{
			if (!IsBinded) return;
            if (args.PropertyName == nameof(Frame.Center))
			{
				UpdateCenter();
			}
			else if (args.PropertyName == nameof(Frame.ZoomLevel))
			{
				UpdateZoomLevel();
			}
			else if (args.PropertyName == nameof(Frame.ViewPort))
			{
				UpdateViewPort();
			}
            else if (args.PropertyName == nameof(Frame.DataSource))
            {
                // Moves the collection subscription from the old source to the new one. The
                // rebuild in between also cancels any queued refresh.
                UnsubscribeItemsChanged();
                UpdateMapItems();
                SubscribeItemsChanged();
            }
		}

        void UpdateViewPort()
        {
            if (!IsBinded) return;
            if (Frame.ViewPort.Center.Undefined) return;
            var vr = View.Projection.VisibleRegion;
            var bl = vr.FarRight;
            var tr = vr.NearLeft;
            Frame.HeightToWidthAspect = Math.Abs(bl.Longitude - tr.Longitude) / Math.Abs(bl.Latitude - tr.Latitude);
            var minPoint = Frame.ViewPort.TopLeft;
            var maxPoint = Frame.ViewPort.BottomRight;
            // Rebuilds the corners from the viewport's top-left and bottom-right points. FitBounds
            // with zero padding frames that box exactly, and an exception from it leaves the
            // camera unchanged.
            bl = new CLLocationCoordinate2D(minPoint.Latitude, maxPoint.Longitude);
            tr = new CLLocationCoordinate2D(maxPoint.Latitude, minPoint.Longitude);
            try
            {
                MapViewAnimation.Animate(View, CameraUpdate.FitBounds(new CoordinateBounds(bl, tr), 0));
            }
            catch { }
        }

        void OnFrameItemsCollectionChanged(object sender, NotifyCollectionChangedEventArgs args)
		{
            // Only the first event after a refresh posts work. The posted action does nothing if
            // the binder was unbound or UpdateMapItems already ran in the meantime.
            if (_refreshScheduled) return;
            _refreshScheduled = true;
            RunOnUIThread(() =>
            {
                if (!IsBinded) return;
                if (_refreshScheduled)
					UpdateMapItems();
            });
        }

        void UnsubscribeItemsChanged()
        {
            if (_itemsSource == null) return;
            _itemsSource.CollectionChanged -= OnFrameItemsCollectionChanged;
            _itemsSource = null;
        }

        void SubscribeItemsChanged()
        {
            _itemsSource = Frame.DataSource as INotifyCollectionChanged;
            if (_itemsSource == null) return;
            _itemsSource.CollectionChanged += OnFrameItemsCollectionChanged;
        }

        /// <summary>
        /// Rebuilds every marker rather than diffing. All old markers are unbound and removed, then
        /// one marker is created for each distinct item. Clearing the flag first cancels any
        /// refresh still queued.
        /// </summary>
        void UpdateMapItems()
        {
            _refreshScheduled = false;
            if (!IsBinded) return;
            if (_annotations == null)
            {
				_annotations = new Dictionary<object, Marker>();
            }
            Log.Message("GoogleMap - UpdateMapItems");
            foreach(var marker in _annotations.Values)
			{
				marker.Unbind();
				marker.Map = null;
			}
			_annotations.Clear();
            foreach (var vm in Frame.DataSource)
            {
                // Items that already hold a marker are skipped, so a repeated item gets one marker
                // instead of a duplicate-key error from Add.
                if (_annotations.GetOrDefault(vm) == null)
                {
                    _annotations.Add(vm, CreateAnnotation(vm));
                }
            }
        }

        /// <summary>
        /// The adapter builds the marker for the item's type. The item is bound to the marker,
        /// which the delegate reads back with GetBindedFrame, and setting Map shows the marker on
        /// this view.
        /// </summary>
        Marker CreateAnnotation(object pushPin)
        {
            var annotation = _adapter.CreateAnnotation(pushPin, Frame.GetItemType(pushPin));
            annotation.Bind(pushPin);
            annotation.Map = View;
            return annotation;
        }

        void UpdateZoomLevel()
        {
            if (View == null) return;
            double max = View.MaxZoom;
            // Reverses the delegate's mapping. Frame zoom 10 with MaxZoom 21 gives 10.5, which
            // Math.Round turns into 10 because it rounds halves to even. The center is sent along
            // with the zoom.
            var newZoom = (int)Math.Round(max * (Frame.ZoomLevel / 20d));
            MoveCameraToPosition(Frame.Center, newZoom);
        }

        void UpdateCenter()
        {
            if (View == null) return;
            double max = View.MaxZoom;
            var newZoom = (int)Math.Round(max * (Frame.ZoomLevel / 20d));
            MoveCameraToPosition(Frame.Center, newZoom);
        }

        void ZoomIn()
        {
            if (View == null) return;
            MapViewAnimation.Animate(View, CameraUpdate.ZoomIn);
        }

        void ZoomOut()
        {
            if (View == null) return;
            MapViewAnimation.Animate(View, CameraUpdate.ZoomOut);
        }

        /// <summary>
        /// Sends one animated camera update. Bearing and tilt default to 0, so each call from this
        /// class also resets rotation and tilt.
        /// </summary>
        void MoveCameraToPosition(Location loc, float zoom, float bearing = 0, float tilt = 0)
        {
            if (View == null) return;
            var camera = new CameraPosition(loc.ConvertLocation(), zoom, bearing, tilt);
            MapViewAnimation.Animate(View, CameraUpdate.SetCamera(camera));
        }
    }
}

/*
 * Keeps a Google Maps marker's position and title in step with a pin frame. Bind subscribes to
 * each property and then applies its current value at once, so the marker is right before any
 * change arrives.
 */
using CoreLocation;
using EnCore.Maps.Core;
using Google.Maps;
using UIKit;

namespace EnCore.Maps.iOS.GoogleMaps
{
	public class IMapPinFrameWithMarkerBinder : BindingController<Marker, IMapPinFrame>
	{
		protected override void Bind()
		{
            SubscribeOnPropertyChanged(Frame, nameof(Frame.Location), UpdateLocation);
            UpdateLocation();
            SubscribeOnPropertyChanged(Frame, nameof(Frame.Title), UpdateTitle);
			UpdateTitle();
		}

        void UpdateTitle()
        {
            View.Title = Frame.Title;
        }

        void UpdateLocation()
        {
            View.Position = new CLLocationCoordinate2D(Frame.Location.Latitude, Frame.Location.Longitude);
        }
    }
}

/*
 * Lets a map frame supply its own marker and info views for each pin item and style.
 */
using UIKit;
using Google.Maps;

namespace EnCore.Maps.iOS.GoogleMaps
{
	public interface IMapFrameToMapViewAdapter
    {
		Marker CreateAnnotation(object item, string style);

		UIView CreateInfoContent(Marker marker, object item, string style);

		UIView CreateInfoWindow(Marker marker, object item, string style);
    }
}

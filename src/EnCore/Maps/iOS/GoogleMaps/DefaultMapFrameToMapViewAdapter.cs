/*
 * Marker adapter used when a map frame supplies none. Each pin gets a plain Marker. Info views
 * come from the shared IViewFactory only when a nib named after the prefix and style exists in the
 * main bundle. A missing nib or any exception yields null.
 */
using UIKit;
using Google.Maps;

namespace EnCore.Maps.iOS.GoogleMaps
{
	class DefaultMapFrameToMapViewAdapter : IMapFrameToMapViewAdapter
    {
		public Marker CreateAnnotation(object item, string style)
		{
            return new Marker();
		}

		public UIView CreateInfoContent(Marker marker, object item, string style)
		{
			try
			{
                // For style "Pin" this looks for "MarkerContent_Pin". The loaded nib only proves
                // the view exists, and the factory builds the view.
                var nibs = Foundation.NSBundle.MainBundle.LoadNib("MarkerContent_" + style, null, null);
				if (nibs == null || nibs.Count == 0) return null;
                return ViewFactory.CreateView(style, "MarkerContent");
			}
			catch
			{
				return null;
			}
		}

		public UIView CreateInfoWindow(Marker marker, object item, string style)
		{
			try
			{
                var nibs = Foundation.NSBundle.MainBundle.LoadNib("MarkerWindow_" + style, null, null);
				if (nibs == null || nibs.Count == 0) return null;
                return ViewFactory.CreateView(style, "MarkerWindow");
			}
			catch
			{
				return null;
			}
		}

        /// <summary>
        /// Resolved from the service locator on every access and never cached.
        /// </summary>
        IViewFactory ViewFactory
        {
            get
            {
                return Service<IViewFactory>.GetInstance();
            }
        }
    }
}

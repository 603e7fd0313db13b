/*
 * Attaches a custom marker adapter to a map frame through ExtendBy, where the Google Maps binder
 * finds it on Bind, and returns the frame for chaining.
 */
using EnCore.Bindings;
using EnCore.Maps.Core;
using EnCore.Maps.iOS.GoogleMaps;
using EnCore.Trimming;
using EnCore;

namespace System
{
    public static class MapFrameBindingExtentionMethods
    {
        public static MapFrame<T> GMWithAdapter<T>(this MapFrame<T> self, IMapFrameToMapViewAdapter adapter) where T : class, IItemVM, IMapPinFrame
        {
            self.ExtendBy(adapter);
            return self;
        }
    }
}

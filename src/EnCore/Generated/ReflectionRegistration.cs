/*
 * Registers the two Google Maps binder types with ReflectionTypes as soon as the module loads.
 * Each type is looked up by assembly-qualified name, and a name that cannot be resolved throws.
 */
using EnCore.Maps.iOS.GoogleMaps;
using EnCore.Trimming;
using System;
using System.Runtime.CompilerServices;

namespace EnCore.Generated;

internal static class ReflectionRegistration
{
    [ModuleInitializer]
    internal static void Initialize()
    {
        ReflectionTypes.Register(Type.GetType("EnCore.Maps.iOS.GoogleMaps.IMapPinFrameWithMarkerBinder, EnCore.Maps.iOS.GoogleMaps", throwOnError: true)!);
        ReflectionTypes.Register(Type.GetType("EnCore.Maps.iOS.GoogleMaps.MapFrameWithGoogleMapsViewBinder, EnCore.Maps.iOS.GoogleMaps", throwOnError: true)!);
    }
}

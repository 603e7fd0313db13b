// Plays the iOS app and its user: one command a line on standard input, then what the map shows.
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using CoreGraphics;
using CoreLocation;
using EnCore;
using EnCore.Maps;
using EnCore.Maps.Core;
using EnCore.Maps.iOS.GoogleMaps;
using Google.Maps;
using MapDemo;

// Printed at start, for any unknown command, and whenever a command's arguments fail to parse or
// name no marker.
const string usage = "usage: render | add LAT LON TITLE | set I LAT LON TITLE | clear | center LAT LON | zoom N | viewport LAT1 LON1 LAT2 LON2 | pan LAT LON ZOOM | tap LAT LON | longpress LAT LON | tappin I | tapinfo I | longinfo I | info I | layer on|off | mylocation LAT LON | unbind";

// Modules must load before Bind, which looks up the controller they register. An unset
// MAPS_API_KEY passes an empty key.
Module.Load(new GoogleMapsModule(Environment.GetEnvironmentVariable("MAPS_API_KEY") ?? ""), new DemoModule());
var pins = new ObservableCollection<Pin>();
// An observable collection, so the binding sees adds and replacements without the DataSource being
// set again.
var frame = new MapFrame<Pin> { DataSource = pins };
// These bounds give the binder its aspect and size the visible region that camera moves report.
var mapView = new MapView { Bounds = new CGRect(0, 0, 320, 480) };
frame.MapPinClicked += (sender, pin) => Console.WriteLine("MapPinClick: " + pin.Title);
frame.ItemClicked += (sender, pin) => Console.WriteLine("ItemClick: " + pin.Title);
frame.ItemLongClicked += (sender, pin) => Console.WriteLine("ItemLongClick: " + pin.Title);
frame.MapClicked += (sender, location) => Console.WriteLine("MapClick: " + Show(location));
frame.MapLongClicked += (sender, location) => Console.WriteLine("MapLongClick: " + Show(location));
// Binding installs the map delegate that the commands below call, so the handlers must be attached
// first to see the first events.
mapView.Bind(frame);
Console.WriteLine(usage);

string line;
while ((line = Console.ReadLine()) != null)
{
	// Titles are taken as a single word.
	var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
	if (words.Length == 0) continue;
	double Number(int i) => double.Parse(words[i], CultureInfo.InvariantCulture);
	Location At(int i) => new Location(Number(i), Number(i + 1));
	// A pin index with no marker makes First throw InvalidOperationException, and a bad index
	// throws ArgumentOutOfRangeException; the catch below reports both.
	Marker MarkerOf(int i) => mapView.Markers.First(marker => marker.GetBindedFrame() == pins[(int)Number(i)]);
	var map = mapView.Delegate;
	try
	{
		switch (words[0])
		{
			// No markers appear until this first render; repeating it adds none.
			case "render": map.DidFinishTileRendering(mapView); break;
			case "add": pins.Add(new Pin(At(1), words[3])); break;
			// Location is set before Title, so two change notifications reach the marker.
			case "set": pins[(int)Number(1)].Location = At(2); pins[(int)Number(1)].Title = words[4]; break;
			// A new collection makes the binding drop the old markers and stop following the old
			// list.
			case "clear": frame.DataSource = pins = new ObservableCollection<Pin>(); break;
			case "center": frame.Center = At(1); break;
			// The frame's level runs from 0 to 20; for example, "zoom 20" puts the camera at the
			// map's 21.
			case "zoom": frame.ZoomLevel = (int)Number(1); break;
			case "viewport": frame.ViewPort = new LocationRect(At(1), At(3)); break;
			// This is a user's camera move: Animate sets the camera and calls
			// DidChangeCameraPosition, which writes back to the frame only after the first render.
			case "pan": MapViewAnimation.Animate(mapView, CameraUpdate.SetCamera(new CameraPosition(At(1).ConvertLocation(), (float)Number(3), 0, 0))); break;
			case "tap": map.DidTapAtCoordinate(mapView, At(1).ConvertLocation()); break;
			case "longpress": map.DidLongPressAtCoordinate(mapView, At(1).ConvertLocation()); break;
			case "tappin": map.TappedMarker(mapView, MarkerOf(1)); break;
			case "tapinfo": map.DidTapInfoWindowOfMarker(mapView, MarkerOf(1)); break;
			case "longinfo": map.DidLongPressInfoWindowOfMarker(mapView, MarkerOf(1)); break;
			case "info":
				Console.WriteLine("content: " + (map.MarkerInfoContents(mapView, MarkerOf(1))?.GetType().Name ?? "map default"));
				Console.WriteLine("window: " + (map.MarkerInfoWindow(mapView, MarkerOf(1))?.GetType().Name ?? "map default"));
				break;
			case "layer": mapView.MyLocationEnabled = words[1] == "on"; break;
			// UserLocation is taken from MyLocation only while the layer is on; otherwise the
			// button tap leaves it unchanged.
			case "mylocation": mapView.MyLocation = new CLLocation(Number(1), Number(2)); map.DidTapMyLocationButton(mapView); break;
			case "unbind": mapView.Unbind(); break;
			// The continue skips the state printout below.
			default: Console.WriteLine(usage); continue;
		}
	}
	catch (SystemException)
	{
		// A missing or malformed argument, or a pin with no marker on the map.
		Console.WriteLine(usage);
		continue;
	}
	// After each good command, this prints the map's camera and markers, then the frame's view of
	// the same.
	Console.WriteLine($"camera: {Show(mapView.Camera.Target.ConvertLocation())} zoom {mapView.Camera.Zoom:0.##}");
	Console.WriteLine("markers: " + string.Join("; ", mapView.Markers.Select(marker => $"{marker.Title} @ {Show(marker.Position.ConvertLocation())}")));
	// ViewPort stays null until it is set or a camera move after rendering writes it back.
	var viewPort = frame.ViewPort == null ? "-" : Show(frame.ViewPort.TopLeft) + " - " + Show(frame.ViewPort.BottomRight);
	Console.WriteLine($"frame: center {Show(frame.Center)} zoom {frame.ZoomLevel} viewport {viewPort} user {Show(frame.UserLocation)}");
}

// Null prints as "-". Otherwise four decimals in invariant culture, so 1.23456 gives "1.2346".
static string Show(Location location)
{
	return location == null ? "-" : string.Format(CultureInfo.InvariantCulture, "{0:0.####},{1:0.####}", location.Latitude, location.Longitude);
}

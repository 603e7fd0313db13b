using Google.Maps;
using UIKit;

namespace EnCore.Maps.iOS.GoogleMaps
{
	/// <summary>
	/// Google maps module.
	/// </summary>
	public class GoogleMapsModule : Module
	{
		/// <summary>
		/// The API key.
		/// </summary>
		readonly string _apiKey;

		/// <summary>
		/// Initializes a new instance of the <see cref="T:EnCore.Maps.iOS.GoogleMaps.GoogleMapsModule"/> class.
		/// </summary>
		/// <param name="apiKey">API key.</param>
		public GoogleMapsModule(string apiKey)
		{
			_apiKey = apiKey;
		}

		/// <summary>
		/// Registers the services.
		/// </summary>
		/// <param name="batch">Batch.</param>
		public override void RegisterServices(ICompositionBatch batch)
		{
			// The key goes to the map services at registration, before any binder creates a map
			// view.
			MapServices.ProvideApiKey(_apiKey);
			// Each registration supplies a factory, so every binding gets its own binder instance.
			batch.RegisterController(() => new MapFrameWithGoogleMapsViewBinder());
			batch.RegisterController(() => new IMapPinFrameWithMarkerBinder());
		}
    }
}

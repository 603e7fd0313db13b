namespace EnCore
{
	/// <summary>
	/// A part of the app that registers its services and binding controllers when the app loads it.
	/// </summary>
	public abstract class Module
	{
		public abstract void RegisterServices(ICompositionBatch batch);

		/// <summary>
		/// Runs each module's registration, in order, into the registry that Bind reads.
		/// </summary>
		public static void Load(params Module[] modules)
		{
			var batch = new CompositionBatch();
			foreach (var module in modules) module.RegisterServices(batch);
		}
	}
}

namespace EnCore
{
	/// <summary>
	/// The instance of T that a module registered, or the default where none did.
	/// </summary>
	public static class Service<T>
	{
		static T _instance;

		public static T GetInstance()
		{
			return _instance;
		}

		internal static void Register(T instance)
		{
			_instance = instance;
		}
	}
}

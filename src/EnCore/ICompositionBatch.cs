using System;

namespace EnCore
{
	public interface ICompositionBatch
	{
		/// <summary>
		/// Each binding of a TView to a TFrame gets a new controller from the factory.
		/// </summary>
		void RegisterController<TView, TFrame>(Func<BindingController<TView, TFrame>> factory);

		void RegisterService<T>(T instance);
	}
}

/*
 * Modules register here: a controller factory is added to the list that Bind searches, and a
 * service replaces any earlier one of its type.
 */
using System;

namespace EnCore
{
	class CompositionBatch : ICompositionBatch
	{
		public void RegisterController<TView, TFrame>(Func<BindingController<TView, TFrame>> factory)
		{
			ExtensionMethods.Controllers.Add((typeof(TView), typeof(TFrame), (view, frame) => factory().BindTo(view, frame)));
		}

		public void RegisterService<T>(T instance)
		{
			Service<T>.Register(instance);
		}
	}
}

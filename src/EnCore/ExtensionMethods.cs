using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace EnCore
{
	/// <summary>
	/// Binds views to frames and attaches extensions to frames.
	/// </summary>
	public static class ExtensionMethods
	{
		internal static readonly List<(Type View, Type Frame, Func<object, object, Action> Bind)> Controllers = new List<(Type, Type, Func<object, object, Action>)>();

		// The frame and the unbind action of each bound view; a binding does not keep its view alive.
		static readonly ConditionalWeakTable<object, Tuple<object, Action>> _bindings = new ConditionalWeakTable<object, Tuple<object, Action>>();
		static readonly ConditionalWeakTable<object, List<object>> _extensions = new ConditionalWeakTable<object, List<object>>();

		/// <summary>
		/// Associates the view with the frame and binds it with the last registered controller
		/// that fits both, if any.
		/// </summary>
		public static void Bind(this object view, object frame)
		{
			view.Unbind();
			var controller = Controllers.FindLast(c => c.View.IsInstanceOfType(view) && c.Frame.IsInstanceOfType(frame));
			_bindings.Add(view, Tuple.Create(frame, controller.Bind?.Invoke(view, frame)));
		}

		public static void Unbind(this object view)
		{
			if (!_bindings.TryGetValue(view, out var binding)) return;
			_bindings.Remove(view);
			binding.Item2?.Invoke();
		}

		public static object GetBindedFrame(this object view)
		{
			return _bindings.TryGetValue(view, out var binding) ? binding.Item1 : null;
		}

		/// <summary>
		/// The frame itself when it is a T, else its extension of that type, else null.
		/// </summary>
		public static T As<T>(this object frame) where T : class
		{
			if (frame is T self) return self;
			return _extensions.TryGetValue(frame, out var extensions) ? extensions.OfType<T>().FirstOrDefault() : null;
		}

		public static void ExtendBy(this object frame, object extension)
		{
			_extensions.GetOrCreateValue(frame).Add(extension);
		}

		public static TValue GetOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key)
		{
			return dictionary.TryGetValue(key, out var value) ? value : default(TValue);
		}
	}
}

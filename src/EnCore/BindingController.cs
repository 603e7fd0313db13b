/*
 * Base for controllers that keep a view in step with a frame. BindTo stores both and records the
 * binding thread's SynchronizationContext before calling Bind. It hands back Unbind, which runs
 * every unsubscribe that SubscribeOnPropertyChanged recorded. RunOnUIThread posts work to that
 * context, or runs it at once if the binding thread had none.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;

namespace EnCore
{
	/// <summary>
	/// Keeps one view in step with one frame from Bind to Unbind.
	/// </summary>
	public abstract class BindingController<TView, TFrame>
	{
		readonly List<Action> _unsubscribes = new List<Action>();
		SynchronizationContext _uiContext;

		public TView View { get; private set; }
		public TFrame Frame { get; private set; }
		public bool IsBinded { get; private set; }

		internal Action BindTo(object view, object frame)
		{
			View = (TView)view;
			Frame = (TFrame)frame;
			// The thread that binds is the UI thread.
			_uiContext = SynchronizationContext.Current;
			IsBinded = true;
			Bind();
			// The caller keeps this delegate and calls it to end the binding.
			return Unbind;
		}

		protected virtual void Bind()
		{
		}

		protected virtual void Unbind()
		{
			foreach (var unsubscribe in _unsubscribes) unsubscribe();
			_unsubscribes.Clear();
			IsBinded = false;
		}

		protected void SubscribeOnPropertyChanged(INotifyPropertyChanged source, string propertyName, Action action)
		{
			PropertyChangedEventHandler handler = (sender, args) =>
			{
				// Changes to other properties of the source are ignored.
				if (args.PropertyName == propertyName) action();
			};
			source.PropertyChanged += handler;
			_unsubscribes.Add(() => source.PropertyChanged -= handler);
		}

		protected void RunOnUIThread(Action action)
		{
			if (_uiContext == null) action();
			else _uiContext.Post(state => action(), null);
		}
	}
}

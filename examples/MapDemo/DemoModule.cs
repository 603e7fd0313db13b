using EnCore;
using UIKit;

namespace MapDemo
{
	/// <summary>
	/// The app's own module: its view factory makes plain views.
	/// </summary>
	public class DemoModule : Module, IViewFactory
	{
		public override void RegisterServices(ICompositionBatch batch)
		{
			batch.RegisterService<IViewFactory>(this);
		}

		public UIView CreateView(string style, string kind)
		{
			return new UIView();
		}
	}
}

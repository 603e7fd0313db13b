using UIKit;

namespace EnCore
{
	/// <summary>
	/// Makes the app's views; the kind says what the view is for, such as "MarkerContent".
	/// </summary>
	public interface IViewFactory
	{
		UIView CreateView(string style, string kind);
	}
}

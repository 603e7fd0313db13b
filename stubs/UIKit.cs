// Stand-in for the iOS SDK's UIKit: a view is only its bounds, which the host sets.
using CoreGraphics;

namespace UIKit
{
	public class UIView
	{
		public CGRect Bounds { get; set; }
	}
}

// Stand-in for the iOS SDK's Foundation: the main bundle is the program's base folder, and a nib
// is a file <name>.nib in it.
using System;
using System.Collections.Generic;
using System.IO;

namespace Foundation
{
	public class NSBundle
	{
		public static NSBundle MainBundle { get; } = new NSBundle();

		public List<object> LoadNib(string nibName, object owner, object options)
		{
			var path = Path.Combine(AppContext.BaseDirectory, nibName + ".nib");
			// As on iOS, a nib that is not in the bundle throws.
			if (!File.Exists(path)) throw new InvalidOperationException("Could not load NIB in bundle: " + nibName);
			return new List<object> { path };
		}
	}
}

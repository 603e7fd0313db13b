using System;
using System.Collections.Generic;

namespace EnCore.Trimming
{
	/// <summary>
	/// Types that are created through reflection, kept here so trimming does not drop them.
	/// </summary>
	public static class ReflectionTypes
	{
		static readonly List<Type> _types = new List<Type>();

		public static IReadOnlyList<Type> Types => _types;

		public static void Register(Type type)
		{
			_types.Add(type);
		}
	}
}

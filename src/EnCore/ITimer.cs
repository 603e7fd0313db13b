/*
 * A timer handle whose only member is Dispose, from IDisposable.
 */
using System;

namespace EnCore
{
	public interface ITimer : IDisposable
	{
	}
}

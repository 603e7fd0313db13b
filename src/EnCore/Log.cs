/*
 * Writes each message to standard output on its own line.
 */
using System;

namespace EnCore
{
	public static class Log
	{
		public static void Message(string message)
		{
			Console.WriteLine(message);
		}
	}
}

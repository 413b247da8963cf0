using System;
using ArabicLib;

namespace ArabicLib.Example
{
	/// <summary>
	/// Prints each argument prepared for a left-to-right renderer, then the text restored from it.
	/// </summary>
	public static class Program
	{
		public static void Main(string[] args)
		{
			// No arguments print nothing.
			foreach (string text in args)
			{
				string processed = Processor.Instance.ProcessText(text);
				Console.WriteLine(processed);
				// Restoring from the processed output shows the round trip.
				Console.WriteLine(Processor.Instance.RestoreText(processed));
			}
		}
	}
}

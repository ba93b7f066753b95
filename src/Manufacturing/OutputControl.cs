/*
 * Writes a message to the console, unless messages are suppressed; errors are always written.
 */
using DalriZo.Utilities.Manufacturing;
using System;

namespace DalriZo.Manufacturing
{
	public static class OutputControl
	{
		public static void PrintMessage(string message, bool isError = false)
		{
			if (!CommandLineUtilities.SuppressMessages || isError)
			{
				Console.WriteLine(message);
			}
		}
	}
}

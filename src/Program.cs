using System;

namespace RenveRel.KeepWeightin
{
	/// <summary>
	/// Application entry point.
	/// </summary>
	internal static class Program
	{
		// The main entry point for the application.
		[MTAThread]
		static void Main()
		{
			// Starts in entry mode. The constructor itself determines registration and loads the
			// settings.
			System.Windows.Forms.Application.Run(new MainForm(false, false, null, null));
		}
	}
}

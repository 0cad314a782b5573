/*
 * Runs a WPF application showing one borderless BaseMainWindow with IsAutoHide set and a wrapped
 * instruction text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Solredex.CC.MainWindowContorl;

namespace Example
{
	static class Program
	{
		/// <summary>
		/// WPF requires a single-threaded apartment thread to create its UI objects.
		/// </summary>
		[STAThread]
		static void Main()
		{
			var window = new BaseMainWindow
			{
				IsAutoHide = true,
				WindowStyle = WindowStyle.None,
				Width = 400,
				Height = 300,
				Content = new TextBlock
				{
					Text = "Drag this window against a screen edge; it hides when the pointer leaves.",
					TextWrapping = TextWrapping.Wrap,
					Margin = new Thickness(20)
				}
			};
			// Run shows the window and blocks until the application shuts down.
			new Application().Run(window);
		}
	}
}

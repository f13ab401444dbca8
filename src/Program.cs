/*
 * Runs the fboot_gui form as the main window on an STA thread.
 */
using System;
using System.Windows.Forms;

namespace fboot_gui
{
	static class Program
	{
		[STAThread]
		static void Main()
		{
			Application.Run(new fboot_gui());
		}
	}
}

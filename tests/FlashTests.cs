/*
 * Tests that drive the real form through FormDriver, pick a hex file in the modal open dialog,
 * press Go, and compare the command line that ends up in the log file named by FBOOT_CMD_LOG. The
 * constructor clears that log and sets the variable before each test, and Dispose closes the form
 * and unsets the variable.
 */
using System;
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace fboot_gui
{
	public class FlashTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "fboot_gui_tests");
		readonly string log;
		readonly FormDriver gui = new FormDriver();

		public FlashTests()
		{
			Directory.CreateDirectory(folder);
			log = Path.Combine(folder, "cmd.log");
			// Removes a leftover log so Go waits for this test's own line rather than an earlier
			// one.
			File.Delete(log);
			Environment.SetEnvironmentVariable("FBOOT_CMD_LOG", log);
		}

		// Selects a file through Mono's own modal dialog: types the folder into the File name box
		// and presses Open to go there, then does the same with the file; returns what the folder
		// listed.
		string SelectHex(string hex)
		{
			string listed = "";
			FormDriver.OnModal(delegate(Form dialog)
			{
				ComboBox fileName = FormDriver.Find<ComboBox>(dialog, c => c.Text == "*.hex");
				Button open = FormDriver.Find<Button>(dialog, b => b.Text == "Open");
				fileName.Text = folder;
				open.PerformClick();
				FormDriver.OnModal(delegate
				{
					foreach(ListViewItem item in FormDriver.Find<ListView>(dialog, v => true).Items)
					{
						listed += item.Text + ";";
					}
					fileName.Text = hex;
					open.PerformClick();
				});
			});
			// The dialog answers are armed before the click because the click shows the dialog
			// modally and blocks until it closes.
			gui.Click("BtnSelHEX");
			return listed;
		}

		string Go()
		{
			gui.ChoosePort("/dev/ttyUSB0");
			gui.Click("BtnGo");
			// Waits for the trailing newline so a half-written line is not read.
			FormDriver.PumpUntil(() => File.Exists(log) && File.ReadAllText(log).EndsWith("\n"));
			return File.ReadAllText(log);
		}

		[Fact]
		public void SelectHexListsHexFilesAndShowsChosenPath()
		{
			string hex = Path.Combine(folder, "blink.hex");
			File.WriteAllText(hex, ":00000001FF\n");
			Assert.Contains("blink.hex;", SelectHex(hex));
			Assert.Equal(hex, gui.Get<TextBox>("textBoxHexfile").Text);
		}

		[Fact]
		public void GoPassesPortPartProgAndVerifyToFlasher()
		{
			string hex = Path.Combine(folder, "a b.hex");
			File.WriteAllText(hex, ":00000001FF\n");
			SelectHex(hex);
			gui.Get<CheckBox>("ChkBoxVerify").Checked = true;
			// The port follows /c with no space, and the path "a b.hex" goes unquoted after both
			// /p and /v.
			Assert.Equal("/k fboot /cv/ttyUSB0 /p" + hex + " /v" + hex + "\n", Go());
		}

		[Fact]
		public void GoWithoutHexPassesPortAlone()
		{
			Assert.Equal("/k fboot /cv/ttyUSB0\n", Go());
		}

		public void Dispose()
		{
			gui.Dispose();
			Environment.SetEnvironmentVariable("FBOOT_CMD_LOG", null);
		}
	}
}

/*
 * Checks the form's starting state and the effect of choosing a port. Each test uses its own
 * FormDriver, which the using block disposes at the end.
 */
using System.IO.Ports;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace fboot_gui
{
	public class StartTests
	{
		[Fact]
		public void StartFillsPortListAndDisablesGoConnectSend()
		{
			using(FormDriver gui = new FormDriver())
			{
				Assert.Equal(SerialPort.GetPortNames(), gui.Get<ComboBox>("cBoxPort").Items.Cast<string>());
				Assert.True(gui.Get<CheckBox>("ChkBoxProg").Checked);
				Assert.True(gui.Get<CheckBox>("ChkBoxKeep").Checked);
				Assert.False(gui.Get<Button>("BtnGo").Enabled);
				Assert.False(gui.Get<Button>("BtnConnect").Enabled);
				Assert.False(gui.Get<Button>("btn_send5").Enabled);
			}
		}

		[Fact]
		public void ChoosingPortEnablesGoAndConnect()
		{
			using(FormDriver gui = new FormDriver())
			{
				// If /dev/ttyUSB0 is not listed, IndexOf gives -1, which clears the selection
				// instead.
				gui.ChoosePort("/dev/ttyUSB0");
				Assert.True(gui.Get<Button>("BtnGo").Enabled);
				Assert.True(gui.Get<Button>("BtnConnect").Enabled);
			}
		}
	}
}

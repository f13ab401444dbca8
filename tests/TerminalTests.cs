/*
 * Tests the form's serial debug terminal end to end: each test gets a fresh form through
 * FormDriver and opens the board end of the linked port pair, so bytes the form writes can be read
 * back from board, and bytes written to board reach the form's port. Private members are reached
 * by reflection: the static _serialport field, DataReceviedHandler, and the protected OnKeyDown.
 * Cleanup disconnects and closes the form before closing the board side.
 */
using System;
using System.IO.Ports;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace fboot_gui
{
	// The debug terminal against the stand-in board: stubs/run links the port side as /dev/ttyUSB0
	// and the board side as /tmp/fboot-board.
	public class TerminalTests : IDisposable
	{
		readonly FormDriver gui = new FormDriver();
		readonly SerialPort board = new SerialPort("/tmp/fboot-board");

		public TerminalTests()
		{
			board.Open();
			// Drops bytes left over from an earlier test, so BoardReads sees only what this test
			// sent.
			board.DiscardInBuffer();
		}

		void Connect()
		{
			gui.ChoosePort("/dev/ttyUSB0");
			gui.Click("BtnConnect");
		}

		// The port the form holds open.
		static SerialPort FormPort()
		{
			// The field is static, so GetValue takes null instead of the form instance.
			return (SerialPort)typeof(fboot_gui).GetField("_serialport", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		}

		// What the board receives within a short while.
		string BoardReads()
		{
			Thread.Sleep(300);
			// Skips ReadExisting when nothing has arrived, so an empty string means nothing came
			// within 300 ms.
			return board.BytesToRead == 0 ? "" : board.ReadExisting();
		}

		// Raises the send box's KeyDown for Enter, as the control does for a key press.
		static void PressEnter(TextBox box)
		{
			// OnKeyDown is protected on Control, so it is called through reflection to raise
			// KeyDown without real keyboard input.
			typeof(Control).GetMethod("OnKeyDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { new KeyEventArgs(Keys.Return) });
		}

		void AssertDisconnected()
		{
			Assert.Equal("Connect", gui.Get<Button>("BtnConnect").Text);
			Assert.False(gui.Get<Button>("btn_send5").Enabled);
			Assert.True(gui.Get<Button>("BtnGo").Enabled);
			Assert.True(gui.Get<ComboBox>("cBoxPort").Enabled);
		}

		[Fact]
		public void ConnectAndDisconnectSwitchCaptionAndButtons()
		{
			Connect();
			SerialPort port = FormPort();
			// The form is expected to open the port at 9600 baud, no parity, 8 data bits, one stop
			// bit.
			Assert.Equal("/dev/ttyUSB0 9600 None 8 One", string.Join(" ", port.PortName, port.BaudRate, port.Parity, port.DataBits, port.StopBits));
			Assert.True(port.IsOpen);
			Assert.Equal("Disconnect", gui.Get<Button>("BtnConnect").Text);
			Assert.True(gui.Get<Button>("btn_send5").Enabled);
			Assert.False(gui.Get<Button>("BtnGo").Enabled);
			Assert.False(gui.Get<ComboBox>("cBoxPort").Enabled);
			gui.Click("BtnConnect");
			Assert.False(port.IsOpen);
			AssertDisconnected();
		}

		[Fact]
		public void ConnectToPortThatFailsShowsErrorAndKeepsButtons()
		{
			gui.ChoosePort("/dev/ttyUSB0");
			// Typing a path after choosing a listed port makes Connect try to open a port that
			// does not exist.
			gui.Get<ComboBox>("cBoxPort").Text = "/tmp/fboot-no-such-port";
			string shown = null;
			FormDriver.OnModal(delegate(Form box)
			{
				// msgbox_text is read by reflection from the dialog's own type.
				shown = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
				FormDriver.Find<Button>(box, b => b.Text == "OK").PerformClick();
			});
			gui.Click("BtnConnect");
			Assert.Equal("No such file or directory", shown);
			AssertDisconnected();
		}

		[Fact]
		public void SendWritesTextWithOptionalCrAndClearsBox()
		{
			Connect();
			TextBox send = gui.Get<TextBox>("txt_send5");
			send.Text = "hello";
			gui.Click("btn_send5");
			Assert.Equal("hello", BoardReads());
			Assert.Equal("", send.Text);
			gui.Get<CheckBox>("chkBox_cr").Checked = true;
			send.Text = "hello";
			gui.Click("btn_send5");
			Assert.Equal("hello\r", BoardReads());
		}

		[Fact]
		public void EnterSendsOnlyWhileConnected()
		{
			TextBox send = gui.Get<TextBox>("txt_send5");
			send.Text = "idle";
			PressEnter(send);
			// While disconnected, Enter must write nothing and leave the box's text in place.
			Assert.Equal("", BoardReads());
			Assert.Equal("idle", send.Text);
			Connect();
			send.Text = "hello";
			PressEnter(send);
			Assert.Equal("hello", BoardReads());
			Assert.Equal("", send.Text);
		}

		[Fact]
		public void ReceivedTextIsAddedAsLineAndScrolledTo()
		{
			Connect();
			board.Write("hello");
			SerialPort port = FormPort();
			// Waits until all 5 bytes reach the form's port, so the handler has them to read.
			FormDriver.PumpUntil(() => port.BytesToRead == 5);
			// Raised as .NET raises DataReceived: from a worker thread, with the open port as sender.
			MethodInfo handler = typeof(fboot_gui).GetMethod("DataReceviedHandler", BindingFlags.NonPublic | BindingFlags.Instance);
			// The event args are passed as null.
			Thread worker = new Thread(() => handler.Invoke(gui.Form, new object[] { port, null }));
			worker.Start();
			// The UI thread waits for the handler, as Disconnect's Close waits for the event thread.
			Assert.True(worker.Join(2000), "the handler waits for the UI thread");
			TextBox debug = gui.Get<TextBox>("mTextStrings");
			FormDriver.PumpUntil(() => debug.Text != "");
			Assert.Equal("hello\r\n", debug.Text);
			// The caret at the end of the text is how the scroll to the newest line shows.
			Assert.Equal(debug.Text.Length, debug.SelectionStart);
		}

		public void Dispose()
		{
			// Disposing the driver first clicks Disconnect if still connected, closing the form's
			// port before the board side.
			gui.Dispose();
			board.Close();
		}
	}
}

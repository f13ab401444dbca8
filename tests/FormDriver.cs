using System;
using System.Collections;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace fboot_gui
{
	// Drives the real form through its own controls, as a user would.
	public class FormDriver : IDisposable
	{
		public readonly fboot_gui Form = new fboot_gui();

		public FormDriver()
		{
			Form.Show();
			Application.DoEvents();
		}

		public T Get<T>(string name) where T : Control
		{
			return (T)Form.Controls.Find(name, true)[0];
		}

		public void Click(string name)
		{
			Get<Button>(name).PerformClick();
		}

		public void ChoosePort(string port)
		{
			ComboBox ports = Get<ComboBox>("cBoxPort");
			ports.SelectedIndex = ports.Items.IndexOf(port);
		}

		// Pumps the UI thread's messages until done() holds, or fails after five seconds.
		public static void PumpUntil(Func<bool> done)
		{
			DateTime end = DateTime.Now.AddSeconds(5);
			while(!done())
			{
				Assert.True(DateTime.Now < end, "timed out");
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}

		// Answers the next modal dialog from a WinForms Timer, since ShowDialog blocks the caller.
		public static void OnModal(Action<Form> answer)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
			timer.Interval = 100;
			timer.Tick += delegate
			{
				foreach(Form f in new ArrayList(Application.OpenForms))
				{
					if(f.Modal)
					{
						timer.Dispose();
						answer(f);
						return;
					}
				}
			};
			timer.Start();
		}

		public static T Find<T>(Control parent, Func<T, bool> match) where T : Control
		{
			foreach(Control c in parent.Controls)
			{
				if(c is T && match((T)c))
				{
					return (T)c;
				}
			}
			throw new InvalidOperationException("no such " + typeof(T).Name);
		}

		public void Dispose()
		{
			if(Get<Button>("BtnConnect").Text == "Disconnect")
			{
				Click("BtnConnect");
			}
			Form.Close();
			Form.Dispose();
		}
	}
}

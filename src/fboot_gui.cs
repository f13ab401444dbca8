/*
 * A Windows Forms front end that builds a command line for the external fboot tool and starts it
 * in cmd.exe, and that also works as a small serial terminal for debugging. At load the port list
 * is filled, and picking a port enables both Go and Connect. Go turns the chosen port, the hex
 * file and the Prog, Verify and Keep boxes into fboot switches. Connect opens the port at 9600 8N1
 * and enables Send. Received text reaches the debug box from the serial event thread. The connect,
 * send and receive handlers all share the _serialport field.
 */
using System;
using System.IO.Ports;
using System.Windows.Forms;
using System.Drawing;



namespace fboot_gui
{
	///////////////////////////////////
	// Hauptklasse
	///////////////////////////////////
	public class fboot_gui : System.Windows.Forms.Form
	{

		/// <summary>
		/// Both hold the text from one ReadExisting call on its way to AddText, and every handler
		/// call empties both again.
		/// </summary>
		public string com_temp = "";
		public string com_string = "";
		
		public const ushort PIX = 130;
		public string hexfile = "";
		/// <summary>
		/// Stays null until the first Connect click, and a new port object replaces it on every
		/// Connect.
		/// </summary>
		private static SerialPort _serialport;
		public int   rxtimeout;
		public ushort bar_value1;
		public ushort bar_value2;
		public ushort bar_value3;
		public ushort bar_value4;
		
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.ComboBox cBoxPort;
		private System.Windows.Forms.Button BtnSelHEX;
		private System.Windows.Forms.CheckBox ChkBoxProg;
		private System.Windows.Forms.CheckBox ChkBoxVerify;
		private System.Windows.Forms.CheckBox ChkBoxKeep;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.TextBox textBoxHexfile;
		private System.Windows.Forms.Button BtnGo;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox grpBoxDebug;
		private System.Windows.Forms.Button BtnConnect;
		private System.Windows.Forms.Label LabPortsettings;
		private System.Windows.Forms.TextBox mTextStrings;
		
	
		private System.Windows.Forms.Button btn_send5;
		private System.Windows.Forms.TextBox txt_send5;
		private System.Windows.Forms.CheckBox chkBox_cr;

		
		
		public fboot_gui()
		{
			InitializeComponent();
		}

		// When program starts
		private void fboot_gui_Load(object sender, EventArgs e)
		{
		  foreach (string s in SerialPort.GetPortNames() )
          {
            cBoxPort.Items.Add(s);
            
          }
		  // ChkBoxKeep is disabled in the designer, so the user cannot untick it and Go always
		  // adds /k.
		  ChkBoxKeep.Checked = true;
		  ChkBoxProg.Checked = true;
		  btn_send5.Enabled = false;
		  // Go and Connect stay off until a port is chosen, as cBoxPort_SelectedValueChanged
		  // shows.
		  BtnGo.Enabled = false;
		  cBoxPort.Enabled = true;
		  BtnConnect.Enabled = false;
		}

		// convert RX string to strings
		private void DataReceviedHandler( object sender, SerialDataReceivedEventArgs e)
		{
			SerialPort sp = (SerialPort)sender;

			// ReadExisting returns only the bytes that have arrived so far, so one device line may
			// come in several chunks, and AddText puts a line break after each chunk.
			com_temp = com_temp + sp.ReadExisting();
			com_string = com_temp;
			com_temp = "";
			if(com_string != "")
			{
				AddText(com_string);
				com_string = "";
			}
		}
		
		// Show debug messages
		private void AddText(string msg)
        {
			msg += "\r\n";
			// DataReceived runs on a thread other than the UI thread, so the text box is updated
			// through BeginInvoke.
			if (this.mTextStrings.InvokeRequired)
			{
				this.mTextStrings.BeginInvoke(new EventHandler(delegate
				{ 
            		mTextStrings.Text = mTextStrings.Text + msg;
            		// Moving the caret to the end before ScrollToCaret keeps the newest text in
            		// view.
            		this.mTextStrings.SelectionStart=this.mTextStrings.Text.Length;
            		this.mTextStrings.ScrollToCaret();
            	}));
            	return;
			}
			this.mTextStrings.Text = mTextStrings.Text + msg;
            this.mTextStrings.ScrollToCaret();

        }
		
		// When connect button klicked
		private void BtnConnect_Click(object sender, EventArgs e)
		{
			// The button caption doubles as the connection state, and txt_send5_KeyDown reads it
			// as well.
			if(BtnConnect.Text == "Connect")
			{
				string PortName = cBoxPort.Text;

				_serialport = new SerialPort(PortName);
				_serialport.BaudRate = 9600;
				_serialport.Parity = Parity.None;
				_serialport.StopBits = StopBits.One;
				_serialport.DataBits = 8;
				_serialport.Handshake = Handshake.None;
				_serialport.DataReceived += new SerialDataReceivedEventHandler(DataReceviedHandler);
				_serialport.ReadTimeout = 2000;
				_serialport.WriteTimeout = 2000;
				
				try
				{
					_serialport.Open();
					BtnConnect.Text = "Disconnect";
					btn_send5.Enabled = true;
					// Go is off while this form holds the port, and Disconnect turns it back on.
					BtnGo.Enabled = false;
					cBoxPort.Enabled = false;

				}
				catch(Exception ex)
				{
					// If Open fails, the caption stays "Connect" and the controls keep their
					// previous state.
					MessageBox.Show (ex.Message);
				}
				
			}
			else
			{
				_serialport.Close();
				BtnConnect.Text = "Connect";
				btn_send5.Enabled = false;
				BtnGo.Enabled = true;
				cBoxPort.Enabled = true;

			}
		}
		

		// When Go button klicked
		// Flash with fboot
		private void BtnGo_Click(object sender, EventArgs e)
		{
			string prog = "fboot ";

			// if keep open is on
			// add /k
			if(ChkBoxKeep.Checked == true)
			{
				prog = "/k fboot ";
			}

			// add com port
			string XDEV = cBoxPort.Text.Substring(3);
			// Example: with Keep and Prog ticked, port COM5 and the file C:\a.hex, the arguments
			// become /k fboot /c"5" /p"C:\a.hex".
			prog = prog + "/c\"" + XDEV + "\"";

			
			// With no hex file selected, only the port switch is passed, whatever the checkboxes
			// say.
			if(hexfile != "")
			{
				// add flash programm
				if(ChkBoxProg.Checked == true)
				{
					prog = prog + " /p\"" + hexfile + "\"";
				}
				
				// add verify
				if(ChkBoxVerify.Checked == true)
				{
					prog = prog + " /v\"" + hexfile + "\"";
				}
			}
			
			System.Diagnostics.ProcessStartInfo proc = new System.Diagnostics.ProcessStartInfo("cmd.exe");
			// The "runas" verb asks Windows to start cmd.exe elevated, and /k keeps its window
			// open after fboot ends.
			proc.Verb="runas";
			proc.Arguments = prog;
			System.Diagnostics.Process.Start(proc);

 

		}

		// When Select Hex button klicked
		// Open a dialog
		private void BtnSelHEX_Click(object sender, EventArgs e)
		{
		 try
         {	
         	DialogResult dr;
         	
            dr = openFileDialog1.ShowDialog();
            // hexfile changes only on OK, so Cancel keeps the earlier selection.
            if (dr == DialogResult.OK)
            {
              hexfile = openFileDialog1.FileName;
              textBoxHexfile.Text = hexfile;
            }
         }
         catch (Exception er)
         {
            MessageBox.Show("Kann Datei nicht öffnen!\n---------------------------\n"
                  + er.Message,
                  "Error",
                  MessageBoxButtons.OK,
                  MessageBoxIcon.Error);
         }
		}
		
		private void btn_send5_Click(object sender, EventArgs e)
		{
			string sendbuffer = txt_send5.Text;
			
			if(chkBox_cr.Checked == true)
			{
				// A carriage return alone is appended, with no line feed.
				sendbuffer = sendbuffer + '\r';
			}
			_serialport.Write(sendbuffer);
			txt_send5.Text = "";
		
		}
		
		private void cBoxPort_SelectedValueChanged(object sender, EventArgs e)
		{
			BtnGo.Enabled = true;
			BtnConnect.Enabled = true;
		}
		
		private void txt_send5_KeyDown(object sender, KeyEventArgs e)
		{
			if(e.KeyCode == Keys.Return)
			{
				// Enter sends only while the caption shows the port is open, because the text box
				// itself is never disabled.
				if(BtnConnect.Text == "Disconnect")
				{
					string sendbuffer = txt_send5.Text;
				
					if(chkBox_cr.Checked == true)
					{
						sendbuffer = sendbuffer + '\r';
					}
					_serialport.Write(sendbuffer);
					txt_send5.Text = "";
				}
			}

		}





#region Windows Form Designer generated code
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates and places all the controls and wires their handlers, including Load, which
		/// fills the port list.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(fboot_gui));
			this.cBoxPort = new System.Windows.Forms.ComboBox();
			this.BtnSelHEX = new System.Windows.Forms.Button();
			this.ChkBoxProg = new System.Windows.Forms.CheckBox();
			this.ChkBoxVerify = new System.Windows.Forms.CheckBox();
			this.ChkBoxKeep = new System.Windows.Forms.CheckBox();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
			this.textBoxHexfile = new System.Windows.Forms.TextBox();
			this.BtnGo = new System.Windows.Forms.Button();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.grpBoxDebug = new System.Windows.Forms.GroupBox();
	
			this.chkBox_cr = new System.Windows.Forms.CheckBox();
			this.btn_send5 = new System.Windows.Forms.Button();
			this.txt_send5 = new System.Windows.Forms.TextBox();
			this.LabPortsettings = new System.Windows.Forms.Label();
			this.mTextStrings = new System.Windows.Forms.TextBox();
			this.BtnConnect = new System.Windows.Forms.Button();
			this.groupBox1.SuspendLayout();
			this.grpBoxDebug.SuspendLayout();
			this.SuspendLayout();
			// 
			// cBoxPort
			// 
			this.cBoxPort.FormattingEnabled = true;
			this.cBoxPort.Location = new System.Drawing.Point(6, 19);
			this.cBoxPort.Name = "cBoxPort";
			this.cBoxPort.Size = new System.Drawing.Size(60, 21);
			this.cBoxPort.TabIndex = 0;
			this.cBoxPort.SelectedValueChanged += new System.EventHandler(this.cBoxPort_SelectedValueChanged);
			// 
			// BtnSelHEX
			// 
			this.BtnSelHEX.Location = new System.Drawing.Point(215, 41);
			this.BtnSelHEX.Name = "BtnSelHEX";
			this.BtnSelHEX.Size = new System.Drawing.Size(80, 28);
			this.BtnSelHEX.TabIndex = 5;
			this.BtnSelHEX.Text = "Select HEX";
			this.BtnSelHEX.UseVisualStyleBackColor = true;
			this.BtnSelHEX.Click += new System.EventHandler(this.BtnSelHEX_Click);
			// 
			// ChkBoxProg
			// 
			this.ChkBoxProg.AutoSize = true;
			this.ChkBoxProg.Location = new System.Drawing.Point(92, 21);
			this.ChkBoxProg.Name = "ChkBoxProg";
			this.ChkBoxProg.Size = new System.Drawing.Size(48, 17);
			this.ChkBoxProg.TabIndex = 1;
			this.ChkBoxProg.Text = "Prog";
			this.ChkBoxProg.UseVisualStyleBackColor = true;
			// 
			// ChkBoxVerify
			// 
			this.ChkBoxVerify.AutoSize = true;
			this.ChkBoxVerify.Location = new System.Drawing.Point(146, 21);
			this.ChkBoxVerify.Name = "ChkBoxVerify";
			this.ChkBoxVerify.Size = new System.Drawing.Size(52, 17);
			this.ChkBoxVerify.TabIndex = 2;
			this.ChkBoxVerify.Text = "Verify";
			this.ChkBoxVerify.UseVisualStyleBackColor = true;
			// 
			// ChkBoxKeep
			// 
			this.ChkBoxKeep.AutoSize = true;
			this.ChkBoxKeep.Enabled = false;
			this.ChkBoxKeep.Location = new System.Drawing.Point(204, 21);
			this.ChkBoxKeep.Name = "ChkBoxKeep";
			this.ChkBoxKeep.Size = new System.Drawing.Size(80, 17);
			this.ChkBoxKeep.TabIndex = 3;
			this.ChkBoxKeep.Text = "Keep Open";
			this.ChkBoxKeep.UseVisualStyleBackColor = true;
			// 
			// openFileDialog1
			// 
			this.openFileDialog1.FileName = "*.hex";
			this.openFileDialog1.Filter = "HEX File|*.hex";
			// 
			// textBoxHexfile
			// 
			this.textBoxHexfile.Location = new System.Drawing.Point(6, 46);
			this.textBoxHexfile.Name = "textBoxHexfile";
			this.textBoxHexfile.Size = new System.Drawing.Size(192, 20);
			this.textBoxHexfile.TabIndex = 4;
			// 
			// BtnGo
			// 
			this.BtnGo.Location = new System.Drawing.Point(92, 72);
			this.BtnGo.Name = "BtnGo";
			this.BtnGo.Size = new System.Drawing.Size(109, 28);
			this.BtnGo.TabIndex = 6;
			this.BtnGo.Text = "Wusch!";
			this.BtnGo.UseVisualStyleBackColor = true;
			this.BtnGo.Click += new System.EventHandler(this.BtnGo_Click);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cBoxPort);
			this.groupBox1.Controls.Add(this.BtnGo);
			this.groupBox1.Controls.Add(this.ChkBoxProg);
			this.groupBox1.Controls.Add(this.textBoxHexfile);
			this.groupBox1.Controls.Add(this.ChkBoxVerify);
			this.groupBox1.Controls.Add(this.BtnSelHEX);
			this.groupBox1.Controls.Add(this.ChkBoxKeep);
			this.groupBox1.Location = new System.Drawing.Point(12, 12);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(303, 109);
			this.groupBox1.TabIndex = 7;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "fBoot control";
			// 
			// grpBoxDebug
			// 
			this.grpBoxDebug.Controls.Add(this.chkBox_cr);
			this.grpBoxDebug.Controls.Add(this.btn_send5);
			this.grpBoxDebug.Controls.Add(this.txt_send5);
			this.grpBoxDebug.Controls.Add(this.LabPortsettings);
			this.grpBoxDebug.Controls.Add(this.mTextStrings);
			this.grpBoxDebug.Controls.Add(this.BtnConnect);
			this.grpBoxDebug.Location = new System.Drawing.Point(12, 127);
			this.grpBoxDebug.Name = "grpBoxDebug";
			this.grpBoxDebug.Size = new System.Drawing.Size(303, 232);
			this.grpBoxDebug.TabIndex = 8;
			this.grpBoxDebug.TabStop = false;
			this.grpBoxDebug.Text = "debug";
			// 
			// chkBox_cr
			// 
			this.chkBox_cr.AutoSize = true;
			this.chkBox_cr.Location = new System.Drawing.Point(190, 203);
			this.chkBox_cr.Name = "chkBox_cr";
			this.chkBox_cr.Size = new System.Drawing.Size(41, 17);
			this.chkBox_cr.TabIndex = 19;
			this.chkBox_cr.Text = "CR";
			this.chkBox_cr.UseVisualStyleBackColor = true;
			// 
			// btn_send5
			//
			this.btn_send5.Location = new System.Drawing.Point(237, 200);
			this.btn_send5.Name = "btn_send5";
			this.btn_send5.Size = new System.Drawing.Size(55, 20);
			
			this.btn_send5.TabIndex = 11;
			this.btn_send5.Text = "Send";
			this.btn_send5.UseVisualStyleBackColor = true;
			this.btn_send5.Click += new System.EventHandler(this.btn_send5_Click);
			// 
			// txt_send5
			// 
			this.txt_send5.Location = new System.Drawing.Point(9, 201);
			this.txt_send5.Name = "txt_send5";
			this.txt_send5.Size = new System.Drawing.Size(175, 20);
			this.txt_send5.TabIndex = 10;
			this.txt_send5.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txt_send5_KeyDown);

			// 
			// LabPortsettings
			// 
			this.LabPortsettings.AutoSize = true;
			this.LabPortsettings.Location = new System.Drawing.Point(9, 26);
			this.LabPortsettings.Name = "LabPortsettings";
			this.LabPortsettings.Size = new System.Drawing.Size(156, 13);
			this.LabPortsettings.TabIndex = 18;
			this.LabPortsettings.Text = "Portsettings: 9600 Baud, 8, n, 1";
			// 
			// mTextStrings
			// 
			this.mTextStrings.Font = new System.Drawing.Font("Lucida Console", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.mTextStrings.Location = new System.Drawing.Point(6, 51);
			this.mTextStrings.Multiline = true;
			this.mTextStrings.Name = "mTextStrings";
			this.mTextStrings.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this.mTextStrings.Size = new System.Drawing.Size(289, 143);
			this.mTextStrings.TabIndex = 9;
			// 
			// BtnConnect
			// 
			this.BtnConnect.Location = new System.Drawing.Point(208, 19);
			this.BtnConnect.Name = "BtnConnect";
			this.BtnConnect.Size = new System.Drawing.Size(89, 26);
			this.BtnConnect.TabIndex = 7;
			this.BtnConnect.Text = "Connect";
			this.BtnConnect.UseVisualStyleBackColor = true;
			this.BtnConnect.Click += new System.EventHandler(this.BtnConnect_Click);
			// 
			// fboot_gui
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(326, 368);
			this.Controls.Add(this.grpBoxDebug);
			this.Controls.Add(this.groupBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.MaximizeBox = false;
			this.Name = "fboot_gui";
			this.Text = "fBoot GUI - v0.1.0b";
			this.Load += new System.EventHandler(this.fboot_gui_Load);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.grpBoxDebug.ResumeLayout(false);
			this.grpBoxDebug.PerformLayout();
			this.ResumeLayout(false);

		}
#endregion
	}
}

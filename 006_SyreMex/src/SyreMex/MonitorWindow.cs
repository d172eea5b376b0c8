using System;
using System.Drawing;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Seeing monitor (SSM) window: connects to the monitor on a port, reads its seeing values on
    /// a thread and hands each one to the main window (Lastseeing, SSMNewValueEvent). The events
    /// are raised on the reading thread or the window's own thread.
    /// </summary>
    public class MonitorWindow : Form
    {
        public delegate void SSMEventHandler();
        public event SSMEventHandler MonitorWindowClosedEvent;
        public event SSMEventHandler SSMConnectedEvent;
        public event SSMEventHandler SSMDisconnectedEvent;
        public event SSMEventHandler SSMNewValueEvent;

        /// <summary>Last seeing value read, in arcseconds (0 before the first one).</summary>
        public double Lastseeing;

        private TextBox Port_textBox;
        private Button Connect_Button;
        private Button Disconnect_Button;
        private Label Seeing_Label;

        private SSM.SeeingMonitor Monitor;
        private Thread ReadThread;
        private volatile bool Reading;

        public MonitorWindow()
        {
            Text = "SSM";
            ClientSize = new Size(260, 100);
            Port_textBox = new TextBox { Name = "Port_textBox", Text = "COM1", Location = new Point(10, 10), Size = new Size(80, 22) };
            Connect_Button = new Button { Name = "Connect_Button", Text = "Connect", Location = new Point(100, 8), Size = new Size(70, 25) };
            Disconnect_Button = new Button { Name = "Disconnect_Button", Text = "Disconnect", Location = new Point(175, 8), Size = new Size(75, 25), Enabled = false };
            Seeing_Label = new Label { Name = "Seeing_Label", Text = "Seeing : -", Location = new Point(10, 50), Size = new Size(240, 30), Font = new Font(FontFamily.GenericSansSerif, 14f) };
            Connect_Button.Click += Connect_Button_Click;
            Disconnect_Button.Click += Disconnect_Button_Click;
            Controls.AddRange(new Control[] { Port_textBox, Connect_Button, Disconnect_Button, Seeing_Label });
            FormClosed += MonitorWindow_FormClosed;
        }

        private void Connect_Button_Click(object sender, EventArgs e)
        {
            try
            {
                Monitor = new SSM.SeeingMonitor();
                Monitor.Open(Port_textBox.Text);
            }
            catch (IOException ex)
            {
                MessageBox.Show(ex.Message, "SSM");
                return;
            }
            Connect_Button.Enabled = false;
            Disconnect_Button.Enabled = true;
            Reading = true;
            ReadThread = new Thread(m_ReadThread) { IsBackground = true };
            ReadThread.Start();
            SSMConnectedEvent?.Invoke();
        }

        private void Disconnect_Button_Click(object sender, EventArgs e)
        {
            m_StopReading();
            Connect_Button.Enabled = true;
            Disconnect_Button.Enabled = false;
            Seeing_Label.Text = "Seeing : -";
            SSMDisconnectedEvent?.Invoke();
        }

        private void m_StopReading()
        {
            if (!Reading) return;
            Reading = false;
            Monitor.Close();
            ReadThread.Join();
        }

        private void m_ReadThread()
        {
            try
            {
                while (Reading)
                {
                    double seeing = Monitor.ReadSeeing();
                    Lastseeing = seeing;
                    if (IsHandleCreated) BeginInvoke((Action)delegate { Seeing_Label.Text = "Seeing : " + string.Format("{0:0.00}", seeing) + "\""; });
                    SSMNewValueEvent?.Invoke();
                }
            }
            catch (IOException)
            {
                // the port was closed
            }
        }

        private void MonitorWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            m_StopReading();
            MonitorWindowClosedEvent?.Invoke();
        }
    }
}

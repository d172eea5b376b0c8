using System;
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
    public partial class MonitorWindow : Form
    {
        public delegate void SSMEventHandler();
        public event SSMEventHandler MonitorWindowClosedEvent;
        public event SSMEventHandler SSMConnectedEvent;
        public event SSMEventHandler SSMDisconnectedEvent;
        public event SSMEventHandler SSMNewValueEvent;

        /// <summary>Last seeing value read, in arcseconds (0 before the first one).</summary>
        public double Lastseeing;

        private SSM.SeeingMonitor Monitor;
        private Thread ReadThread;
        private volatile bool Reading;

        public MonitorWindow()
        {
            InitializeComponent();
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
            ReadThread = new Thread(m_ReadThread);
            ReadThread.IsBackground = true;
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
                    if (IsHandleCreated) BeginInvoke((MethodInvoker)delegate () { Seeing_Label.Text = "Seeing : " + string.Format("{0:0.00}", seeing) + "\""; });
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

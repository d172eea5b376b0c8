using System;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Focuser jog window: moves the focuser by fixed steps or to a typed position through the
    /// main window, and shows the position it reads every half second. Closing only hides it
    /// (the main window keeps it and shows it again).
    /// </summary>
    public partial class FocuserJog : Form
    {
        private readonly MainWindow m_Main;

        public FocuserJog(MainWindow main)
        {
            InitializeComponent();
            m_Main = main;
        }

        private void JogMinus1000_button_Click(object sender, EventArgs e)
        {
            m_Main.m_MoveFocuserToRelative(-1000);
        }

        private void JogMinus100_button_Click(object sender, EventArgs e)
        {
            m_Main.m_MoveFocuserToRelative(-100);
        }

        private void JogMinus10_button_Click(object sender, EventArgs e)
        {
            m_Main.m_MoveFocuserToRelative(-10);
        }

        private void JogPlus10_button_Click(object sender, EventArgs e)
        {
            m_Main.m_MoveFocuserToRelative(10);
        }

        private void JogPlus100_button_Click(object sender, EventArgs e)
        {
            m_Main.m_MoveFocuserToRelative(100);
        }

        private void JogPlus1000_button_Click(object sender, EventArgs e)
        {
            m_Main.m_MoveFocuserToRelative(1000);
        }

        private void GoTo_button_Click(object sender, EventArgs e)
        {
            int position;
            if (int.TryParse(Target_textBox.Text, out position))
                m_Main.m_MoveFocuserToAbsolute(position);
        }

        private void PosTimer_Tick(object sender, EventArgs e)
        {
            Position_label.Text = m_Main.m_GetFocuserPosJog().ToString();
        }

        private void FocuserJog_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (e.CloseReason == CloseReason.UserClosing)
            {
                e.Cancel = true;
                PosTimer.Enabled = false;
                Hide();
            }
        }
    }
}

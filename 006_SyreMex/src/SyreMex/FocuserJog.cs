using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Focuser jog window: moves the focuser by fixed steps or to a typed position through the
    /// main window, and shows the position it reads every half second. Closing only hides it
    /// (the main window keeps it and shows it again).
    /// </summary>
    public class FocuserJog : Form
    {
        private readonly MainWindow m_Main;
        public System.Windows.Forms.Timer PosTimer;
        private readonly Label Position_label;
        private readonly TextBox Target_textBox;

        public FocuserJog(MainWindow main)
        {
            m_Main = main;
            Text = "Focuser jog";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ClientSize = new Size(330, 110);

            int[] steps = { -1000, -100, -10, 10, 100, 1000 };
            for (int i = 0; i < steps.Length; i++)
            {
                int step = steps[i];
                Button jog = new Button
                {
                    Name = "Jog" + (step < 0 ? "Minus" : "Plus") + Math.Abs(step) + "_button",
                    Text = (step > 0 ? "+" : "") + step,
                    Location = new Point(8 + i * 53, 8),
                    Size = new Size(50, 26)
                };
                jog.Click += (s, e) => m_Main.m_MoveFocuserToRelative(step);
                Controls.Add(jog);
            }

            Controls.Add(new Label { Text = "Position :", Location = new Point(8, 48), AutoSize = true });
            Position_label = new Label { Name = "Position_label", Text = "", Location = new Point(80, 48), AutoSize = true };
            Controls.Add(Position_label);

            Target_textBox = new TextBox { Name = "Target_textBox", Location = new Point(8, 76), Size = new Size(100, 22) };
            Controls.Add(Target_textBox);
            Button go = new Button { Name = "GoTo_button", Text = "Go to", Location = new Point(116, 74), Size = new Size(60, 26) };
            go.Click += GoTo_button_Click;
            Controls.Add(go);

            PosTimer = new System.Windows.Forms.Timer { Interval = 500 };
            PosTimer.Tick += PosTimer_Tick;
            PosTimer.Enabled = true;
            FormClosing += FocuserJog_FormClosing;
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

using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyreMex
{
    /// <summary>
    /// Dialog of "copy to sequencer": the main window fills the filter list and the duration,
    /// the user picks the sequence line and the filter; CopyButton tells that it was closed with
    /// Copy (Cancel or the close box leave it false).
    /// </summary>
    public class Copy_To_Sequencer_Window : Form
    {
        public ComboBox Filter_Combobox;
        public ComboBox Line_Comboxbox;
        public TextBox Duration_textBox;
        public bool CopyButton;

        private Button Copy_Button;
        private Button Cancel_Button;

        public Copy_To_Sequencer_Window()
        {
            Text = "Copy to sequencer";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(250, 150);
            Line_Comboxbox = new ComboBox { Name = "Line_Comboxbox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 10), Size = new Size(130, 22) };
            Line_Comboxbox.Items.AddRange(new object[] { "1", "2", "3", "4" });
            Line_Comboxbox.SelectedIndex = 0;
            Filter_Combobox = new ComboBox { Name = "Filter_Combobox", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(110, 40), Size = new Size(130, 22) };
            Duration_textBox = new TextBox { Name = "Duration_textBox", Location = new Point(110, 70), Size = new Size(130, 22) };
            Copy_Button = new Button { Name = "Copy_Button", Text = "Copy", Location = new Point(40, 110), Size = new Size(80, 25) };
            Cancel_Button = new Button { Name = "Cancel_Button", Text = "Cancel", Location = new Point(130, 110), Size = new Size(80, 25) };
            Copy_Button.Click += Copy_Button_Click;
            Cancel_Button.Click += Cancel_Button_Click;
            Controls.AddRange(new Control[] {
                new Label { Text = "Line", Location = new Point(10, 13), Size = new Size(95, 20) }, Line_Comboxbox,
                new Label { Text = "Filter", Location = new Point(10, 43), Size = new Size(95, 20) }, Filter_Combobox,
                new Label { Text = "Duration", Location = new Point(10, 73), Size = new Size(95, 20) }, Duration_textBox,
                Copy_Button, Cancel_Button });
            AcceptButton = Copy_Button;
            CancelButton = Cancel_Button;
        }

        private void Copy_Button_Click(object sender, EventArgs e)
        {
            CopyButton = true;
            Close();
        }

        private void Cancel_Button_Click(object sender, EventArgs e)
        {
            CopyButton = false;
            Close();
        }
    }
}

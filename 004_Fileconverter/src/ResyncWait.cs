/*
 * A fixed-size waiting dialog with one label and no control box, so it cannot be closed from its
 * title bar; it holds no logic of its own.
 */
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace File_converter
{
    public class ResyncWait : Form
    {
        private IContainer components;
        private Label label1;

        public ResyncWait()
        {
            this.InitializeComponent();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.label1 = new Label();
            this.SuspendLayout();
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 0x1c);
            this.label1.Name = "label1";
            this.label1.Size = new Size(0x123, 0x14);
            this.label1.TabIndex = 0;
            this.label1.Text = "Resync'ing file in progress, please wait...";
            this.AutoScaleDimensions = new SizeF(9f, 20f);
            this.AutoScaleMode = AutoScaleMode.Font;
            base.ClientSize = new Size(0x133, 0x4c);
            base.ControlBox = false;
            base.Controls.Add(this.label1);
            base.Name = "ResyncWait";
            this.Text = "TimeBox Resync";
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}

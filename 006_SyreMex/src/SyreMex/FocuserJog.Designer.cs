namespace SyreMex
{
    partial class FocuserJog
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.JogMinus1000_button = new System.Windows.Forms.Button();
            this.JogMinus100_button = new System.Windows.Forms.Button();
            this.JogMinus10_button = new System.Windows.Forms.Button();
            this.JogPlus10_button = new System.Windows.Forms.Button();
            this.JogPlus100_button = new System.Windows.Forms.Button();
            this.JogPlus1000_button = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.Position_label = new System.Windows.Forms.Label();
            this.Target_textBox = new System.Windows.Forms.TextBox();
            this.GoTo_button = new System.Windows.Forms.Button();
            this.PosTimer = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // JogMinus1000_button
            // 
            this.JogMinus1000_button.Location = new System.Drawing.Point(8, 8);
            this.JogMinus1000_button.Name = "JogMinus1000_button";
            this.JogMinus1000_button.Size = new System.Drawing.Size(50, 26);
            this.JogMinus1000_button.TabIndex = 0;
            this.JogMinus1000_button.Text = "-1000";
            this.JogMinus1000_button.Click += new System.EventHandler(this.JogMinus1000_button_Click);
            // 
            // JogMinus100_button
            // 
            this.JogMinus100_button.Location = new System.Drawing.Point(61, 8);
            this.JogMinus100_button.Name = "JogMinus100_button";
            this.JogMinus100_button.Size = new System.Drawing.Size(50, 26);
            this.JogMinus100_button.TabIndex = 1;
            this.JogMinus100_button.Text = "-100";
            this.JogMinus100_button.Click += new System.EventHandler(this.JogMinus100_button_Click);
            // 
            // JogMinus10_button
            // 
            this.JogMinus10_button.Location = new System.Drawing.Point(114, 8);
            this.JogMinus10_button.Name = "JogMinus10_button";
            this.JogMinus10_button.Size = new System.Drawing.Size(50, 26);
            this.JogMinus10_button.TabIndex = 2;
            this.JogMinus10_button.Text = "-10";
            this.JogMinus10_button.Click += new System.EventHandler(this.JogMinus10_button_Click);
            // 
            // JogPlus10_button
            // 
            this.JogPlus10_button.Location = new System.Drawing.Point(167, 8);
            this.JogPlus10_button.Name = "JogPlus10_button";
            this.JogPlus10_button.Size = new System.Drawing.Size(50, 26);
            this.JogPlus10_button.TabIndex = 3;
            this.JogPlus10_button.Text = "+10";
            this.JogPlus10_button.Click += new System.EventHandler(this.JogPlus10_button_Click);
            // 
            // JogPlus100_button
            // 
            this.JogPlus100_button.Location = new System.Drawing.Point(220, 8);
            this.JogPlus100_button.Name = "JogPlus100_button";
            this.JogPlus100_button.Size = new System.Drawing.Size(50, 26);
            this.JogPlus100_button.TabIndex = 4;
            this.JogPlus100_button.Text = "+100";
            this.JogPlus100_button.Click += new System.EventHandler(this.JogPlus100_button_Click);
            // 
            // JogPlus1000_button
            // 
            this.JogPlus1000_button.Location = new System.Drawing.Point(273, 8);
            this.JogPlus1000_button.Name = "JogPlus1000_button";
            this.JogPlus1000_button.Size = new System.Drawing.Size(50, 26);
            this.JogPlus1000_button.TabIndex = 5;
            this.JogPlus1000_button.Text = "+1000";
            this.JogPlus1000_button.Click += new System.EventHandler(this.JogPlus1000_button_Click);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 48);
            this.label1.Name = "label1";
            this.label1.TabIndex = 6;
            this.label1.Text = "Position :";
            // 
            // Position_label
            // 
            this.Position_label.AutoSize = true;
            this.Position_label.Location = new System.Drawing.Point(80, 48);
            this.Position_label.Name = "Position_label";
            this.Position_label.TabIndex = 7;
            // 
            // Target_textBox
            // 
            this.Target_textBox.Location = new System.Drawing.Point(8, 76);
            this.Target_textBox.Name = "Target_textBox";
            this.Target_textBox.Size = new System.Drawing.Size(100, 22);
            this.Target_textBox.TabIndex = 8;
            // 
            // GoTo_button
            // 
            this.GoTo_button.Location = new System.Drawing.Point(116, 74);
            this.GoTo_button.Name = "GoTo_button";
            this.GoTo_button.Size = new System.Drawing.Size(60, 26);
            this.GoTo_button.TabIndex = 9;
            this.GoTo_button.Text = "Go to";
            this.GoTo_button.Click += new System.EventHandler(this.GoTo_button_Click);
            // 
            // PosTimer
            // 
            this.PosTimer.Enabled = true;
            this.PosTimer.Interval = 500;
            this.PosTimer.Tick += new System.EventHandler(this.PosTimer_Tick);
            // 
            // FocuserJog
            // 
            this.ClientSize = new System.Drawing.Size(330, 110);
            this.Controls.Add(this.GoTo_button);
            this.Controls.Add(this.Target_textBox);
            this.Controls.Add(this.Position_label);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.JogPlus1000_button);
            this.Controls.Add(this.JogPlus100_button);
            this.Controls.Add(this.JogPlus10_button);
            this.Controls.Add(this.JogMinus10_button);
            this.Controls.Add(this.JogMinus100_button);
            this.Controls.Add(this.JogMinus1000_button);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Name = "FocuserJog";
            this.Text = "Focuser jog";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FocuserJog_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button JogMinus1000_button;
        private System.Windows.Forms.Button JogMinus100_button;
        private System.Windows.Forms.Button JogMinus10_button;
        private System.Windows.Forms.Button JogPlus10_button;
        private System.Windows.Forms.Button JogPlus100_button;
        private System.Windows.Forms.Button JogPlus1000_button;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label Position_label;
        private System.Windows.Forms.TextBox Target_textBox;
        private System.Windows.Forms.Button GoTo_button;
        public System.Windows.Forms.Timer PosTimer;
    }
}

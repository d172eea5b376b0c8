namespace SyreMex
{
    partial class MonitorWindow
    {
        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        ///  Clean up any resources being used.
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
        ///  Required method for Designer support - do not modify
        ///  the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.Port_textBox = new System.Windows.Forms.TextBox();
            this.Connect_Button = new System.Windows.Forms.Button();
            this.Disconnect_Button = new System.Windows.Forms.Button();
            this.Seeing_Label = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // Port_textBox
            // 
            this.Port_textBox.Location = new System.Drawing.Point(10, 10);
            this.Port_textBox.Name = "Port_textBox";
            this.Port_textBox.Size = new System.Drawing.Size(80, 22);
            this.Port_textBox.TabIndex = 0;
            this.Port_textBox.Text = "COM1";
            // 
            // Connect_Button
            // 
            this.Connect_Button.Location = new System.Drawing.Point(100, 8);
            this.Connect_Button.Name = "Connect_Button";
            this.Connect_Button.Size = new System.Drawing.Size(70, 25);
            this.Connect_Button.TabIndex = 1;
            this.Connect_Button.Text = "Connect";
            this.Connect_Button.UseVisualStyleBackColor = true;
            this.Connect_Button.Click += new System.EventHandler(this.Connect_Button_Click);
            // 
            // Disconnect_Button
            // 
            this.Disconnect_Button.Enabled = false;
            this.Disconnect_Button.Location = new System.Drawing.Point(175, 8);
            this.Disconnect_Button.Name = "Disconnect_Button";
            this.Disconnect_Button.Size = new System.Drawing.Size(75, 25);
            this.Disconnect_Button.TabIndex = 2;
            this.Disconnect_Button.Text = "Disconnect";
            this.Disconnect_Button.UseVisualStyleBackColor = true;
            this.Disconnect_Button.Click += new System.EventHandler(this.Disconnect_Button_Click);
            // 
            // Seeing_Label
            // 
            this.Seeing_Label.Font = new System.Drawing.Font(System.Drawing.FontFamily.GenericSansSerif, 14F);
            this.Seeing_Label.Location = new System.Drawing.Point(10, 50);
            this.Seeing_Label.Name = "Seeing_Label";
            this.Seeing_Label.Size = new System.Drawing.Size(240, 30);
            this.Seeing_Label.TabIndex = 3;
            this.Seeing_Label.Text = "Seeing : -";
            // 
            // MonitorWindow
            // 
            this.ClientSize = new System.Drawing.Size(260, 100);
            this.Controls.Add(this.Port_textBox);
            this.Controls.Add(this.Connect_Button);
            this.Controls.Add(this.Disconnect_Button);
            this.Controls.Add(this.Seeing_Label);
            this.Name = "MonitorWindow";
            this.Text = "SSM";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MonitorWindow_FormClosed);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox Port_textBox;
        private System.Windows.Forms.Button Connect_Button;
        private System.Windows.Forms.Button Disconnect_Button;
        private System.Windows.Forms.Label Seeing_Label;
    }
}

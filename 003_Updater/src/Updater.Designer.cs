namespace Updater
{
    partial class Updater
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Updater));
            this.Log_textBox = new System.Windows.Forms.TextBox();
            this.WhatIsNew_textBox = new System.Windows.Forms.TextBox();
            this.CloseButton_button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // Log_textBox
            // 
            this.Log_textBox.Location = new System.Drawing.Point(12, 12);
            this.Log_textBox.Multiline = true;
            this.Log_textBox.Name = "Log_textBox";
            this.Log_textBox.ReadOnly = true;
            this.Log_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.Log_textBox.Size = new System.Drawing.Size(260, 76);
            this.Log_textBox.TabIndex = 0;
            // 
            // WhatIsNew_textBox
            // 
            this.WhatIsNew_textBox.Location = new System.Drawing.Point(12, 94);
            this.WhatIsNew_textBox.Multiline = true;
            this.WhatIsNew_textBox.Name = "WhatIsNew_textBox";
            this.WhatIsNew_textBox.ReadOnly = true;
            this.WhatIsNew_textBox.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.WhatIsNew_textBox.Size = new System.Drawing.Size(260, 116);
            this.WhatIsNew_textBox.TabIndex = 1;
            // 
            // CloseButton_button
            // 
            this.CloseButton_button.Enabled = false;
            this.CloseButton_button.Location = new System.Drawing.Point(100, 227);
            this.CloseButton_button.Name = "CloseButton_button";
            this.CloseButton_button.Size = new System.Drawing.Size(75, 23);
            this.CloseButton_button.TabIndex = 2;
            this.CloseButton_button.Text = "Close";
            this.CloseButton_button.UseVisualStyleBackColor = true;
            this.CloseButton_button.Click += new System.EventHandler(this.CloseButton_button_Click);
            // 
            // Updater
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 262);
            this.Controls.Add(this.CloseButton_button);
            this.Controls.Add(this.WhatIsNew_textBox);
            this.Controls.Add(this.Log_textBox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Updater";
            this.Text = "MeldeVo x64 Updater";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox Log_textBox;
        private System.Windows.Forms.TextBox WhatIsNew_textBox;
        private System.Windows.Forms.Button CloseButton_button;
    }
}

namespace SyreMex
{
    partial class GetLicense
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GetLicense));
            this.label1 = new System.Windows.Forms.Label();
            this.CreateMail_button = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(27, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(288, 52);
            this.label1.TabIndex = 0;
            this.label1.Text = "Save button is not activated ?\r\nYou can require a license for your camera with this button.\r\nIt will create an email for us with your camera serial number. \r\nPlease connect your camera before.\r\n";
            // 
            // CreateMail_button
            // 
            this.CreateMail_button.Location = new System.Drawing.Point(131, 88);
            this.CreateMail_button.Name = "CreateMail_button";
            this.CreateMail_button.Size = new System.Drawing.Size(75, 23);
            this.CreateMail_button.TabIndex = 1;
            this.CreateMail_button.Text = "Create mail";
            this.CreateMail_button.UseVisualStyleBackColor = true;
            this.CreateMail_button.Click += new System.EventHandler(this.CreateMail_button_Click);
            // 
            // GetLicense
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(347, 123);
            this.Controls.Add(this.CreateMail_button);
            this.Controls.Add(this.label1);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "GetLicense";
            this.Text = "Get a license";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        public string Serial;
        private System.Windows.Forms.Button CreateMail_button;
    }
}

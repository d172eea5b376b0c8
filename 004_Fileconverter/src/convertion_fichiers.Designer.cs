namespace File_converter
{
    partial class convertion_fichiers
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
            this.Tiff_GroupBox = new System.Windows.Forms.GroupBox();
            this.Synch_GroupBox = new System.Windows.Forms.GroupBox();
            this.Pps_GroupBox = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.TiffSer_TextBox = new System.Windows.Forms.TextBox();
            this.TiffSer_Button = new System.Windows.Forms.Button();
            this.label2 = new System.Windows.Forms.Label();
            this.TiffFolder_TextBox = new System.Windows.Forms.TextBox();
            this.TiffFolder_Button = new System.Windows.Forms.Button();
            this.Tiff_Button = new System.Windows.Forms.Button();
            this.Tiff_ProgressBar = new System.Windows.Forms.ProgressBar();
            this.Tiff_Label = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.SynchLog_TextBox = new System.Windows.Forms.TextBox();
            this.SynchLog_Button = new System.Windows.Forms.Button();
            this.label4 = new System.Windows.Forms.Label();
            this.SynchSer_TextBox = new System.Windows.Forms.TextBox();
            this.SynchSer_Button = new System.Windows.Forms.Button();
            this.label5 = new System.Windows.Forms.Label();
            this.Tolerance_TextBox = new System.Windows.Forms.TextBox();
            this.Correction_CheckBox = new System.Windows.Forms.CheckBox();
            this.Synch_Button = new System.Windows.Forms.Button();
            this.Synch_Label = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.PpsSer_TextBox = new System.Windows.Forms.TextBox();
            this.PpsSer_Button = new System.Windows.Forms.Button();
            this.label7 = new System.Windows.Forms.Label();
            this.PpsLog_TextBox = new System.Windows.Forms.TextBox();
            this.PpsLog_Button = new System.Windows.Forms.Button();
            this.Pps_Button = new System.Windows.Forms.Button();
            this.Pps_Label = new System.Windows.Forms.Label();
            this.Tiff_GroupBox.SuspendLayout();
            this.Synch_GroupBox.SuspendLayout();
            this.Pps_GroupBox.SuspendLayout();
            this.SuspendLayout();
            // 
            // Tiff_GroupBox
            // 
            this.Tiff_GroupBox.Controls.Add(this.label1);
            this.Tiff_GroupBox.Controls.Add(this.TiffSer_TextBox);
            this.Tiff_GroupBox.Controls.Add(this.TiffSer_Button);
            this.Tiff_GroupBox.Controls.Add(this.label2);
            this.Tiff_GroupBox.Controls.Add(this.TiffFolder_TextBox);
            this.Tiff_GroupBox.Controls.Add(this.TiffFolder_Button);
            this.Tiff_GroupBox.Controls.Add(this.Tiff_Button);
            this.Tiff_GroupBox.Controls.Add(this.Tiff_ProgressBar);
            this.Tiff_GroupBox.Controls.Add(this.Tiff_Label);
            this.Tiff_GroupBox.Location = new System.Drawing.Point(8, 8);
            this.Tiff_GroupBox.Name = "Tiff_GroupBox";
            this.Tiff_GroupBox.Size = new System.Drawing.Size(544, 112);
            this.Tiff_GroupBox.TabIndex = 0;
            this.Tiff_GroupBox.TabStop = false;
            this.Tiff_GroupBox.Text = "Conversion SER -> TIFF";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(10, 23);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(60, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Fichier SER";
            // 
            // TiffSer_TextBox
            // 
            this.TiffSer_TextBox.Location = new System.Drawing.Point(110, 20);
            this.TiffSer_TextBox.Name = "TiffSer_TextBox";
            this.TiffSer_TextBox.Size = new System.Drawing.Size(380, 20);
            this.TiffSer_TextBox.TabIndex = 1;
            // 
            // TiffSer_Button
            // 
            this.TiffSer_Button.Location = new System.Drawing.Point(498, 19);
            this.TiffSer_Button.Name = "TiffSer_Button";
            this.TiffSer_Button.Size = new System.Drawing.Size(34, 22);
            this.TiffSer_Button.TabIndex = 2;
            this.TiffSer_Button.Text = "...";
            this.TiffSer_Button.UseVisualStyleBackColor = true;
            this.TiffSer_Button.Click += new System.EventHandler(this.TiffSer_Button_Click);
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(10, 51);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(60, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Dossier TIFF";
            // 
            // TiffFolder_TextBox
            // 
            this.TiffFolder_TextBox.Location = new System.Drawing.Point(110, 48);
            this.TiffFolder_TextBox.Name = "TiffFolder_TextBox";
            this.TiffFolder_TextBox.Size = new System.Drawing.Size(380, 20);
            this.TiffFolder_TextBox.TabIndex = 4;
            // 
            // TiffFolder_Button
            // 
            this.TiffFolder_Button.Location = new System.Drawing.Point(498, 47);
            this.TiffFolder_Button.Name = "TiffFolder_Button";
            this.TiffFolder_Button.Size = new System.Drawing.Size(34, 22);
            this.TiffFolder_Button.TabIndex = 5;
            this.TiffFolder_Button.Text = "...";
            this.TiffFolder_Button.UseVisualStyleBackColor = true;
            this.TiffFolder_Button.Click += new System.EventHandler(this.TiffFolder_Button_Click);
            // 
            // Tiff_Button
            // 
            this.Tiff_Button.Location = new System.Drawing.Point(10, 78);
            this.Tiff_Button.Name = "Tiff_Button";
            this.Tiff_Button.Size = new System.Drawing.Size(100, 24);
            this.Tiff_Button.TabIndex = 6;
            this.Tiff_Button.Text = "Convertir";
            this.Tiff_Button.UseVisualStyleBackColor = true;
            this.Tiff_Button.Click += new System.EventHandler(this.Tiff_Button_Click);
            // 
            // Tiff_ProgressBar
            // 
            this.Tiff_ProgressBar.Location = new System.Drawing.Point(120, 80);
            this.Tiff_ProgressBar.Name = "Tiff_ProgressBar";
            this.Tiff_ProgressBar.Size = new System.Drawing.Size(200, 20);
            this.Tiff_ProgressBar.TabIndex = 7;
            // 
            // Tiff_Label
            // 
            this.Tiff_Label.Location = new System.Drawing.Point(330, 82);
            this.Tiff_Label.Name = "Tiff_Label";
            this.Tiff_Label.Size = new System.Drawing.Size(200, 16);
            this.Tiff_Label.TabIndex = 8;
            // 
            // Synch_GroupBox
            // 
            this.Synch_GroupBox.Controls.Add(this.label3);
            this.Synch_GroupBox.Controls.Add(this.SynchLog_TextBox);
            this.Synch_GroupBox.Controls.Add(this.SynchLog_Button);
            this.Synch_GroupBox.Controls.Add(this.label4);
            this.Synch_GroupBox.Controls.Add(this.SynchSer_TextBox);
            this.Synch_GroupBox.Controls.Add(this.SynchSer_Button);
            this.Synch_GroupBox.Controls.Add(this.label5);
            this.Synch_GroupBox.Controls.Add(this.Tolerance_TextBox);
            this.Synch_GroupBox.Controls.Add(this.Correction_CheckBox);
            this.Synch_GroupBox.Controls.Add(this.Synch_Button);
            this.Synch_GroupBox.Controls.Add(this.Synch_Label);
            this.Synch_GroupBox.Location = new System.Drawing.Point(8, 126);
            this.Synch_GroupBox.Name = "Synch_GroupBox";
            this.Synch_GroupBox.Size = new System.Drawing.Size(544, 140);
            this.Synch_GroupBox.TabIndex = 1;
            this.Synch_GroupBox.TabStop = false;
            this.Synch_GroupBox.Text = "Synchronisation TimeBox GPS -> FITS";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(10, 23);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(60, 13);
            this.label3.TabIndex = 0;
            this.label3.Text = "Log TimeBox";
            // 
            // SynchLog_TextBox
            // 
            this.SynchLog_TextBox.Location = new System.Drawing.Point(110, 20);
            this.SynchLog_TextBox.Name = "SynchLog_TextBox";
            this.SynchLog_TextBox.Size = new System.Drawing.Size(380, 20);
            this.SynchLog_TextBox.TabIndex = 1;
            // 
            // SynchLog_Button
            // 
            this.SynchLog_Button.Location = new System.Drawing.Point(498, 19);
            this.SynchLog_Button.Name = "SynchLog_Button";
            this.SynchLog_Button.Size = new System.Drawing.Size(34, 22);
            this.SynchLog_Button.TabIndex = 2;
            this.SynchLog_Button.Text = "...";
            this.SynchLog_Button.UseVisualStyleBackColor = true;
            this.SynchLog_Button.Click += new System.EventHandler(this.SynchLog_Button_Click);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(10, 51);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(60, 13);
            this.label4.TabIndex = 3;
            this.label4.Text = "Fichier SER";
            // 
            // SynchSer_TextBox
            // 
            this.SynchSer_TextBox.Location = new System.Drawing.Point(110, 48);
            this.SynchSer_TextBox.Name = "SynchSer_TextBox";
            this.SynchSer_TextBox.Size = new System.Drawing.Size(380, 20);
            this.SynchSer_TextBox.TabIndex = 4;
            // 
            // SynchSer_Button
            // 
            this.SynchSer_Button.Location = new System.Drawing.Point(498, 47);
            this.SynchSer_Button.Name = "SynchSer_Button";
            this.SynchSer_Button.Size = new System.Drawing.Size(34, 22);
            this.SynchSer_Button.TabIndex = 5;
            this.SynchSer_Button.Text = "...";
            this.SynchSer_Button.UseVisualStyleBackColor = true;
            this.SynchSer_Button.Click += new System.EventHandler(this.SynchSer_Button_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(10, 79);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(74, 13);
            this.label5.TabIndex = 6;
            this.label5.Text = "Tolérance (%)";
            // 
            // Tolerance_TextBox
            // 
            this.Tolerance_TextBox.Location = new System.Drawing.Point(110, 76);
            this.Tolerance_TextBox.Name = "Tolerance_TextBox";
            this.Tolerance_TextBox.Size = new System.Drawing.Size(50, 20);
            this.Tolerance_TextBox.TabIndex = 7;
            this.Tolerance_TextBox.Text = "40";
            // 
            // Correction_CheckBox
            // 
            this.Correction_CheckBox.AutoSize = true;
            this.Correction_CheckBox.Checked = true;
            this.Correction_CheckBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.Correction_CheckBox.Location = new System.Drawing.Point(180, 76);
            this.Correction_CheckBox.Name = "Correction_CheckBox";
            this.Correction_CheckBox.Size = new System.Drawing.Size(280, 17);
            this.Correction_CheckBox.TabIndex = 8;
            this.Correction_CheckBox.Text = "Correction du délai de déclenchement (trigger delay)";
            this.Correction_CheckBox.UseVisualStyleBackColor = true;
            // 
            // Synch_Button
            // 
            this.Synch_Button.Location = new System.Drawing.Point(10, 106);
            this.Synch_Button.Name = "Synch_Button";
            this.Synch_Button.Size = new System.Drawing.Size(100, 24);
            this.Synch_Button.TabIndex = 9;
            this.Synch_Button.Text = "Synchroniser";
            this.Synch_Button.UseVisualStyleBackColor = true;
            this.Synch_Button.Click += new System.EventHandler(this.Synch_Button_Click);
            // 
            // Synch_Label
            // 
            this.Synch_Label.Location = new System.Drawing.Point(120, 110);
            this.Synch_Label.Name = "Synch_Label";
            this.Synch_Label.Size = new System.Drawing.Size(410, 16);
            this.Synch_Label.TabIndex = 10;
            // 
            // Pps_GroupBox
            // 
            this.Pps_GroupBox.Controls.Add(this.label6);
            this.Pps_GroupBox.Controls.Add(this.PpsSer_TextBox);
            this.Pps_GroupBox.Controls.Add(this.PpsSer_Button);
            this.Pps_GroupBox.Controls.Add(this.label7);
            this.Pps_GroupBox.Controls.Add(this.PpsLog_TextBox);
            this.Pps_GroupBox.Controls.Add(this.PpsLog_Button);
            this.Pps_GroupBox.Controls.Add(this.Pps_Button);
            this.Pps_GroupBox.Controls.Add(this.Pps_Label);
            this.Pps_GroupBox.Location = new System.Drawing.Point(8, 272);
            this.Pps_GroupBox.Name = "Pps_GroupBox";
            this.Pps_GroupBox.Size = new System.Drawing.Size(544, 112);
            this.Pps_GroupBox.TabIndex = 2;
            this.Pps_GroupBox.TabStop = false;
            this.Pps_GroupBox.Text = "Resynchronisation PPS (DCD)";
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(10, 23);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(60, 13);
            this.label6.TabIndex = 0;
            this.label6.Text = "Fichier SER";
            // 
            // PpsSer_TextBox
            // 
            this.PpsSer_TextBox.Location = new System.Drawing.Point(110, 20);
            this.PpsSer_TextBox.Name = "PpsSer_TextBox";
            this.PpsSer_TextBox.Size = new System.Drawing.Size(380, 20);
            this.PpsSer_TextBox.TabIndex = 1;
            // 
            // PpsSer_Button
            // 
            this.PpsSer_Button.Location = new System.Drawing.Point(498, 19);
            this.PpsSer_Button.Name = "PpsSer_Button";
            this.PpsSer_Button.Size = new System.Drawing.Size(34, 22);
            this.PpsSer_Button.TabIndex = 2;
            this.PpsSer_Button.Text = "...";
            this.PpsSer_Button.UseVisualStyleBackColor = true;
            this.PpsSer_Button.Click += new System.EventHandler(this.PpsSer_Button_Click);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(10, 51);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(60, 13);
            this.label7.TabIndex = 3;
            this.label7.Text = "Log PPS";
            // 
            // PpsLog_TextBox
            // 
            this.PpsLog_TextBox.Location = new System.Drawing.Point(110, 48);
            this.PpsLog_TextBox.Name = "PpsLog_TextBox";
            this.PpsLog_TextBox.Size = new System.Drawing.Size(380, 20);
            this.PpsLog_TextBox.TabIndex = 4;
            // 
            // PpsLog_Button
            // 
            this.PpsLog_Button.Location = new System.Drawing.Point(498, 47);
            this.PpsLog_Button.Name = "PpsLog_Button";
            this.PpsLog_Button.Size = new System.Drawing.Size(34, 22);
            this.PpsLog_Button.TabIndex = 5;
            this.PpsLog_Button.Text = "...";
            this.PpsLog_Button.UseVisualStyleBackColor = true;
            this.PpsLog_Button.Click += new System.EventHandler(this.PpsLog_Button_Click);
            // 
            // Pps_Button
            // 
            this.Pps_Button.Location = new System.Drawing.Point(10, 78);
            this.Pps_Button.Name = "Pps_Button";
            this.Pps_Button.Size = new System.Drawing.Size(100, 24);
            this.Pps_Button.TabIndex = 6;
            this.Pps_Button.Text = "Resync";
            this.Pps_Button.UseVisualStyleBackColor = true;
            this.Pps_Button.Click += new System.EventHandler(this.Pps_Button_Click);
            // 
            // Pps_Label
            // 
            this.Pps_Label.Location = new System.Drawing.Point(120, 82);
            this.Pps_Label.Name = "Pps_Label";
            this.Pps_Label.Size = new System.Drawing.Size(410, 16);
            this.Pps_Label.TabIndex = 7;
            // 
            // convertion_fichiers
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(560, 392);
            this.Controls.Add(this.Pps_GroupBox);
            this.Controls.Add(this.Synch_GroupBox);
            this.Controls.Add(this.Tiff_GroupBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "convertion_fichiers";
            this.Text = "Conversion de fichiers";
            this.Load += new System.EventHandler(this.convertion_fichiers_Load);
            this.Tiff_GroupBox.ResumeLayout(false);
            this.Tiff_GroupBox.PerformLayout();
            this.Synch_GroupBox.ResumeLayout(false);
            this.Synch_GroupBox.PerformLayout();
            this.Pps_GroupBox.ResumeLayout(false);
            this.Pps_GroupBox.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.GroupBox Tiff_GroupBox;
        private System.Windows.Forms.GroupBox Synch_GroupBox;
        private System.Windows.Forms.GroupBox Pps_GroupBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox TiffSer_TextBox;
        private System.Windows.Forms.Button TiffSer_Button;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.TextBox TiffFolder_TextBox;
        private System.Windows.Forms.Button TiffFolder_Button;
        private System.Windows.Forms.Button Tiff_Button;
        private System.Windows.Forms.ProgressBar Tiff_ProgressBar;
        private System.Windows.Forms.Label Tiff_Label;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.TextBox SynchLog_TextBox;
        private System.Windows.Forms.Button SynchLog_Button;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.TextBox SynchSer_TextBox;
        private System.Windows.Forms.Button SynchSer_Button;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.TextBox Tolerance_TextBox;
        private System.Windows.Forms.CheckBox Correction_CheckBox;
        private System.Windows.Forms.Button Synch_Button;
        private System.Windows.Forms.Label Synch_Label;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.TextBox PpsSer_TextBox;
        private System.Windows.Forms.Button PpsSer_Button;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.TextBox PpsLog_TextBox;
        private System.Windows.Forms.Button PpsLog_Button;
        private System.Windows.Forms.Button Pps_Button;
        private System.Windows.Forms.Label Pps_Label;
    }
}

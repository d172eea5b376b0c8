namespace SyreMex
{
    partial class PhaseCorrGuiding_Window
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
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.Reference_pictureBox = new System.Windows.Forms.PictureBox();
            this.ActualImage_pictureBox = new System.Windows.Forms.PictureBox();
            this.label3 = new System.Windows.Forms.Label();
            this.DeltaX_label = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.DeltaY_label = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.Reference_pictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.ActualImage_pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(8, 4);
            this.label1.Name = "label1";
            this.label1.TabIndex = 0;
            this.label1.Text = "Reference";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(272, 4);
            this.label2.Name = "label2";
            this.label2.TabIndex = 1;
            this.label2.Text = "Current image";
            // 
            // Reference_pictureBox
            // 
            this.Reference_pictureBox.BackColor = System.Drawing.Color.Black;
            this.Reference_pictureBox.Location = new System.Drawing.Point(8, 24);
            this.Reference_pictureBox.Name = "Reference_pictureBox";
            this.Reference_pictureBox.Size = new System.Drawing.Size(256, 256);
            this.Reference_pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.Reference_pictureBox.TabIndex = 2;
            this.Reference_pictureBox.TabStop = false;
            // 
            // ActualImage_pictureBox
            // 
            this.ActualImage_pictureBox.BackColor = System.Drawing.Color.Black;
            this.ActualImage_pictureBox.Location = new System.Drawing.Point(272, 24);
            this.ActualImage_pictureBox.Name = "ActualImage_pictureBox";
            this.ActualImage_pictureBox.Size = new System.Drawing.Size(256, 256);
            this.ActualImage_pictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.ActualImage_pictureBox.TabIndex = 3;
            this.ActualImage_pictureBox.TabStop = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(8, 290);
            this.label3.Name = "label3";
            this.label3.TabIndex = 4;
            this.label3.Text = "Delta X :";
            // 
            // DeltaX_label
            // 
            this.DeltaX_label.AutoSize = true;
            this.DeltaX_label.Location = new System.Drawing.Point(70, 290);
            this.DeltaX_label.Name = "DeltaX_label";
            this.DeltaX_label.TabIndex = 5;
            this.DeltaX_label.Text = "0";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(272, 290);
            this.label4.Name = "label4";
            this.label4.TabIndex = 6;
            this.label4.Text = "Delta Y :";
            // 
            // DeltaY_label
            // 
            this.DeltaY_label.AutoSize = true;
            this.DeltaY_label.Location = new System.Drawing.Point(334, 290);
            this.DeltaY_label.Name = "DeltaY_label";
            this.DeltaY_label.TabIndex = 7;
            this.DeltaY_label.Text = "0";
            // 
            // PhaseCorrGuiding_Window
            // 
            this.ClientSize = new System.Drawing.Size(532, 320);
            this.Controls.Add(this.DeltaY_label);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.DeltaX_label);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.ActualImage_pictureBox);
            this.Controls.Add(this.Reference_pictureBox);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Name = "PhaseCorrGuiding_Window";
            this.Text = "Guiding - phase correlation";
            ((System.ComponentModel.ISupportInitialize)(this.Reference_pictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.ActualImage_pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        public System.Windows.Forms.PictureBox Reference_pictureBox;
        public System.Windows.Forms.PictureBox ActualImage_pictureBox;
        private System.Windows.Forms.Label label3;
        public System.Windows.Forms.Label DeltaX_label;
        private System.Windows.Forms.Label label4;
        public System.Windows.Forms.Label DeltaY_label;
    }
}

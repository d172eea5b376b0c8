namespace SyreMex
{
    partial class FPS_Repartition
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FPS_Repartition));
            this.FPS_pictureBox = new System.Windows.Forms.PictureBox();
            this.label1 = new System.Windows.Forms.Label();
            this.MaxFPS_Label = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.FPSLost_Label = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.FPS_pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // FPS_pictureBox
            // 
            this.FPS_pictureBox.Location = new System.Drawing.Point(12, 12);
            this.FPS_pictureBox.Name = "FPS_pictureBox";
            this.FPS_pictureBox.Size = new System.Drawing.Size(400, 100);
            this.FPS_pictureBox.TabIndex = 0;
            this.FPS_pictureBox.TabStop = false;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(56, 115);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(50, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Max FPS";
            // 
            // MaxFPS_Label
            // 
            this.MaxFPS_Label.AutoSize = true;
            this.MaxFPS_Label.Location = new System.Drawing.Point(112, 115);
            this.MaxFPS_Label.Name = "MaxFPS_Label";
            this.MaxFPS_Label.Size = new System.Drawing.Size(10, 13);
            this.MaxFPS_Label.TabIndex = 2;
            this.MaxFPS_Label.Text = ".";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(157, 115);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(139, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "Frame lost per second max :";
            // 
            // FPSLost_Label
            // 
            this.FPSLost_Label.AutoSize = true;
            this.FPSLost_Label.Location = new System.Drawing.Point(293, 115);
            this.FPSLost_Label.Name = "FPSLost_Label";
            this.FPSLost_Label.Size = new System.Drawing.Size(35, 13);
            this.FPSLost_Label.TabIndex = 4;
            this.FPSLost_Label.Text = "label3";
            // 
            // FPS_Repartition
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(425, 134);
            this.Controls.Add(this.FPSLost_Label);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.MaxFPS_Label);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.FPS_pictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "FPS_Repartition";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "FPS graph";
            ((System.ComponentModel.ISupportInitialize)(this.FPS_pictureBox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox FPS_pictureBox;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label MaxFPS_Label;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label FPSLost_Label;
    }
}

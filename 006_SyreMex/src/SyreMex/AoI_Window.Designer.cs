namespace SyreMex
{
    partial class AoI_Window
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AoI_Window));
            this.label1 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.AoI_Button = new System.Windows.Forms.Button();
            this.TAOI_Button = new System.Windows.Forms.Button();
            this.Cancel_button = new System.Windows.Forms.Button();
            this.SensorLayout_Picturebox = new System.Windows.Forms.PictureBox();
            this.label5 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.SensorSize_Label = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.Binning_Label = new System.Windows.Forms.Label();
            this.OffsetX_Label = new System.Windows.Forms.TextBox();
            this.OffsetY_Label = new System.Windows.Forms.TextBox();
            this.Width_Label = new System.Windows.Forms.TextBox();
            this.Height_Label = new System.Windows.Forms.TextBox();
            this.label8 = new System.Windows.Forms.Label();
            this.label9 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.SensorLayout_Picturebox)).BeginInit();
            this.SuspendLayout();
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // AoI_Button
            // 
            resources.ApplyResources(this.AoI_Button, "AoI_Button");
            this.AoI_Button.Name = "AoI_Button";
            this.AoI_Button.UseVisualStyleBackColor = true;
            this.AoI_Button.Click += new System.EventHandler(this.AoI_Button_Click);
            // 
            // TAOI_Button
            // 
            resources.ApplyResources(this.TAOI_Button, "TAOI_Button");
            this.TAOI_Button.Name = "TAOI_Button";
            this.TAOI_Button.UseVisualStyleBackColor = true;
            this.TAOI_Button.Click += new System.EventHandler(this.TAOI_Button_Click);
            // 
            // Cancel_button
            // 
            resources.ApplyResources(this.Cancel_button, "Cancel_button");
            this.Cancel_button.Name = "Cancel_button";
            this.Cancel_button.UseVisualStyleBackColor = true;
            this.Cancel_button.Click += new System.EventHandler(this.Cancel_button_Click);
            // 
            // SensorLayout_Picturebox
            // 
            resources.ApplyResources(this.SensorLayout_Picturebox, "SensorLayout_Picturebox");
            this.SensorLayout_Picturebox.Name = "SensorLayout_Picturebox";
            this.SensorLayout_Picturebox.TabStop = false;
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // SensorSize_Label
            // 
            resources.ApplyResources(this.SensorSize_Label, "SensorSize_Label");
            this.SensorSize_Label.Name = "SensorSize_Label";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // Binning_Label
            // 
            resources.ApplyResources(this.Binning_Label, "Binning_Label");
            this.Binning_Label.Name = "Binning_Label";
            // 
            // OffsetX_Label
            // 
            resources.ApplyResources(this.OffsetX_Label, "OffsetX_Label");
            this.OffsetX_Label.Name = "OffsetX_Label";
            this.OffsetX_Label.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OffsetX_Label_KeyPress);
            this.OffsetX_Label.LostFocus += new System.EventHandler(this.OffsetX_Label_LostFocus);
            // 
            // OffsetY_Label
            // 
            resources.ApplyResources(this.OffsetY_Label, "OffsetY_Label");
            this.OffsetY_Label.Name = "OffsetY_Label";
            this.OffsetY_Label.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OffsetY_Label_KeyPress);
            this.OffsetY_Label.LostFocus += new System.EventHandler(this.OffsetY_Label_LostFocus);
            // 
            // Width_Label
            // 
            resources.ApplyResources(this.Width_Label, "Width_Label");
            this.Width_Label.Name = "Width_Label";
            this.Width_Label.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Width_Label_KeyPress);
            this.Width_Label.LostFocus += new System.EventHandler(this.Width_Label_LostFocus);
            // 
            // Height_Label
            // 
            resources.ApplyResources(this.Height_Label, "Height_Label");
            this.Height_Label.Name = "Height_Label";
            this.Height_Label.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.Height_Label_KeyPress);
            this.Height_Label.LostFocus += new System.EventHandler(this.Height_Label_LostFocus);
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.Name = "label8";
            // 
            // label9
            // 
            resources.ApplyResources(this.label9, "label9");
            this.label9.Name = "label9";
            // 
            // AoI_Window
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.ControlBox = false;
            this.Controls.Add(this.label9);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.Height_Label);
            this.Controls.Add(this.Width_Label);
            this.Controls.Add(this.OffsetY_Label);
            this.Controls.Add(this.OffsetX_Label);
            this.Controls.Add(this.Binning_Label);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.SensorSize_Label);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.SensorLayout_Picturebox);
            this.Controls.Add(this.Cancel_button);
            this.Controls.Add(this.TAOI_Button);
            this.Controls.Add(this.AoI_Button);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AoI_Window";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Shown += new System.EventHandler(this.AoI_Window_Shown);
            ((System.ComponentModel.ISupportInitialize)(this.SensorLayout_Picturebox)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Button AoI_Button;
        private System.Windows.Forms.Button TAOI_Button;
        private System.Windows.Forms.Button Cancel_button;
        private System.Windows.Forms.PictureBox SensorLayout_Picturebox;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label SensorSize_Label;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label Binning_Label;
        private System.Windows.Forms.TextBox OffsetX_Label;
        private System.Windows.Forms.TextBox OffsetY_Label;
        private System.Windows.Forms.TextBox Width_Label;
        private System.Windows.Forms.TextBox Height_Label;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Label label9;
    }
}

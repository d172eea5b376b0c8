namespace WindowsFormsApplication1
{
    partial class Main
    {
        /// <summary>
        /// Variable nécessaire au concepteur.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Nettoyage des ressources utilisées.
        /// </summary>
        /// <param name="disposing">true si les ressources managées doivent être supprimées ; sinon, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Code généré par le Concepteur Windows Form

        /// <summary>
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Main));
            this.Camera_groupbox = new System.Windows.Forms.GroupBox();
            this.ZWO_radioButton = new System.Windows.Forms.RadioButton();
            this.PGR_Radio = new System.Windows.Forms.RadioButton();
            this.Raptor_radioButton = new System.Windows.Forms.RadioButton();
            this.Zallevel_Radio = new System.Windows.Forms.RadioButton();
            this.TIS_Radio = new System.Windows.Forms.RadioButton();
            this.IDS_Radio = new System.Windows.Forms.RadioButton();
            this.AVT_Radio = new System.Windows.Forms.RadioButton();
            this.Basler_Radio = new System.Windows.Forms.RadioButton();
            this.label1 = new System.Windows.Forms.Label();
            this.Save_Button = new System.Windows.Forms.Button();
            this.QHY_radioButton = new System.Windows.Forms.RadioButton();
            this.Camera_groupbox.SuspendLayout();
            this.SuspendLayout();
            // 
            // Camera_groupbox
            // 
            this.Camera_groupbox.Controls.Add(this.QHY_radioButton);
            this.Camera_groupbox.Controls.Add(this.ZWO_radioButton);
            this.Camera_groupbox.Controls.Add(this.PGR_Radio);
            this.Camera_groupbox.Controls.Add(this.Raptor_radioButton);
            this.Camera_groupbox.Controls.Add(this.Zallevel_Radio);
            this.Camera_groupbox.Controls.Add(this.TIS_Radio);
            this.Camera_groupbox.Controls.Add(this.IDS_Radio);
            this.Camera_groupbox.Controls.Add(this.AVT_Radio);
            this.Camera_groupbox.Controls.Add(this.Basler_Radio);
            this.Camera_groupbox.Location = new System.Drawing.Point(18, 35);
            this.Camera_groupbox.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Camera_groupbox.Name = "Camera_groupbox";
            this.Camera_groupbox.Padding = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Camera_groupbox.Size = new System.Drawing.Size(412, 359);
            this.Camera_groupbox.TabIndex = 0;
            this.Camera_groupbox.TabStop = false;
            this.Camera_groupbox.Text = "Camera supplier";
            // 
            // ZWO_radioButton
            // 
            this.ZWO_radioButton.AutoSize = true;
            this.ZWO_radioButton.Location = new System.Drawing.Point(22, 306);
            this.ZWO_radioButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.ZWO_radioButton.Name = "ZWO_radioButton";
            this.ZWO_radioButton.Size = new System.Drawing.Size(144, 24);
            this.ZWO_radioButton.TabIndex = 9;
            this.ZWO_radioButton.TabStop = true;
            this.ZWO_radioButton.Text = "ZWO Asi USB3";
            this.ZWO_radioButton.UseVisualStyleBackColor = true;
            // 
            // PGR_Radio
            // 
            this.PGR_Radio.AutoSize = true;
            this.PGR_Radio.Location = new System.Drawing.Point(22, 273);
            this.PGR_Radio.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.PGR_Radio.Name = "PGR_Radio";
            this.PGR_Radio.Size = new System.Drawing.Size(186, 24);
            this.PGR_Radio.TabIndex = 8;
            this.PGR_Radio.TabStop = true;
            this.PGR_Radio.Text = "Pointgrey USB / GigE";
            this.PGR_Radio.UseVisualStyleBackColor = true;
            // 
            // Raptor_radioButton
            // 
            this.Raptor_radioButton.AutoSize = true;
            this.Raptor_radioButton.Location = new System.Drawing.Point(22, 203);
            this.Raptor_radioButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Raptor_radioButton.Name = "Raptor_radioButton";
            this.Raptor_radioButton.Size = new System.Drawing.Size(305, 24);
            this.Raptor_radioButton.TabIndex = 7;
            this.Raptor_radioButton.TabStop = true;
            this.Raptor_radioButton.Text = "Raptor Photonics + Epix / Camera Link";
            this.Raptor_radioButton.UseVisualStyleBackColor = true;
            // 
            // Zallevel_Radio
            // 
            this.Zallevel_Radio.AutoSize = true;
            this.Zallevel_Radio.Location = new System.Drawing.Point(22, 29);
            this.Zallevel_Radio.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Zallevel_Radio.Name = "Zallevel_Radio";
            this.Zallevel_Radio.Size = new System.Drawing.Size(189, 24);
            this.Zallevel_Radio.TabIndex = 6;
            this.Zallevel_Radio.TabStop = true;
            this.Zallevel_Radio.Text = "WelmeLio Neo/Zyla";
            this.Zallevel_Radio.UseVisualStyleBackColor = true;
            // 
            // TIS_Radio
            // 
            this.TIS_Radio.AutoSize = true;
            this.TIS_Radio.Location = new System.Drawing.Point(22, 239);
            this.TIS_Radio.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.TIS_Radio.Name = "TIS_Radio";
            this.TIS_Radio.Size = new System.Drawing.Size(304, 24);
            this.TIS_Radio.TabIndex = 5;
            this.TIS_Radio.TabStop = true;
            this.TIS_Radio.Text = "The Imaging Source - Celestron Skyris";
            this.TIS_Radio.UseVisualStyleBackColor = true;
            // 
            // IDS_Radio
            // 
            this.IDS_Radio.AutoSize = true;
            this.IDS_Radio.Location = new System.Drawing.Point(22, 135);
            this.IDS_Radio.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.IDS_Radio.Name = "IDS_Radio";
            this.IDS_Radio.Size = new System.Drawing.Size(270, 24);
            this.IDS_Radio.TabIndex = 3;
            this.IDS_Radio.Text = "IDS uEye USB / GigE uEye driver";
            this.IDS_Radio.UseVisualStyleBackColor = true;
            // 
            // AVT_Radio
            // 
            this.AVT_Radio.AutoSize = true;
            this.AVT_Radio.Location = new System.Drawing.Point(22, 65);
            this.AVT_Radio.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.AVT_Radio.Name = "AVT_Radio";
            this.AVT_Radio.Size = new System.Drawing.Size(327, 24);
            this.AVT_Radio.TabIndex = 2;
            this.AVT_Radio.Text = "AVT/Prosilica IEEE1394 / GigE UNI driver";
            this.AVT_Radio.UseVisualStyleBackColor = true;
            // 
            // Basler_Radio
            // 
            this.Basler_Radio.AutoSize = true;
            this.Basler_Radio.Checked = true;
            this.Basler_Radio.Location = new System.Drawing.Point(22, 100);
            this.Basler_Radio.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Basler_Radio.Name = "Basler_Radio";
            this.Basler_Radio.Size = new System.Drawing.Size(360, 24);
            this.Basler_Radio.TabIndex = 1;
            this.Basler_Radio.TabStop = true;
            this.Basler_Radio.Text = "Basler IEEE1394 / GigE / USB3 with Pylon 3/4";
            this.Basler_Radio.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(26, 399);
            this.label1.Margin = new System.Windows.Forms.Padding(4, 0, 4, 0);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(351, 40);
            this.label1.TabIndex = 0;
            this.label1.Text = "Choose one of the SDK installed on this PC. \r\nYou can change within the applicat" +
    "ion afterward.\r\n";
            // 
            // Save_Button
            // 
            this.Save_Button.Location = new System.Drawing.Point(170, 443);
            this.Save_Button.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Save_Button.Name = "Save_Button";
            this.Save_Button.Size = new System.Drawing.Size(112, 35);
            this.Save_Button.TabIndex = 4;
            this.Save_Button.Text = "Save";
            this.Save_Button.UseVisualStyleBackColor = true;
            this.Save_Button.Click += new System.EventHandler(this.Save_Button_Click);
            // 
            // QHY_radioButton
            // 
            this.QHY_radioButton.AutoSize = true;
            this.QHY_radioButton.Location = new System.Drawing.Point(22, 169);
            this.QHY_radioButton.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.QHY_radioButton.Name = "QHY_radioButton";
            this.QHY_radioButton.Size = new System.Drawing.Size(116, 24);
            this.QHY_radioButton.TabIndex = 10;
            this.QHY_radioButton.Text = "QHY USB3";
            this.QHY_radioButton.UseVisualStyleBackColor = true;
            // 
            // Main
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(448, 512);
            this.Controls.Add(this.Save_Button);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.Camera_groupbox);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.Name = "Main";
            this.Text = "MeldeVo Camera Selector";
            this.Camera_groupbox.ResumeLayout(false);
            this.Camera_groupbox.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox Camera_groupbox;
        private System.Windows.Forms.RadioButton IDS_Radio;
        private System.Windows.Forms.RadioButton AVT_Radio;
        private System.Windows.Forms.RadioButton Basler_Radio;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button Save_Button;
        private System.Windows.Forms.RadioButton TIS_Radio;
        private System.Windows.Forms.RadioButton Zallevel_Radio;
        private System.Windows.Forms.RadioButton Raptor_radioButton;
        private System.Windows.Forms.RadioButton PGR_Radio;
        private System.Windows.Forms.RadioButton ZWO_radioButton;
        private System.Windows.Forms.RadioButton QHY_radioButton;
    }
}

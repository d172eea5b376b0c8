namespace SyreMex
{
    partial class CameraOptions
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CameraOptions));
            this.Apply_button = new System.Windows.Forms.Button();
            this.Cancel_button = new System.Windows.Forms.Button();
            this.Cooling_checkBox = new System.Windows.Forms.CheckBox();
            this.TargetTemp_Combo = new System.Windows.Forms.ComboBox();
            this.Target_label = new System.Windows.Forms.Label();
            this.Deepcooling_checkBox = new System.Windows.Forms.CheckBox();
            this.NUC_label = new System.Windows.Forms.Label();
            this.NUC_comboBox = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // Apply_button
            // 
            this.Apply_button.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.Apply_button.Location = new System.Drawing.Point(26, 128);
            this.Apply_button.Name = "Apply_button";
            this.Apply_button.Size = new System.Drawing.Size(75, 23);
            this.Apply_button.TabIndex = 0;
            this.Apply_button.Text = "Apply";
            this.Apply_button.UseVisualStyleBackColor = true;
            this.Apply_button.Click += new System.EventHandler(this.Apply_button_Click);
            // 
            // Cancel_button
            // 
            this.Cancel_button.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.Cancel_button.Location = new System.Drawing.Point(107, 128);
            this.Cancel_button.Name = "Cancel_button";
            this.Cancel_button.Size = new System.Drawing.Size(75, 23);
            this.Cancel_button.TabIndex = 1;
            this.Cancel_button.Text = "Cancel";
            this.Cancel_button.UseVisualStyleBackColor = true;
            // 
            // Cooling_checkBox
            // 
            this.Cooling_checkBox.AutoSize = true;
            this.Cooling_checkBox.Location = new System.Drawing.Point(12, 25);
            this.Cooling_checkBox.Name = "Cooling_checkBox";
            this.Cooling_checkBox.Size = new System.Drawing.Size(102, 17);
            this.Cooling_checkBox.TabIndex = 2;
            this.Cooling_checkBox.Text = "Activate cooling";
            this.Cooling_checkBox.UseVisualStyleBackColor = true;
            this.Cooling_checkBox.CheckedChanged += new System.EventHandler(this.Cooling_checkBox_CheckedChanged);
            // 
            // TargetTemp_Combo
            // 
            this.TargetTemp_Combo.FormattingEnabled = true;
            this.TargetTemp_Combo.Items.AddRange(new object[] {
            "20",
            "15",
            "10",
            "5",
            "0",
            "-5",
            "-10",
            "-15",
            "-20",
            "-25",
            "-30",
            "-35",
            "-40",
            "-45",
            "-50"});
            this.TargetTemp_Combo.Location = new System.Drawing.Point(79, 62);
            this.TargetTemp_Combo.Name = "TargetTemp_Combo";
            this.TargetTemp_Combo.Size = new System.Drawing.Size(121, 21);
            this.TargetTemp_Combo.TabIndex = 3;
            this.TargetTemp_Combo.SelectedIndexChanged += new System.EventHandler(this.TargetTemp_Combo_SelectedIndexChanged);
            // 
            // Target_label
            // 
            this.Target_label.AutoSize = true;
            this.Target_label.Location = new System.Drawing.Point(9, 65);
            this.Target_label.Name = "Target_label";
            this.Target_label.Size = new System.Drawing.Size(64, 13);
            this.Target_label.TabIndex = 4;
            this.Target_label.Text = "Target temp";
            // 
            // Deepcooling_checkBox
            // 
            this.Deepcooling_checkBox.AutoSize = true;
            this.Deepcooling_checkBox.Location = new System.Drawing.Point(12, 42);
            this.Deepcooling_checkBox.Name = "Deepcooling_checkBox";
            this.Deepcooling_checkBox.Size = new System.Drawing.Size(89, 17);
            this.Deepcooling_checkBox.TabIndex = 5;
            this.Deepcooling_checkBox.Text = "Deep cooling";
            this.Deepcooling_checkBox.UseVisualStyleBackColor = true;
            this.Deepcooling_checkBox.CheckedChanged += new System.EventHandler(this.Deepcooling_checkBox_CheckedChanged);
            // 
            // NUC_label
            // 
            this.NUC_label.AutoSize = true;
            this.NUC_label.Location = new System.Drawing.Point(9, 91);
            this.NUC_label.Name = "NUC_label";
            this.NUC_label.Size = new System.Drawing.Size(30, 13);
            this.NUC_label.TabIndex = 6;
            this.NUC_label.Text = "NUC";
            // 
            // NUC_comboBox
            // 
            this.NUC_comboBox.FormattingEnabled = true;
            this.NUC_comboBox.Items.AddRange(new object[] {
            "Normal",
            "Offset corrected",
            "Offset+Gain",
            "Offset+Gain+Dark"});
            this.NUC_comboBox.Location = new System.Drawing.Point(79, 88);
            this.NUC_comboBox.Name = "NUC_comboBox";
            this.NUC_comboBox.Size = new System.Drawing.Size(121, 21);
            this.NUC_comboBox.TabIndex = 7;
            this.NUC_comboBox.SelectedIndexChanged += new System.EventHandler(this.NUC_comboBox_SelectedIndexChanged);
            // 
            // CameraOptions
            // 
            this.AcceptButton = this.Apply_button;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.Cancel_button;
            this.ClientSize = new System.Drawing.Size(214, 163);
            this.ControlBox = false;
            this.Controls.Add(this.NUC_comboBox);
            this.Controls.Add(this.NUC_label);
            this.Controls.Add(this.Deepcooling_checkBox);
            this.Controls.Add(this.Target_label);
            this.Controls.Add(this.TargetTemp_Combo);
            this.Controls.Add(this.Cooling_checkBox);
            this.Controls.Add(this.Cancel_button);
            this.Controls.Add(this.Apply_button);
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "CameraOptions";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.Text = "Camera Settings";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button Apply_button;
        private System.Windows.Forms.Button Cancel_button;
        public System.Windows.Forms.CheckBox Cooling_checkBox;
        public System.Windows.Forms.ComboBox TargetTemp_Combo;
        public System.Windows.Forms.Label Target_label;
        public System.Windows.Forms.CheckBox Deepcooling_checkBox;
        public System.Windows.Forms.Label NUC_label;
        public System.Windows.Forms.ComboBox NUC_comboBox;
    }
}

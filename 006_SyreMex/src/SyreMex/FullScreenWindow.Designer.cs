namespace SyreMex
{
    partial class FullScreenWindow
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
            this.FullScreen_PictureBox = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.FullScreen_PictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // FullScreen_PictureBox
            // 
            this.FullScreen_PictureBox.BackColor = System.Drawing.Color.Black;
            this.FullScreen_PictureBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.FullScreen_PictureBox.Name = "FullScreen_PictureBox";
            this.FullScreen_PictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.StretchImage;
            this.FullScreen_PictureBox.TabIndex = 0;
            this.FullScreen_PictureBox.TabStop = false;
            this.FullScreen_PictureBox.DoubleClick += new System.EventHandler(this.FullScreen_PictureBox_DoubleClick);
            // 
            // FullScreenWindow
            // 
            this.BackColor = System.Drawing.Color.Black;
            this.Controls.Add(this.FullScreen_PictureBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "FullScreenWindow";
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.Text = "Full screen";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FullScreenWindow_KeyDown);
            ((System.ComponentModel.ISupportInitialize)(this.FullScreen_PictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion

        public System.Windows.Forms.PictureBox FullScreen_PictureBox;
    }
}

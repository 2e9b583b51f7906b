namespace TelsaTo.Forms.CallMonitor
{
    partial class MonitorLine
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

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblCaller = new System.Windows.Forms.Label();
            this.lblCalled = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // lblCaller
            // 
            this.lblCaller.AutoSize = true;
            this.lblCaller.Location = new System.Drawing.Point(23, 41);
            this.lblCaller.Name = "lblCaller";
            this.lblCaller.Size = new System.Drawing.Size(33, 13);
            this.lblCaller.TabIndex = 1;
            this.lblCaller.Text = "Caller";
            // 
            // lblCalled
            // 
            this.lblCalled.AutoSize = true;
            this.lblCalled.Location = new System.Drawing.Point(265, 41);
            this.lblCalled.Name = "lblCalled";
            this.lblCalled.Size = new System.Drawing.Size(36, 13);
            this.lblCalled.TabIndex = 2;
            this.lblCalled.Text = "Called";
            // 
            // pictureBox1
            // 
            this.pictureBox1.Image = global::TelsaTo.Properties.Resources.OnHoldCall;
            this.pictureBox1.Location = new System.Drawing.Point(98, 1);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(146, 83);
            this.pictureBox1.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // MonitorLine
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.lblCalled);
            this.Controls.Add(this.lblCaller);
            this.Controls.Add(this.pictureBox1);
            this.Name = "MonitorLine";
            this.Size = new System.Drawing.Size(353, 87);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.PictureBox pictureBox1;
        public System.Windows.Forms.Label lblCaller;
        public System.Windows.Forms.Label lblCalled;
    }
}

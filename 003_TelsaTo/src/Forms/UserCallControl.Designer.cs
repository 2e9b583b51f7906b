using System;
using System.Windows.Forms;

namespace TelsaTo.Forms
{
    public class UserCallControl : System.Windows.Forms.UserControl
    {
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        public System.Windows.Forms.Button callButton;
        private System.ComponentModel.IContainer components = null;
        public System.Windows.Forms.ContextMenuStrip cms;
        private System.Windows.Forms.ToolStripMenuItem callPhone1;
        private System.Windows.Forms.ToolStripMenuItem callPhone2;
        private System.Windows.Forms.ToolStripMenuItem callPhone3;

        public UserCallControl()
        {
            InitializeComponent();
        }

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
            this.components = new System.ComponentModel.Container();
            this.callButton = new System.Windows.Forms.Button();
            this.cms = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.callPhone1 = new System.Windows.Forms.ToolStripMenuItem();
            this.callPhone2 = new System.Windows.Forms.ToolStripMenuItem();
            this.callPhone3 = new System.Windows.Forms.ToolStripMenuItem();
            this.cms.SuspendLayout();
            this.SuspendLayout();
            // 
            // callButton
            //
            this.callButton.BackgroundImage = global::TelsaTo.Properties.Resources.outgoing_call;
            this.callButton.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.callButton.ContextMenuStrip = this.cms;
            this.callButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.callButton.Location = new System.Drawing.Point(4, 4);
            this.callButton.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.callButton.Name = "callButton";
            this.callButton.Size = new System.Drawing.Size(49, 44);
            this.callButton.TabIndex = 0;
            this.callButton.UseVisualStyleBackColor = true;
            // 
            // cms
            // 
            this.cms.ImageScalingSize = new System.Drawing.Size(20, 20);
            this.cms.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.callPhone1,
            this.callPhone2,
            this.callPhone3});
            this.cms.Name = "cms";
            this.cms.Size = new System.Drawing.Size(211, 104);
            // 
            // callPhone1
            // 
            this.callPhone1.Name = "callPhone1";
            this.callPhone1.Size = new System.Drawing.Size(210, 24);
            this.callPhone1.Text = "Call Phone 1";
            this.callPhone1.Click += new System.EventHandler(this.callPhone1_Click);
            this.callPhone1.TextChanged += new System.EventHandler(this.callPhone1_TextChanged);
            // 
            // callPhone2
            // 
            this.callPhone2.Name = "callPhone2";
            this.callPhone2.Size = new System.Drawing.Size(210, 24);
            this.callPhone2.Text = "Call Phone 2";
            this.callPhone2.Click += new System.EventHandler(this.callPhone2_Click);
            this.callPhone2.TextChanged += new System.EventHandler(this.callPhone2_TextChanged);
            // 
            // callPhone3
            // 
            this.callPhone3.Name = "callPhone3";
            this.callPhone3.Size = new System.Drawing.Size(210, 24);
            this.callPhone3.Text = "Call Phone 3";
            this.callPhone3.Click += new System.EventHandler(this.callPhone3_Click);
            this.callPhone3.TextChanged += new System.EventHandler(this.callPhone3_TextChanged);
            // 
            // UserCallControl
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(8F, 16F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.Controls.Add(this.callButton);
            this.Margin = new System.Windows.Forms.Padding(4, 4, 4, 4);
            this.Name = "UserCallControl";
            this.Size = new System.Drawing.Size(59, 55);
            this.cms.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private void callPhone1_Click(object sender, EventArgs e)
        {
            Startup.s1.pbxConnector.MakeCall(sender.ToString());
        }

        private void callPhone2_Click(object sender, EventArgs e)
        {
            Startup.s1.pbxConnector.MakeCall(sender.ToString());
        }

        private void callPhone3_Click(object sender, EventArgs e)
        {
            Startup.s1.pbxConnector.MakeCall(sender.ToString());
        }

        private void callPhone1_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(sender.ToString())) ((ToolStripMenuItem)sender).Visible = false;
            else ((ToolStripMenuItem)sender).Visible = true;
        }

        private void callPhone2_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(sender.ToString())) ((ToolStripMenuItem)sender).Visible = false;
            else ((ToolStripMenuItem)sender).Visible = true;
        }

        private void callPhone3_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(sender.ToString())) ((ToolStripMenuItem)sender).Visible = false;
            else ((ToolStripMenuItem)sender).Visible = true;
        }
    }
}

namespace TelsaTo
{
    partial class FrmAddContact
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
            this.lblName = new System.Windows.Forms.Label();
            this.lblSurName = new System.Windows.Forms.Label();
            this.textBoxName = new System.Windows.Forms.TextBox();
            this.textBoxSurName = new System.Windows.Forms.TextBox();
            this.lblMobile = new System.Windows.Forms.Label();
            this.textBoxMobile = new System.Windows.Forms.TextBox();
            this.textBox1 = new System.Windows.Forms.TextBox();
            this.buttonΟΚ = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.lblName.Location = new System.Drawing.Point(12, 19);
            this.lblName.Name = "lblName";
            this.lblName.Size = new System.Drawing.Size(61, 20);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Όνομα";
            // 
            // lblSurName
            // 
            this.lblSurName.AutoSize = true;
            this.lblSurName.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.lblSurName.Location = new System.Drawing.Point(12, 56);
            this.lblSurName.Name = "lblSurName";
            this.lblSurName.Size = new System.Drawing.Size(75, 20);
            this.lblSurName.TabIndex = 1;
            this.lblSurName.Text = "Επίθετο";
            // 
            // textBoxName
            // 
            this.textBoxName.Location = new System.Drawing.Point(122, 21);
            this.textBoxName.Name = "textBoxName";
            this.textBoxName.Size = new System.Drawing.Size(153, 20);
            this.textBoxName.TabIndex = 2;
            this.textBoxName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxName_KeyUp);
            // 
            // textBoxSurName
            // 
            this.textBoxSurName.Location = new System.Drawing.Point(122, 58);
            this.textBoxSurName.Name = "textBoxSurName";
            this.textBoxSurName.Size = new System.Drawing.Size(153, 20);
            this.textBoxSurName.TabIndex = 3;
            this.textBoxSurName.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxSurName_KeyUp);
            // 
            // lblMobile
            // 
            this.lblMobile.AutoSize = true;
            this.lblMobile.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(161)));
            this.lblMobile.Location = new System.Drawing.Point(12, 91);
            this.lblMobile.Name = "lblMobile";
            this.lblMobile.Size = new System.Drawing.Size(63, 20);
            this.lblMobile.TabIndex = 4;
            this.lblMobile.Text = "Κινητό";
            // 
            // textBoxMobile
            // 
            this.textBoxMobile.Location = new System.Drawing.Point(122, 91);
            this.textBoxMobile.Name = "textBoxMobile";
            this.textBoxMobile.Size = new System.Drawing.Size(153, 20);
            this.textBoxMobile.TabIndex = 5;
            this.textBoxMobile.KeyUp += new System.Windows.Forms.KeyEventHandler(this.textBoxMobile_KeyUp);
            // 
            // textBox1
            // 
            this.textBox1.Location = new System.Drawing.Point(12, 127);
            this.textBox1.Multiline = true;
            this.textBox1.Name = "textBox1";
            this.textBox1.Size = new System.Drawing.Size(263, 96);
            this.textBox1.TabIndex = 6;
            // 
            // buttonΟΚ
            // 
            this.buttonΟΚ.Location = new System.Drawing.Point(180, 229);
            this.buttonΟΚ.Name = "buttonΟΚ";
            this.buttonΟΚ.Size = new System.Drawing.Size(95, 40);
            this.buttonΟΚ.TabIndex = 7;
            this.buttonΟΚ.Text = "ΟΚ";
            this.buttonΟΚ.UseVisualStyleBackColor = true;
            this.buttonΟΚ.Click += new System.EventHandler(this.buttonΟΚ_Click);
            // 
            // FrmAddContact
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(284, 279);
            this.Controls.Add(this.buttonΟΚ);
            this.Controls.Add(this.textBox1);
            this.Controls.Add(this.textBoxMobile);
            this.Controls.Add(this.lblMobile);
            this.Controls.Add(this.textBoxSurName);
            this.Controls.Add(this.textBoxName);
            this.Controls.Add(this.lblSurName);
            this.Controls.Add(this.lblName);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "FrmAddContact";
            this.Text = "Νέα Επαφή - Σημείωμα";
            this.Load += new System.EventHandler(this.FrmAddContact_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        private System.Windows.Forms.Label lblName;
        private System.Windows.Forms.Label lblSurName;
        private System.Windows.Forms.TextBox textBoxName;
        private System.Windows.Forms.TextBox textBoxSurName;
        private System.Windows.Forms.Label lblMobile;
        private System.Windows.Forms.TextBox textBoxMobile;
        private System.Windows.Forms.TextBox textBox1;
        private System.Windows.Forms.Button buttonΟΚ;
    }
}

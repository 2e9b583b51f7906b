namespace TelsaTo.Forms
{
    partial class TapiSettings
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblLine;
        private System.Windows.Forms.ComboBox cboLine;
        private System.Windows.Forms.Label lblAccessCode;
        private System.Windows.Forms.TextBox txtAccessCode;
        private System.Windows.Forms.CheckBox chkAbands;
        private System.Windows.Forms.Label lblMonitor;
        private System.Windows.Forms.ComboBox cboMonitor;
        private System.Windows.Forms.Button btnSave;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.lblLine = new System.Windows.Forms.Label();
            this.cboLine = new System.Windows.Forms.ComboBox();
            this.lblAccessCode = new System.Windows.Forms.Label();
            this.txtAccessCode = new System.Windows.Forms.TextBox();
            this.chkAbands = new System.Windows.Forms.CheckBox();
            this.lblMonitor = new System.Windows.Forms.Label();
            this.cboMonitor = new System.Windows.Forms.ComboBox();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblLine
            // 
            this.lblLine.AutoSize = true;
            this.lblLine.Location = new System.Drawing.Point(12, 15);
            this.lblLine.Name = "lblLine";
            this.lblLine.Text = "Γραμμή";
            // 
            // cboLine
            // 
            this.cboLine.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboLine.Location = new System.Drawing.Point(150, 12);
            this.cboLine.Name = "cboLine";
            this.cboLine.Size = new System.Drawing.Size(200, 21);
            this.cboLine.TabIndex = 0;
            // 
            // lblAccessCode
            // 
            this.lblAccessCode.AutoSize = true;
            this.lblAccessCode.Location = new System.Drawing.Point(12, 45);
            this.lblAccessCode.Name = "lblAccessCode";
            this.lblAccessCode.Text = "Πρόθεμα εξωτερικής";
            // 
            // txtAccessCode
            // 
            this.txtAccessCode.Location = new System.Drawing.Point(150, 42);
            this.txtAccessCode.Name = "txtAccessCode";
            this.txtAccessCode.Size = new System.Drawing.Size(60, 20);
            this.txtAccessCode.TabIndex = 1;
            // 
            // chkAbands
            // 
            this.chkAbands.AutoSize = true;
            this.chkAbands.Location = new System.Drawing.Point(150, 72);
            this.chkAbands.Name = "chkAbands";
            this.chkAbands.TabIndex = 2;
            this.chkAbands.Text = "Αναπάντητες κλήσεις";
            // 
            // lblMonitor
            // 
            this.lblMonitor.AutoSize = true;
            this.lblMonitor.Location = new System.Drawing.Point(12, 105);
            this.lblMonitor.Name = "lblMonitor";
            this.lblMonitor.Text = "Οθόνη";
            // 
            // cboMonitor
            // 
            this.cboMonitor.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboMonitor.Location = new System.Drawing.Point(150, 102);
            this.cboMonitor.Name = "cboMonitor";
            this.cboMonitor.Size = new System.Drawing.Size(60, 21);
            this.cboMonitor.TabIndex = 3;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(250, 135);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(100, 30);
            this.btnSave.TabIndex = 4;
            this.btnSave.Text = "Αποθήκευση";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // TapiSettings
            // 
            this.ClientSize = new System.Drawing.Size(364, 177);
            this.Controls.Add(this.lblLine);
            this.Controls.Add(this.cboLine);
            this.Controls.Add(this.lblAccessCode);
            this.Controls.Add(this.txtAccessCode);
            this.Controls.Add(this.chkAbands);
            this.Controls.Add(this.lblMonitor);
            this.Controls.Add(this.cboMonitor);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "TapiSettings";
            this.Text = "Ρυθμίσεις σταθμού";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}

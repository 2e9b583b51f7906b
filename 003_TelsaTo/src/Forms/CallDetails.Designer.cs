namespace TelsaTo.Forms
{
    partial class CallDetails
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label lblTrader;
        private System.Windows.Forms.Label lblSubject;
        private System.Windows.Forms.TextBox txtSubject;
        private System.Windows.Forms.Label lblRemarks;
        private System.Windows.Forms.TextBox txtRemarks;
        private System.Windows.Forms.Label lblType;
        private System.Windows.Forms.ComboBox cboType;
        private System.Windows.Forms.CheckBox chkReminder;
        private System.Windows.Forms.DateTimePicker dtReminder;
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
            this.lblTrader = new System.Windows.Forms.Label();
            this.lblSubject = new System.Windows.Forms.Label();
            this.txtSubject = new System.Windows.Forms.TextBox();
            this.lblRemarks = new System.Windows.Forms.Label();
            this.txtRemarks = new System.Windows.Forms.TextBox();
            this.lblType = new System.Windows.Forms.Label();
            this.cboType = new System.Windows.Forms.ComboBox();
            this.chkReminder = new System.Windows.Forms.CheckBox();
            this.dtReminder = new System.Windows.Forms.DateTimePicker();
            this.btnSave = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // lblTrader
            // 
            this.lblTrader.AutoSize = true;
            this.lblTrader.Font = new System.Drawing.Font("Tahoma", 9F, System.Drawing.FontStyle.Bold);
            this.lblTrader.Location = new System.Drawing.Point(12, 9);
            this.lblTrader.Name = "lblTrader";
            // 
            // lblSubject
            // 
            this.lblSubject.AutoSize = true;
            this.lblSubject.Location = new System.Drawing.Point(12, 40);
            this.lblSubject.Name = "lblSubject";
            this.lblSubject.Text = "Θέμα";
            // 
            // txtSubject
            // 
            this.txtSubject.Location = new System.Drawing.Point(100, 37);
            this.txtSubject.Name = "txtSubject";
            this.txtSubject.Size = new System.Drawing.Size(300, 20);
            this.txtSubject.TabIndex = 0;
            // 
            // lblRemarks
            // 
            this.lblRemarks.AutoSize = true;
            this.lblRemarks.Location = new System.Drawing.Point(12, 70);
            this.lblRemarks.Name = "lblRemarks";
            this.lblRemarks.Text = "Σχόλια";
            // 
            // txtRemarks
            // 
            this.txtRemarks.Location = new System.Drawing.Point(100, 67);
            this.txtRemarks.Multiline = true;
            this.txtRemarks.Name = "txtRemarks";
            this.txtRemarks.Size = new System.Drawing.Size(300, 80);
            this.txtRemarks.TabIndex = 1;
            // 
            // lblType
            // 
            this.lblType.AutoSize = true;
            this.lblType.Location = new System.Drawing.Point(12, 160);
            this.lblType.Name = "lblType";
            this.lblType.Text = "Τύπος";
            // 
            // cboType
            // 
            this.cboType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cboType.Location = new System.Drawing.Point(100, 157);
            this.cboType.Name = "cboType";
            this.cboType.Size = new System.Drawing.Size(150, 21);
            this.cboType.TabIndex = 2;
            // 
            // chkReminder
            // 
            this.chkReminder.AutoSize = true;
            this.chkReminder.Location = new System.Drawing.Point(100, 190);
            this.chkReminder.Name = "chkReminder";
            this.chkReminder.TabIndex = 3;
            this.chkReminder.Text = "Υπενθύμιση";
            // 
            // dtReminder
            // 
            this.dtReminder.CustomFormat = "dd/MM/yyyy HH:mm";
            this.dtReminder.Format = System.Windows.Forms.DateTimePickerFormat.Custom;
            this.dtReminder.Location = new System.Drawing.Point(200, 188);
            this.dtReminder.Name = "dtReminder";
            this.dtReminder.Size = new System.Drawing.Size(200, 20);
            this.dtReminder.TabIndex = 4;
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(300, 222);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(100, 30);
            this.btnSave.TabIndex = 5;
            this.btnSave.Text = "Αποθήκευση";
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // CallDetails
            // 
            this.ClientSize = new System.Drawing.Size(414, 264);
            this.Controls.Add(this.lblTrader);
            this.Controls.Add(this.lblSubject);
            this.Controls.Add(this.txtSubject);
            this.Controls.Add(this.lblRemarks);
            this.Controls.Add(this.txtRemarks);
            this.Controls.Add(this.lblType);
            this.Controls.Add(this.cboType);
            this.Controls.Add(this.chkReminder);
            this.Controls.Add(this.dtReminder);
            this.Controls.Add(this.btnSave);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Name = "CallDetails";
            this.Text = "Επεξ. Κλήσης";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}

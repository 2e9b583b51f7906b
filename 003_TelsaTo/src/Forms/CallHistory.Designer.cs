namespace TelsaTo.Forms
{
    partial class CallHistory
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.DataGridView gridCalls;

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
            this.gridCalls = new System.Windows.Forms.DataGridView();
            ((System.ComponentModel.ISupportInitialize)(this.gridCalls)).BeginInit();
            this.SuspendLayout();
            // 
            // gridCalls
            // 
            this.gridCalls.AllowUserToAddRows = false;
            this.gridCalls.AllowUserToDeleteRows = false;
            this.gridCalls.Dock = System.Windows.Forms.DockStyle.Fill;
            this.gridCalls.Name = "gridCalls";
            this.gridCalls.ReadOnly = true;
            this.gridCalls.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.gridCalls.TabIndex = 0;
            this.gridCalls.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.gridCalls_CellDoubleClick);
            // 
            // CallHistory
            // 
            this.ClientSize = new System.Drawing.Size(600, 400);
            this.Controls.Add(this.gridCalls);
            this.Name = "CallHistory";
            this.Text = "Εμφάνιση κλήσεων";
            ((System.ComponentModel.ISupportInitialize)(this.gridCalls)).EndInit();
            this.ResumeLayout(false);
        }

        #endregion
    }
}

using System.Windows.Forms;

namespace TelsaTo.Forms
{
    /// <summary>
    /// Shows the add-in's trace of call events, opened from the tray menu.
    /// </summary>
    public class FormDebug : Form
    {
        public TextBox textBoxDebug;

        public FormDebug()
        {
            textBoxDebug = new TextBox
            {
                Multiline = true,
                ScrollBars = ScrollBars.Both,
                Dock = DockStyle.Fill
            };
            Controls.Add(textBoxDebug);
            ClientSize = new System.Drawing.Size(600, 400);
            Text = "Debug";
        }
    }
}

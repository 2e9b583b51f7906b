/*
 * Polls the clipboard text every 500 ms on a Windows Forms timer, which ticks on the UI thread,
 * and raises OnClipboardContentChanged when the text differs from the last seen. The constructor
 * records the current text first, so content already there raises nothing.
 */
using System;
using System.Windows.Forms;

namespace TelsaTo
{
    /// <summary>
    /// Watches the clipboard's text on the UI thread's timer and tells when it changes.
    /// </summary>
    public class ClipboardMonitor
    {
        private readonly Timer timer = new Timer { Interval = 500 };
        private string lastText;

        public event EventHandler OnClipboardContentChanged;

        public ClipboardMonitor()
        {
            lastText = ClipboardText();
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private static string ClipboardText()
        {
            // Non-text content reads as "", so going from no text to an image raises no event.
            return Clipboard.ContainsText() ? Clipboard.GetText() : "";
        }

        private void Timer_Tick(object sender, EventArgs e)
        {
            string text = ClipboardText();
            if (text == lastText)
                return;
            lastText = text;
            OnClipboardContentChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}

/*
 * Form that shows one MonitorLine per call, driven by the CallActionChange event of the Startup it
 * is built with. Each event is matched to a line by Guid. An unseen Guid adds a line, a known Guid
 * updates that line's labels, and a Called value of "ended" removes and disposes the line. The
 * list is created only in Load, so events that arrive before the form loads are ignored.
 * RefreshCalls then stacks the lines top to bottom and resizes the form to fit them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using TelsaTo.Events;

namespace TelsaTo.Forms.CallMonitor
{
    public partial class ExtMonitor : Form
    {


       /// <summary>
       /// Null until Load runs. List order sets each line's vertical position.
       /// </summary>
       private List<MonitorLine> MonitorLines; 
        public ExtMonitor(Startup startup)
        {
            InitializeComponent();
            startup.CallActionChange += startup_CallActionChange;
        

        }

        private void startup_CallActionChange(object sender, CallEventsArgs e)
        {
            if (MonitorLines == null) return;
           
                try
                {
                    var monitorLine = MonitorLines.Find(c => c.Guid == e.Guid);
                    if (monitorLine != null)
                    {
                        if (e.Called == "ended")
                        {
                            MonitorLines.Remove(monitorLine);
                            Controls.Remove(monitorLine);
                            monitorLine.Dispose();
                            // When the last line is removed, RefreshCalls returns early, so the
                            // form keeps its previous size.
                            RefreshCalls();
                            return;
                        }
                        
                        monitorLine.CallEventsArgs = e;
                        monitorLine.lblCalled.Text = e.Called;
                        monitorLine.lblCaller.Text = e.Caller;

                    }
                    else if (e.Called != "ended")
                    {
                        // The first event with an unseen Guid creates the line, unless it is an "ended"
                        // for a call whose line is already gone; later events with that Guid update it in place.
                        var ml = new MonitorLine(e);
                        // The Guid is stored on the line so that later events can find it with
                        // MonitorLines.Find.
                        ml.Guid = e.Guid;
                        MonitorLines.Add(ml);
                    }

                    RefreshCalls();
                }
                catch (Exception)
                {


                }
            
    }

        private void ExtMonitor_Load(object sender, EventArgs e)
        {
            MonitorLines = new List<MonitorLine>();
        }

        private void RefreshCalls()
        {
            // With no lines there is nothing to place, and reading MonitorLines[0] below would
            // fail.
            if (MonitorLines.Count == 0) return;

            var y = 1;
            foreach (var m in MonitorLines)
            {
                m.Top = (m.Height * y) - m.Height;
                Controls.Add(m);
                y++;
            }

            Height = (MonitorLines.Count)*(MonitorLines[0].Height+32);
            Width = MonitorLines[0].Width;
        }
    }
}

/*
 * User control for one call that keeps the event data it was built from and shows its caller and
 * called text in two labels.
 */
using System;
using System.Windows.Forms;
using TelsaTo.Events;

namespace TelsaTo.Forms.CallMonitor
{
    public partial class MonitorLine : UserControl
    {
        public Guid Guid { get; set; }
        public CallEventsArgs CallEventsArgs { get; set; }

        public MonitorLine(CallEventsArgs callEventsArgs)
        {
            CallEventsArgs = callEventsArgs;
            // The labels only exist after this call, so they are filled after it.
            InitializeComponent();
          
            lblCaller.Text = CallEventsArgs.Caller;
            lblCalled.Text = CallEventsArgs.Called;
        }
    }
}

using System;

namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// Sent when a task's countdown runs out; FlagTime is the task's flag at that moment.
    /// </summary>
    public class CustomTimerEventArgs : EventArgs
    {
        bool flagTime;

        public CustomTimerEventArgs(bool flagTime)
        {
            this.flagTime = flagTime;
        }
        public bool FlagTime
        {
            get
            {
                return flagTime;
            }
        }
    }
}

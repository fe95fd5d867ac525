/*
 * Event data with a single flag that is set by the constructor and can be changed afterwards
 * through Run.
 */
using System;

namespace T_WPF_WorkFlowNets_MetroUI
{
    public class TokenRunEventArgs:EventArgs
    {
        bool run;

        public TokenRunEventArgs(bool runed)
        {
            run = runed;
        }
        public bool Run
        {
            get
            {
                return run;
            }
            set
            {
                run = value;
            }
        }
    }
}

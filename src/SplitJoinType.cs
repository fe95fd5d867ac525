namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// Join or split kind of a task. OFF marks a side that takes no connection (the start
    /// point's join, the stop point's split). Saved and read back by name.
    /// </summary>
    public enum SplitJoinType
    {
        NONE,

        AND,

        OR,

        XOR,

        OFF
    }
}

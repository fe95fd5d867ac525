namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// Condition shown beside a connection; OFF means none is set.
    /// </summary>
    public enum ExcuteCondition
    {
        YES,

        NO,

        OFF
    }
}

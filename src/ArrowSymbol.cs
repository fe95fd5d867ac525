namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// What a Connection draws at one of its ends.
    /// </summary>
    public enum ArrowSymbol
    {
        None,

        Arrow
    }
}

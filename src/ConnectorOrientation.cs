namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// Side of a DesignerItem a Connector sits on. Left takes incoming connections and Right
    /// sends outgoing ones.
    /// </summary>
    public enum ConnectorOrientation
    {
        None,

        Left,

        Top,

        Right,

        Bottom
    }
}

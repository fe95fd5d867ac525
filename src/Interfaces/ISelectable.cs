namespace T_WPF_WorkFlowNets_MetroUI.Interfaces
{
    /// <summary>
    /// An element the SelectionService can select: DesignerItem and Connection.
    /// </summary>
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}

using System;

namespace T_WPF_WorkFlowNets_MetroUI.Interfaces
{
    /// <summary>
    /// An element that can belong to a group: its own ID, the ID of its group and whether it is
    /// a group itself.
    /// </summary>
    public interface IGroupable
    {
        Guid ID { get; }

        Guid ParentID { get; set; }

        bool IsGroup { get; set; }
    }
}

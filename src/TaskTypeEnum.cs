namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// Kind of a DesignerItem. TokenSupport.GetTaskType maps the names back, and NONE is what
    /// an unknown name gives.
    /// </summary>
    public enum TaskTypeEnum
    {
        AtomicTask,

        CompositeTask,

        MultiAtomicTask,

        MultiCompositeTask,

        Condition,

        StartPoint,

        StopPoint,

        NONE
    }
}

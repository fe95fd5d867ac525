namespace T_WPF_WorkFlowNets_MetroUI
{
    /// <summary>
    /// The controls inside a task's content. TokenSupport finds a Button (or, for Token, the
    /// Ellipse of a Condition) whose name contains the member's name.
    /// </summary>
    public enum btnDieuKhien
    {
        btnStart,

        btnSubNet,

        btnCallBack,

        btnResource,

        btnAlert,

        Token
    }
}

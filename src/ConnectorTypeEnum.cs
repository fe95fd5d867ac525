/*
 * Names three connector kinds, IN, OUT and UNSET, with fixed integer values 0 to 2.
 */
namespace T_WPF_WorkFlowNets_MetroUI
{
    public enum ConnectorTypeEnum
    { 
        IN=0,

        OUT=1,

        UNSET=2
    }
}

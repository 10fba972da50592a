/*
 * States with distinct bit values 1, 2 and 4, so they can be combined bitwise.
 */
namespace Veltelio.Postprocessor.Main.Connector
{
    public enum eConnectorState
    {
        Ready = 0x0001,
        Process = 0x0002,
        NeedToClose = 0x0004
    }
}

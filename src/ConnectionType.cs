/*
 * Names the three kinds of connection the add-in can use.
 */
namespace LorraRex
{
    public enum ConnectionType { OneDrive, Sharepoint, SuiteFiles };
}

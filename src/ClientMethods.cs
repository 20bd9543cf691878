// The static helper class named by `using static LorraRex.ClientMethods` (R_OrgManager.cs); no member of it is used.
namespace LorraRex
{
    public static class ClientMethods
    {
    }
}

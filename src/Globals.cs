// The LorraRex.Globals, which sheet files import with "using static"; none of its members is used.
namespace LorraRex
{
    public static class Globals
    {
    }
}

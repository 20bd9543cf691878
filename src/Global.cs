// The LorraRex.Global namespace, which D4Sheet imports; nothing from it is used.
namespace LorraRex.Global
{
}

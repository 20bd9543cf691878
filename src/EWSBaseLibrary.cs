// The EWSBaseLibrary namespace, which O1Sheet, OSheet, PSheet and T1Sheet import; nothing from it is used.
namespace EWSBaseLibrary
{
}

// The Properties.ErrorMessages resource texts (NewSheet.cs names them through LorraRex.Properties).
namespace LorraRex.Properties
{
    internal static class ErrorMessages
    {
        internal static string ContactSupport => LorraRex.ErrorMessages.ContactSupport;
    }
}

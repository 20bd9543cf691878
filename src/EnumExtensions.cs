// The enum extension GetDescription (the Description attribute's text, else the member name).
using System;

namespace LorraRex
{
    public static class EnumExtensions
    {
        public static string GetDescription(this Enum value)
        {
            return Functions.GetEnumDescription(value);
        }
    }
}

namespace LorraRex
{
    public static class Colours
    {
        // Colour is REVERSE RGB...so 00 7a c3
        public static long Blue = 12810752;
    }
}

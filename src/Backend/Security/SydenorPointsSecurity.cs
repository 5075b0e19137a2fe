namespace Sydenor.Backend.Security
{
  public static class SydenorPointsSecurity
  {
    /// <para>A - (y&65535) shift left 16</para>
    /// <para>B - (y&4294901760) shift right 16</para>
    /// <para>C - A or B </para>
    public static uint CalculateChecksum(long startTimestamp, int points, double distanceMeters)
    {
      // The 1 keeps the divisor nonzero when points and distance are both 0. For example, 1000 /
      // (9 + 0 + 1) = 100 before the bit inversion.
      uint x = ~(uint)(startTimestamp / (points + distanceMeters + 1));
      // Swaps the 16-bit halves: 0x12345678 becomes 0x56781234.
      uint a = (x & 0x0000FFFF) << 16;
      uint b = (x & 0xffff0000) >> 16;
      uint c = a | b;
      return c;
    }
  }
}

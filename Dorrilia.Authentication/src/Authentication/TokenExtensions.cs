/*
 * Converts a string to bytes by keeping only the low eight bits of each char, so the byte count
 * always equals the string length.
 */
namespace Dorrilia.Authentication
{
  public static class TokenExtensions
  {
    public static byte[] ToArray(this string data)
    {
      var chars = data.ToCharArray();
      var buffer = new byte[data.Length];
      for (var x = 0; x < data.Length; x++)
      {
        buffer[x] = (byte) chars[x];
      }

      return buffer;
    }
  }
}

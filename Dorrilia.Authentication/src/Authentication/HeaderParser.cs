/*
 * Reads the AP_CUST_ID value from a semicolon-separated header string, and decodes a base64 token
 * whose UTF-8 text must split on commas into exactly two parts.
 */
namespace Dorrilia.Authentication
{
  using System;
  using System.Linq;
  using System.Text;

  public static class HeaderParser
  {
    public static string ExtractToken(this string token)
    {
      var segment = token.Split(';').FirstOrDefault(p => p.Contains("AP_CUST_ID="));
      if (string.IsNullOrWhiteSpace(segment))
        return string.Empty;

      if (!segment.Contains('='))
        return string.Empty;

      // Takes the text after the first AP_CUST_ID= in the segment and strips any surrounding
      // double quotes.
      return segment.Substring(segment.IndexOf("AP_CUST_ID=") + "AP_CUST_ID=".Length).Trim('"');
    }

    public static string ExtractId(this string token)
    {
      var decoded = Convert.FromBase64String(token);
      var parts = Encoding.UTF8.GetString(decoded).Split(',');
      if (parts.Length != 2)
        return string.Empty;

      return parts[1];
    }
  }
}

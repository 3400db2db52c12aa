using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Text;

namespace Dorrilia.Authentication.Classes
{
    /// <summary>
    /// Reads and clears the session cookies of the embedded Internet Explorer browser (WinINet).
    /// </summary>
    public static class CookieHelper
    {
        private const int InternetCookieHttpOnly = 0x2000;
        private const int InternetOptionEndBrowserSession = 42;

        [DllImport("wininet.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool InternetGetCookieEx(string url, string cookieName, StringBuilder cookieData, ref int size, int flags, IntPtr reserved);

        [DllImport("wininet.dll", SetLastError = true)]
        private static extern bool InternetSetOption(IntPtr internet, int option, IntPtr buffer, int bufferLength);

        /// <summary>
        /// All cookies of the uri, HttpOnly ones included; null when there are none (or an exception if throwIfNoCookie).
        /// </summary>
        public static string GetCookieInternal(Uri uri, bool throwIfNoCookie)
        {
            var size = 0;
            if (InternetGetCookieEx(uri.ToString(), null, null, ref size, InternetCookieHttpOnly, IntPtr.Zero) && size > 0)
            {
                var cookieData = new StringBuilder(size);
                if (InternetGetCookieEx(uri.ToString(), null, cookieData, ref size, InternetCookieHttpOnly, IntPtr.Zero))
                    return cookieData.ToString();
            }

            if (throwIfNoCookie)
                throw new Win32Exception(Marshal.GetLastWin32Error());

            return null;
        }

        /// <summary>
        /// Ends the browser session, which drops its session cookies.
        /// </summary>
        public static void ClearCookie()
        {
            InternetSetOption(IntPtr.Zero, InternetOptionEndBrowserSession, IntPtr.Zero, 0);
        }
    }
}

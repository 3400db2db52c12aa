/*
 * Local COM declaration of the Office ribbon control interface, exposing only its read-only Id,
 * marshalled as a BSTR under dispatch ID 1.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [ComImport, Guid("000C0395-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface IRibbonControl
    {
        [DispId(1)]
        string Id
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }
    }
}

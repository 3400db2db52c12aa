/*
 * Local COM declaration of the Office collection of a document's custom XML parts, exposing only
 * adding a part and enumerating the parts.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [Guid("000CDB09-0000-0000-C000-000000000046"), DefaultMember("Item")]
    [ComImport]
    [TypeIdentifier]
    public interface _CustomXMLParts : _IMsoDispObj, System.Collections.IEnumerable
    {
        /// <summary>
        /// Both arguments are optional; the new part is returned as a COM interface.
        /// </summary>
        [DispId(1610809347)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [return: MarshalAs(UnmanagedType.Interface)]
        CustomXMLPart Add([Optional, DefaultParameterValue(""), In, MarshalAs(UnmanagedType.BStr)] string XML, [Optional, In, MarshalAs(UnmanagedType.Struct)] object SchemaCollection);

        /// <summary>
        /// Dispatch ID -4 is the standard COM enumerator member. The custom marshaler turns the COM
        /// enumerator into a .NET IEnumerator, and new hides IEnumerable's version, so foreach uses
        /// this one.
        /// </summary>
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        [MethodImpl(MethodImplOptions.InternalCall)]
        new System.Collections.IEnumerator GetEnumerator();
    }
}

/*
 * Embedded Excel COM interfaces for cell borders and workbook custom properties, all called
 * late-bound through IDispatch. Excel resolves each member by its DispId attribute, so changing a
 * DispId changes what Excel runs. Border and Borders share one LineStyle dispatch id, so a style
 * can be read or written on one edge or on the whole collection, and the Borders indexer picks a
 * single edge by XlBordersIndex. CustomProperties adds, counts and enumerates CustomProperty
 * items, each holding a name and a value.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// TypeIdentifier marks this declaration for type equivalence, so the runtime treats it as the
    /// same type as any other declaration with this GUID.
    /// </summary>
    [Guid("00020854-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Border
    {
        #region Methods & Properties
        [DispId(119)]
        object LineStyle
        {
            // Struct marshalling passes LineStyle as a VARIANT, which is why the property is typed
            // object rather than a specific enum.
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(119)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(119)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        #endregion
    }
    
    [Guid("00020855-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Borders : IEnumerable
    {
        #region Methods & Properties
        /// <summary>
        /// DispId 0 is the COM default member, so indexing the collection with an XlBordersIndex
        /// returns the Border for that edge.
        /// </summary>
        [IndexerName("_Default")]
        [DispId(0)]
        Border this[[In] Microsoft.Office.Interop.Excel.XlBordersIndex Index]
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Interface)]
            get;
        }

        /// <summary>
        /// Same dispatch id as Border.LineStyle, but read or written on the collection instead of
        /// one edge.
        /// </summary>
        [DispId(119)]
        object LineStyle
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(119)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(119)]
            [param: In, MarshalAs(UnmanagedType.Struct)]
            set;
        }
        #endregion
    }

    [Guid("00024452-0000-0000-C000-000000000046")]
    [DefaultMember("_Default")]
    [TypeIdentifier]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface CustomProperties : IEnumerable
    {
        #region Methods & Properties
        /// <summary>
        /// Add sends the name as a BSTR and the value as a VARIANT and returns the newly created
        /// property.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(181)]
        [return: MarshalAs(UnmanagedType.Interface)]
        Microsoft.Office.Interop.Excel.CustomProperty Add([In, MarshalAs(UnmanagedType.BStr)] string Name, [In, MarshalAs(UnmanagedType.Struct)] object Value);

        [DispId(118)]
        int Count { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(118)]
            get; }

        /// <summary>
        /// DispId -4 is the COM enumerator member; the custom marshaler wraps the returned
        /// enumerator as a .NET IEnumerator so foreach works over the collection.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
        [DispId(-4)]
        [return: MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "System.Runtime.InteropServices.CustomMarshalers.EnumeratorToEnumVariantMarshaler, CustomMarshalers, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a")]
        IEnumerator GetEnumerator();

        #endregion
    }

    [Guid("00024453-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    [ComImport]
    [DefaultMember("_Default")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface CustomProperty
    {
        #region Methods & Properties

        /// <summary>
        /// Name is both readable and writable and crosses the COM boundary as a BSTR.
        /// </summary>
        [DispId(110)]
        string Name { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(110)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(110)]
            [param: In]
            [param: MarshalAs(UnmanagedType.BStr)]
            set; }

        /// <summary>
        /// Value is a VARIANT in both directions, so any boxed value Excel accepts can be stored.
        /// </summary>
        [DispId(6)]
        object Value { [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(6)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(6)]
            [param: In]
            [param: MarshalAs(UnmanagedType.Struct)]
            set; }

        /// <summary>
        /// The member the DefaultMember attribute names; it is read-only and sits on DispId 0.
        /// </summary>
        [DispId(0)]
        object _Default
        {
            [MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall)]
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.Struct)]
            get;
        }

        #endregion
    }
}

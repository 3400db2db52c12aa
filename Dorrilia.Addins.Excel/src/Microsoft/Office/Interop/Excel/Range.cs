/*
 * Embedded delegate types for Excel event sinks: cell selection and content changes on a sheet,
 * plus sheet and workbook activation at application level.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Target arrives as a Range interface covering the cells involved.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.DocEvents_SelectionChangeEventHandler")]
    public delegate void DocEvents_SelectionChangeEventHandler([In, MarshalAs(UnmanagedType.Interface)] Range Target);

    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.DocEvents_ChangeEventHandler")]
    public delegate void DocEvents_ChangeEventHandler([In, MarshalAs(UnmanagedType.Interface)] Range Target);

    /// <summary>
    /// Sh arrives as an untyped IDispatch object, so handlers must cast it to the sheet type they
    /// expect.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_SheetActivateEventHandler")]
    public delegate void AppEvents_SheetActivateEventHandler([In, MarshalAs(UnmanagedType.IDispatch)] object Sh);

    /// <summary>
    /// Wb arrives already typed as the Workbook interface.
    /// </summary>
    [TypeIdentifier("00020813-0000-0000-c000-000000000046", "Microsoft.Office.Interop.Excel.AppEvents_WorkbookActivateEventHandler")]
    public delegate void AppEvents_WorkbookActivateEventHandler([In, MarshalAs(UnmanagedType.Interface)] Workbook Wb);
}

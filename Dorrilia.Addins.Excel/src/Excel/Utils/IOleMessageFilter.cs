/*
 * Declares the COM IMessageFilter contract with its three callbacks, so managed code can implement
 * it and tell COM how to treat incoming, rejected and pending calls.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Dorrilia.Addins.Excel.Utils
{
    [Guid("00000016-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    [ComImport]
    internal interface IOleMessageFilter
    {
        /// <summary>
        /// PreserveSig hands the int result straight back to COM instead of turning failures into
        /// exceptions.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int HandleInComingCall([MarshalAs(UnmanagedType.I4)] int dwCallType, IntPtr hTaskCaller, [MarshalAs(UnmanagedType.I4)] int dwTickCount, IntPtr lpInterfaceInfo);

        /// <summary>
        /// Runs when an outgoing call was rejected; the returned int tells COM whether to retry.
        /// </summary>
        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int RetryRejectedCall(IntPtr hTaskCallee, [MarshalAs(UnmanagedType.I4)] int dwTickCount, [MarshalAs(UnmanagedType.I4)] int dwRejectType);

        [MethodImpl(MethodImplOptions.PreserveSig)]
        [return: MarshalAs(UnmanagedType.I4)]
        int MessagePending(IntPtr hTaskCallee, [MarshalAs(UnmanagedType.I4)] int dwTickCount, [MarshalAs(UnmanagedType.I4)] int dwPendingType);
    }
}

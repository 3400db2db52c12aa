/*
 * Declares the managed form of the COM IMessageFilter interface, tied to its fixed IID, and the
 * INTERFACEINFO struct passed to its incoming-call method. An implementation decides how a thread
 * treats incoming, rejected and pending COM calls.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorrilia.Office.Utilities
{
    [StructLayout(LayoutKind.Sequential, Pack = 4)]
    public struct INTERFACEINFO
    {
        [MarshalAs(UnmanagedType.IUnknown)]
        public object punk;
        public Guid iid;
        public ushort wMethod;
    }

    [
        ComImport(),
        Guid("00000016-0000-0000-C000-000000000046"),
        InterfaceType(ComInterfaceType.InterfaceIsIUnknown),
        ComConversionLoss(),
    ]
    public interface IMessageFilter
    {
        /// <summary>
        /// PreserveSig makes each method return its int status directly instead of turning it into
        /// an exception.
        /// </summary>
        [PreserveSig]
        int HandleInComingCall(
            [In] uint dwCallType, [In] IntPtr htaskCaller,
            [In] uint dwTickCount, [In, MarshalAs(UnmanagedType.LPArray)]
            INTERFACEINFO[] lpInterfaceInfo);

        [PreserveSig]
        int RetryRejectedCall([In] IntPtr htaskCallee, [In] uint dwTickCount, [In] uint dwRejectType);

        [PreserveSig]
        int MessagePending([In] IntPtr htaskCallee, [In] uint dwTickCount, [In] uint dwPendingType);
    }
}

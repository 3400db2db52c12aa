// Mono only: Mono's WindowsBase leaves Dispatcher.BeginInvoke(Delegate, [DispatcherPriority,] params object[]) unimplemented
// (NotImplementedException); Rx's DispatcherScheduler, which the add-in schedules its UI work on, calls it. As .NET Framework
// gives Excel a working Dispatcher, the host points these overloads at BeginInvoke(DispatcherPriority, Delegate), which Mono
// implements, by writing a jump at the start of their compiled code (arm64 and x64). Needs `mono -O=-inline` (no inlined copies).
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows.Threading;

namespace ExcelHost
{
    internal static class MonoDispatcher
    {
        [DllImport("libc")] private static extern int mprotect(IntPtr address, UIntPtr length, int protection);
        [DllImport("libgcc_s.so.1")] private static extern void __clear_cache(IntPtr begin, IntPtr end);

        public static void Install()
        {
            if (Type.GetType("Mono.Runtime") == null) return;
            Redirect(new[] { typeof(Delegate), typeof(DispatcherPriority), typeof(object[]) }, nameof(BeginInvokeWithPriority));
            Redirect(new[] { typeof(Delegate), typeof(object[]) }, nameof(BeginInvokeNormal));
        }

        // Mono's dispatcher loop ends the program on an exception; .NET's raises Dispatcher.UnhandledException, which the host handles.
        private static DispatcherOperation BeginInvokeWithPriority(Dispatcher dispatcher, Delegate method, DispatcherPriority priority, object[] args)
            => dispatcher.BeginInvoke(priority, new Action(() =>
            {
                try { method.DynamicInvoke(args); }
                catch (Exception e) { Console.WriteLine("! " + e.GetBaseException().Message); }
            }));

        private static DispatcherOperation BeginInvokeNormal(Dispatcher dispatcher, Delegate method, object[] args)
            => BeginInvokeWithPriority(dispatcher, method, DispatcherPriority.Normal, args);

        private static void Redirect(Type[] parameters, string replacement)
        {
            var from = typeof(Dispatcher).GetMethod("BeginInvoke", parameters).MethodHandle;
            var to = typeof(MonoDispatcher).GetMethod(replacement, BindingFlags.NonPublic | BindingFlags.Static).MethodHandle;
            RuntimeHelpers.PrepareMethod(from);
            RuntimeHelpers.PrepareMethod(to);
            IntPtr source = from.GetFunctionPointer(), target = to.GetFunctionPointer();
            mprotect(new IntPtr(source.ToInt64() & ~4095L), new UIntPtr(8192), 7);
            if (RuntimeInformation.ProcessArchitecture == Architecture.Arm64)
            {
                Marshal.WriteInt32(source, 0, 0x58000050);                 // ldr x16, #8
                Marshal.WriteInt32(source, 4, unchecked((int)0xD61F0200)); // br x16
                Marshal.WriteInt64(source, 8, target.ToInt64());
                __clear_cache(source, source + 16);
            }
            else
            {
                Marshal.WriteInt16(source, 0, unchecked((short)0xB848));   // mov rax, target
                Marshal.WriteInt64(source, 2, target.ToInt64());
                Marshal.WriteInt16(source, 10, unchecked((short)0xE0FF));  // jmp rax
            }
        }
    }
}

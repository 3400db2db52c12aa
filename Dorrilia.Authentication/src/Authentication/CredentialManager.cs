/*
 * Stores and reads a user name and password as a generic Windows credential under a target string.
 * WriteCredential copies the password into unmanaged UTF-16 memory for CredWrite. ReadCredential
 * copies the fields out of the structure CredRead returns, then releases that structure with
 * CredFree.
 */
using System;
using System.Runtime.InteropServices;

namespace Dorrilia.Authentication
{
    public class Credential
    {
        public string UserName { get; set; }

        public string Password { get; set; }
    }

    /// <summary>
    /// Keeps the user's sign-in in the Windows Credential Manager (generic credentials, advapi32).
    /// </summary>
    public static class CredentialManager
    {
        private const int CredTypeGeneric = 1;
        private const int CredPersistLocalMachine = 2;

        /// <summary>
        /// Field order and types must match the Win32 CREDENTIAL layout, because the structure
        /// crosses to advapi32 as raw memory; CharSet.Unicode marshals the strings as UTF-16.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct NativeCredential
        {
            public int Flags;
            public int Type;
            public string TargetName;
            public string Comment;
            public long LastWritten;
            public int CredentialBlobSize;
            public IntPtr CredentialBlob;
            public int Persist;
            public int AttributeCount;
            public IntPtr Attributes;
            public string TargetAlias;
            public string UserName;
        }

        [DllImport("advapi32.dll", EntryPoint = "CredReadW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredRead(string target, int type, int reservedFlag, out IntPtr credential);

        [DllImport("advapi32.dll", EntryPoint = "CredWriteW", CharSet = CharSet.Unicode, SetLastError = true)]
        private static extern bool CredWrite(ref NativeCredential credential, int flags);

        [DllImport("advapi32.dll")]
        private static extern void CredFree(IntPtr buffer);

        /// <summary>
        /// Null when no credential is stored under the target.
        /// </summary>
        public static Credential ReadCredential(string target)
        {
            // Any failure of CredRead returns null, not only a missing target.
            if (!CredRead(target, CredTypeGeneric, 0, out var pointer))
                return null;

            try
            {
                // The fields are copied into managed strings before CredFree runs in finally.
                // CredentialBlobSize counts bytes, so it is halved into UTF-16 characters: a
                // 10-byte blob gives 5 characters. An empty blob gives a null Password.
                var native = Marshal.PtrToStructure<NativeCredential>(pointer);
                return new Credential
                {
                    UserName = native.UserName,
                    Password = native.CredentialBlobSize > 0 ? Marshal.PtrToStringUni(native.CredentialBlob, native.CredentialBlobSize / 2) : null
                };
            }
            finally
            {
                CredFree(pointer);
            }
        }

        public static void WriteCredential(string target, string userName, string password)
        {
            // A null password is stored as an empty blob, which ReadCredential returns as null.
            // The size counts two bytes per character with no terminator, so abc is stored as 6
            // bytes.
            var blob = Marshal.StringToCoTaskMemUni(password ?? string.Empty);
            try
            {
                var native = new NativeCredential
                {
                    Type = CredTypeGeneric,
                    TargetName = target,
                    UserName = userName,
                    CredentialBlob = blob,
                    CredentialBlobSize = (password ?? string.Empty).Length * 2,
                    Persist = CredPersistLocalMachine
                };
                CredWrite(ref native, 0);
            }
            finally
            {
                Marshal.FreeCoTaskMem(blob);
            }
        }
    }
}

/*
 * Collects recipients, subject, body and attachments in a fluent builder and turns them into a
 * MapiEmail whose Show call hands them to MAPISendMail. Show marshals recipients and attachments
 * into unmanaged arrays of sequential-layout structs and passes their pointers and counts in a
 * MapiMessage. A finally block frees those arrays whatever the call returns. Only files that exist
 * when they are added become attachments.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;

namespace Dorrilia.Plugins.Excel.GUI.Utils.Email
{
    /// <summary>
    /// Builds an e-mail and opens it in the user's mail client through Simple MAPI (MAPISendMail with
    /// its dialog), so the user can edit and send it. Build takes the collected fields and empties the builder.
    /// </summary>
    public class MapiEmailBuilder
    {
        /// <summary>
        /// MAPI flag allowing a logon prompt when no session exists.
        /// </summary>
        private const int MapiLogonUi = 0x1;
        /// <summary>
        /// MAPI flag that shows the send dialog instead of sending directly.
        /// </summary>
        private const int MapiDialog = 0x8;

        private readonly List<string> _to = new List<string>();
        private readonly List<string> _attachments = new List<string>();
        private string _subject;
        private string _body;

        public MapiEmailBuilder AddTo(string address)
        {
            _to.Add(address);
            return this;
        }

        public MapiEmailBuilder SetSubject(string subject)
        {
            _subject = subject;
            return this;
        }

        public MapiEmailBuilder SetBody(string body)
        {
            _body = body;
            return this;
        }

        /// <summary>
        /// A null array is ignored, and each path is checked with File.Exists now, so a file
        /// missing at this moment is dropped without notice.
        /// </summary>
        public MapiEmailBuilder AddAttachment(params string[] fileNames)
        {
            if (fileNames != null)
            {
                _attachments.AddRange(fileNames.Where(File.Exists));
            }

            return this;
        }

        public MapiEmail Build()
        {
            // ToArray copies the lists, so clearing them next leaves the built email unchanged and
            // the builder ready for another message.
            var email = new MapiEmail(_to.ToArray(), _subject, _body, _attachments.ToArray());
            _to.Clear();
            _attachments.Clear();
            _subject = null;
            _body = null;
            return email;
        }

        public class MapiEmail
        {
            private readonly string[] _to;
            private readonly string _subject;
            private readonly string _body;
            private readonly string[] _attachments;

            internal MapiEmail(string[] to, string subject, string body, string[] attachments)
            {
                _to = to;
                _subject = subject;
                _body = body;
                _attachments = attachments;
            }

            /// <summary>
            /// Opens the mail client's send dialog and returns MAPI's result code.
            /// </summary>
            public MapiReturnCode Show()
            {
                // Each address is used both as the display name and as an SMTP-typed address, for
                // a TO recipient.
                var recipients = _to.Select(a => new MapiRecipDesc { recipClass = (int)MapiAddress.TO, name = a, address = "SMTP:" + a }).ToArray();
                // Position -1 leaves the attachment's place in the body to the mail client; the
                // display name is the file name without its folder.
                var files = _attachments.Select(f => new MapiFileDesc { position = -1, path = f, name = Path.GetFileName(f) }).ToArray();
                // With no recipients or files, the pointer is IntPtr.Zero and the count 0.
                var recipientsPtr = ToArrayPtr(recipients);
                var filesPtr = ToArrayPtr(files);
                try
                {
                    var message = new MapiMessage
                    {
                        subject = _subject,
                        noteText = _body,
                        recipCount = recipients.Length,
                        recips = recipientsPtr,
                        fileCount = files.Length,
                        files = filesPtr
                    };
                    // No session and no parent window are passed; the int result is cast to
                    // MapiReturnCode as it is.
                    return (MapiReturnCode)MAPISendMail(IntPtr.Zero, IntPtr.Zero, message, MapiLogonUi | MapiDialog, 0);
                }
                finally
                {
                    // Freed in finally, so the unmanaged memory and marshalled strings are
                    // released even if the call throws.
                    FreeArrayPtr<MapiRecipDesc>(recipientsPtr, recipients.Length);
                    FreeArrayPtr<MapiFileDesc>(filesPtr, files.Length);
                }
            }

            private static IntPtr ToArrayPtr<T>(T[] items)
            {
                // An empty array allocates nothing, and its pointer stays zero for FreeArrayPtr to
                // skip.
                if (items.Length == 0) return IntPtr.Zero;
                var size = Marshal.SizeOf(typeof(T));
                // One block holds all items back to back, each Marshal.SizeOf(T) bytes; for
                // example, three items of 24 bytes take 72 bytes, at offsets 0, 24 and 48.
                var ptr = Marshal.AllocHGlobal(size * items.Length);
                for (var i = 0; i < items.Length; i++)
                {
                    // False because the block is fresh and holds no old structure to destroy; the
                    // strings marshalled here belong to the block until freed.
                    Marshal.StructureToPtr(items[i], ptr + i * size, false);
                }

                return ptr;
            }

            private static void FreeArrayPtr<T>(IntPtr ptr, int count)
            {
                if (ptr == IntPtr.Zero) return;
                var size = Marshal.SizeOf(typeof(T));
                for (var i = 0; i < count; i++)
                {
                    // DestroyStructure frees the strings each struct marshalled, before the block
                    // itself is freed.
                    Marshal.DestroyStructure(ptr + i * size, typeof(T));
                }

                Marshal.FreeHGlobal(ptr);
            }

            /// <summary>
            /// ANSI marshalling sends the string fields as single-byte character pointers.
            /// </summary>
            [DllImport("MAPI32.DLL", CharSet = CharSet.Ansi)]
            private static extern int MAPISendMail(IntPtr session, IntPtr hwnd, MapiMessage message, int flags, int reserved);

            /// <summary>
            /// A sequential class parameter is passed as a pointer to its marshalled fields, so
            /// their order must match MAPI's message layout; unset fields go as null or zero.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            private class MapiMessage
            {
                public int reserved;
                public string subject;
                public string noteText;
                public string messageType;
                public string dateReceived;
                public string conversationID;
                public int flags;
                public IntPtr originator;
                public int recipCount;
                public IntPtr recips;
                public int fileCount;
                public IntPtr files;
            }

            /// <summary>
            /// Field order and types must match MAPI's recipient descriptor; the entry id stays
            /// zero.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            private struct MapiRecipDesc
            {
                public int reserved;
                public int recipClass;
                public string name;
                public string address;
                public int eIDSize;
                public IntPtr entryID;
            }

            /// <summary>
            /// Field order and types must match MAPI's file descriptor; type and flags stay zero.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
            private struct MapiFileDesc
            {
                public int reserved;
                public int flags;
                public int position;
                public string path;
                public string name;
                public IntPtr type;
            }
        }
    }
}

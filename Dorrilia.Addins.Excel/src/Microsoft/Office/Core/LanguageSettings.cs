/*
 * Embedded Office COM type for language settings: an indexer reads a language id per
 * application-language kind, and a method tests a language for editing.
 */
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    [ComImport]
    [Guid("000C0353-0000-0000-C000-000000000046")]
    [TypeIdentifier]
    public interface LanguageSettings : _IMsoDispObj
    {
        /// <summary>
        /// The indexer is published as LanguageID and returns an int for each MsoAppLanguageID.
        /// </summary>
        [DispId(1)]
        [IndexerName("LanguageID")]
        int this[[In] MsoAppLanguageID Id]
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [DispId(1)]
            get;
        }

        [DispId(2)]
        [MethodImpl(MethodImplOptions.InternalCall)]
        [SpecialName]
        bool get_LanguagePreferredForEditing([In] MsoLanguageID lid);
    }
}

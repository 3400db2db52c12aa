// Stand-in for office.dll (Microsoft.Office.Core): the members the add-ins call, next to the project's own
// embedded declarations joined from Dorrilia.Addins.Excel/Dorrilia.PowerPointAddIn (LanguageSettings, MsoLanguageID, IRibbonUI, ...).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Core
{
    /// <summary>
    /// Binds the joined files' [TypeIdentifier] to a plain marker: the compiler hides real TypeIdentifier
    /// (no-PIA local) types of a referenced assembly from its users, so they could not be used at all.
    /// </summary>
    [AttributeUsage(AttributeTargets.All)]
    internal sealed class TypeIdentifierAttribute : Attribute
    {
        public TypeIdentifierAttribute() { }
        public TypeIdentifierAttribute(string scope, string identifier) { }
    }

    [ComImport, Guid("000C0300-0000-0000-C000-000000000046")]
    public interface _IMsoDispObj { }

    public partial interface CustomXMLPart { }

    public enum MsoDocProperties { msoPropertyTypeNumber = 1, msoPropertyTypeBoolean, msoPropertyTypeDate, msoPropertyTypeString, msoPropertyTypeFloat }

    public enum MsoFileDialogType { msoFileDialogOpen = 1, msoFileDialogSaveAs, msoFileDialogFilePicker, msoFileDialogFolderPicker }

    /// <summary>Application.LanguageSettings; LanguageID[id] is read as Excel's indexed property (set it to mimic another UI language).</summary>
    public class LanguageSettingsClass : LanguageSettings
    {
        public Dictionary<MsoAppLanguageID, int> LanguageID { get; } = Enum.GetValues(typeof(MsoAppLanguageID)).Cast<MsoAppLanguageID>()
            .ToDictionary(id => id, id => (int)MsoLanguageID.msoLanguageIDEnglishUS);

        int LanguageSettings.this[MsoAppLanguageID Id] => LanguageID[Id];

        public bool get_LanguagePreferredForEditing(MsoLanguageID lid) => LanguageID.ContainsValue((int)lid);
    }

    /// <summary>A file dialog; the host sets SelectedPath (null = cancelled) before Show is called.</summary>
    public class FileDialog
    {
        public string InitialFileName { get; set; }
        public string SelectedPath { get; set; }
        public FileDialogSelectedItems SelectedItems { get; } = new FileDialogSelectedItems();

        public int Show()
        {
            SelectedItems.Items.Clear();
            if (SelectedPath == null) return 0;
            SelectedItems.Items.Add(SelectedPath);
            return -1;
        }
    }

    public class FileDialogSelectedItems : IEnumerable
    {
        internal readonly List<string> Items = new List<string>();
        public int Count => Items.Count;
        public string Item(int index) => Items[index - 1];
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }

    public class COMAddIn
    {
        public string Description { get; set; }
        public bool Connect { get; set; }
    }

    public class COMAddIns : IEnumerable
    {
        public List<COMAddIn> Items { get; } = new List<COMAddIn>();
        public int Count => Items.Count;
        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}

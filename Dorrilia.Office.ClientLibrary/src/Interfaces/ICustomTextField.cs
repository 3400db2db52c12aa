using System;
using System.Windows.Input;
using Dorrilia.Office.ClientLibrary.Enums;
using Dorrilia.Office.ClientLibrary.Events;

namespace Dorrilia.Office.ClientLibrary.Interfaces
{
    /// <summary>
    /// Represents a custom field inserted into a rich text document
    /// </summary>
    public interface ICustomTextField
    {
        /// <summary>
        /// Gets the field action command.
        /// </summary>
        /// <value>The field action command.</value>
        ICommand FieldActionCommand { get; }

        /// <summary>
        /// Occurs when the field is inserted into a document.
        /// </summary>
        event CustomTextFieldEventHandler FieldInserted;

        /// <summary>
        /// Gets the reference.
        /// </summary>
        /// <value>
        /// The reference.
        /// </value>
        Guid Reference { get; }

        /// <summary>
        /// Gets the type of the field.
        /// </summary>
        /// <value>The type of the field.</value>
        CustomFieldTypes FieldType { get; }

        /// <summary>
        /// Gets the fully-qualified name of the field.
        /// </summary>
        /// <value>The fully-qualified name of the type.</value>
        string FieldName { get; }

        /// <summary>
        /// Gets the name of the display.
        /// </summary>
        /// <value>The name of the display.</value>
        string DisplayName { get; }

        /// <summary>
        /// Gets or sets the Times Selected ListView.
        /// </summary>
        int TimesSelected { get; set; }

        /// <summary>
        /// Gets Whether or not item was selected.
        /// </summary>
        bool IsSelected { get; }

        /// <summary>
        /// Gets the display value based on the user preferences
        /// </summary>
        /// <returns>The display value</returns>
        string GetDisplayValue();
    }
}

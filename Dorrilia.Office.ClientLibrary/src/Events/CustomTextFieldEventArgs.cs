using System;
using Dorrilia.Office.ClientLibrary.Interfaces;

namespace Dorrilia.Office.ClientLibrary.Events
{
    /// <summary>
    /// Custom event arguments to point to a field that has been inserted into the document
    /// </summary>
    /// <seealso cref="System.EventArgs" />
    public class CustomTextFieldEventArgs : EventArgs
    {
        /// <summary>
        /// Constructor sets the field reference
        /// </summary>
        /// <param name="field">The field which is processed in an event</param>
        public CustomTextFieldEventArgs(ICustomTextField field)
        {
            // The field is not null-checked. It cannot be replaced after construction.
            Field = field;
        }

        /// <summary>
        /// Get the field reference
        /// </summary>
        /// <value>The field.</value>
        public ICustomTextField Field { get; private set; }

        /// <summary>The field, under the name handlers read it by.</summary>
        public ICustomTextField Entity => Field;
    }
}

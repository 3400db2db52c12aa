/*
 * Holds a workbook's write options as change-tracked flags. Each setter stores a new value and
 * raises OnSettingChanged with that property's name, while assigning the current value raises
 * nothing. ApplyDorriliaFormatting is derived as the opposite of PreserveExcelFormatting, so it
 * has no field or event of its own. For example, when PreserveExcelFormatting is true,
 * ApplyDorriliaFormatting reads false.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Excel.GUI.Settings;
using SettingChangedEventHandler = Dorrilia.Plugins.Business.SettingChangedEventHandler;

// ReSharper disable NonReadonlyMemberInGetHashCode

namespace Dorrilia.Plugins.Excel.GUI.Classes.Settings
{
    [Serializable, ExcludeFromCodeCoverage]
    public class WorkbookSettings : IWriteSettings
    {
        private bool _preserveExcelFormatting;
        private bool _preserveExcelFormulas;
        private bool _insertNewMembers;
        /// <summary>
        /// Dorrilia styling and connection details start switched on, while the other options start
        /// off.
        /// </summary>
        private bool _applyStyling = true;
        private bool _displayConDetails = true;

        public bool PreserveExcelFormatting
        {
            get => _preserveExcelFormatting;
            set
            {
                if (_preserveExcelFormatting == value) return;

                _preserveExcelFormatting = value;
                CallValueChanged();
            }
        }

        public bool ApplyDorriliaFormatting => !PreserveExcelFormatting;

        public bool PreserveExcelFormulas
        {
            get => _preserveExcelFormulas;
            set
            {
                if (_preserveExcelFormulas == value) return;

                _preserveExcelFormulas = value;
                CallValueChanged();
            }
        }

        public bool ApplyDorriliaStyling
        {
            get => _applyStyling;
            set
            {
                if (_applyStyling == value) return;

                _applyStyling = value;
                CallValueChanged();
            }
        }

        public bool InsertNewMembersOnRefresh
        {
            get => _insertNewMembers;
            set
            {
                if (_insertNewMembers == value) return;

                _insertNewMembers = value;
                CallValueChanged();
            }
        }

        public bool DisplayConnectionDetails
        {
            get => _displayConDetails;
            set
            {
                if (_displayConDetails == value) return;

                _displayConDetails = value;
                CallValueChanged();
            }
        }

        /// <summary>
        /// Handlers receive this instance and the name of the property that changed, for example
        /// "ApplyDorriliaStyling".
        /// </summary>
        public event SettingChangedEventHandler OnSettingChanged;

        [ExcludeFromCodeCoverage]
        private void CallValueChanged([CallerMemberName] string propertyName = null)
        {
            OnSettingChanged?.Invoke(this, propertyName);
        }

        public WorkbookSettings()
        {
        }

        /// <summary>
        /// The values go through the setters, but no handler can be attached yet during
        /// construction, so no event reaches anyone. Passing true for applyStyling or
        /// displayConDetails changes nothing, because both fields already start as true.
        /// </summary>
        public WorkbookSettings(bool preserveExcelFormatting, bool preserveExcelFormulas, bool applyStyling, bool insertNewMembers, bool displayConDetails)
        {
            PreserveExcelFormatting = preserveExcelFormatting;
            PreserveExcelFormulas = preserveExcelFormulas;
            ApplyDorriliaStyling = applyStyling;
            InsertNewMembersOnRefresh = insertNewMembers;
            DisplayConnectionDetails = displayConDetails;
        }

        /// <summary>
        /// The copy holds the same five flags but none of this instance's event handlers. Changes
        /// made to it notify nobody until handlers are attached to it.
        /// </summary>
        public WorkbookSettings Copy()
        {
            return new WorkbookSettings(PreserveExcelFormatting, PreserveExcelFormulas, ApplyDorriliaStyling, InsertNewMembersOnRefresh, DisplayConnectionDetails);
        }
    }
}

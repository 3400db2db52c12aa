/*
 * Models a ribbon checkbox tied to one entry of the application's DataSources, chosen by index.
 * The constructor resolves the entry once, and the label, super tip, visible flags and click
 * callback all work from that result. A missing entry shows "empty" with a fixed super tip and
 * VisibleFlags.Visible. A found entry shows its Name with VisibleFlags.Custom1.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dorrilia.Authentication.Interfaces;
using Dorrilia.Integrations.Common.Settings.Global;
using Dorrilia.Integrations.Common.Settings.Interfaces;

namespace Dorrilia.PowerPointAddIn.Ribbon
{
    public class RibbonServerCheckBox : RibbonBaseCheckBox
    {
        private IApplicationSettings _appSettings;
        private List<IDataSourceSettings> _serverConnections;

        public int ConnectionIndex { get; private set; }

        private IDataSourceSettingsViewModel _serversettings;
        private Action<IDataSourceSettingsViewModel> _pressedAction;

        public RibbonServerCheckBox() { }

        public RibbonServerCheckBox(int index, IApplicationSettings appSettings, string screenTip, string superTip, Action<IDataSourceSettingsViewModel> pressed) : base()
        {
            _appSettings = appSettings;
            _serverConnections = appSettings?.DataSources;
            // Needs _serverConnections, which is set on the line above. GetSuperTip below in turn
            // needs _serversettings.
            _serversettings = GetServerSettings(index);

            ConnectionIndex = index;
            _pressedAction = pressed;
            ScreenTip = screenTip;
            SuperTip = GetSuperTip(superTip);

            VisibleStates = (_serversettings == null) ? VisibleFlags.Visible : VisibleFlags.Custom1;
        }

        public override void Pressed()
        {
            // The resolved settings go to the callback, or null when no entry was found.
            _pressedAction?.Invoke(_serversettings);
        }

        private IDataSourceSettingsViewModel GetServerSettings(int index)
        {
            if (_serverConnections == null || !_serverConnections.Any())
            {
                return null;
            }

            // With 3 data sources, indexes 0 to 2 resolve, while 3 or -1 yield null. If a resolved
            // entry does not implement IDataSourceSettingsViewModel, the cast throws
            // InvalidCastException.
            if (index >= 0 && index < _serverConnections.Count)
            {
                return (IDataSourceSettingsViewModel)_serverConnections[index];
            }

            return null;
        }

        private string GetSuperTip(string supertip)
        {
            if (_serversettings == null)
            {
                return "There is no connection";
            }

            // The super tip passed in is a format string whose {0} receives the connection Name.
            return string.Format(supertip, _serversettings.Name);
        }

        protected override string GetLabel()
        {
            if (_serversettings == null)
            {
                return "empty";
            }

            return _serversettings.Name;
        }
    }
}

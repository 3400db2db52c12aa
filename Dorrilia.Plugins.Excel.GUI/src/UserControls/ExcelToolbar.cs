/*
 * A COM-visible Windows Forms control that shows the current connection as a workspace > model >
 * module path beside a refresh button. The label fills the space left by the right-docked button.
 * Every toolbar instance reports clicks through the one static event, with itself as sender.
 * Setting Connection redraws the label and enables the button only while a connection is set.
 */
using System;
using System.Windows.Forms;
using Dorrilia.Integrations.Connection;

namespace Dorrilia.Plugins.Excel.GUI.UserControls
{
    /// <summary>
    /// Content of the toolbar task pane: the active connection's breadcrumb and a refresh button.
    /// </summary>
    [System.Runtime.InteropServices.ComVisible(true)]
    public class ExcelToolbar : UserControl
    {
        private readonly Label _connectionLabel = new Label { Dock = DockStyle.Fill, AutoEllipsis = true, TextAlign = System.Drawing.ContentAlignment.MiddleLeft };
        private readonly Button _refreshButton = new Button { Dock = DockStyle.Right, Text = UIStrings.Ribbon_RefreshBtn, AutoSize = true };
        private DorriliaConnection _connection;

        /// <summary>Raised by any toolbar's refresh button.</summary>
        public static event OnRefreshedClickedEvent RefreshedClickedEvent;

        public ExcelToolbar()
        {
            // The label is added before the button because WinForms docks the last-added control
            // first: the button claims the right edge and the label fills the rest.
            Controls.Add(_connectionLabel);
            Controls.Add(_refreshButton);
            _refreshButton.Click += (s, e) => RefreshedClickedEvent?.Invoke(this);
            // Starts in the no-connection state, with the refresh button disabled.
            UpdateConnection();
        }

        /// <summary>Vertical DPI scale factor (1 at 96 dpi).</summary>
        public float DpiY
        {
            get
            {
                using (var graphics = CreateGraphics())
                {
                    // At 144 dpi this gives 1.5.
                    return graphics.DpiY / 96f;
                }
            }
        }

        public bool IsEnabled { get => Enabled; set => Enabled = value; }

        public DorriliaConnection Connection
        {
            get => _connection;
            set
            {
                _connection = value;
                UpdateConnection();
            }
        }

        private void UpdateConnection()
        {
            _connectionLabel.Text = _connection == null
                ? UIStrings.TaskPane_NoConnection
                : $"{_connection.WorkSpaceName} > {_connection.ModelName} > {_connection.ModuleName}";
            // Refresh is possible only while a connection is set.
            _refreshButton.Enabled = _connection != null;
        }
    }
}

using System;
using System.Windows;
using System.Windows.Controls;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using Dorrilia.Integrations.Common.UI.Interfaces;

namespace Dorrilia.Plugins.Excel.GUI.Views
{
    /// <summary>
    ///     Interaction logic for WriteBackView.xaml
    /// </summary>
    public partial class WriteBackView : IDockableControl
    {
        /// <summary>
        /// The default Guid is made once at registration; each instance sets its own Id in the
        /// constructor.
        /// </summary>
        public static readonly DependencyProperty IdProperty =
            DependencyProperty.Register("Id", typeof(Guid), typeof(WriteBackView), new PropertyMetadata(Guid.NewGuid()));

        /// <summary>
        /// New panels dock at the bottom unless a position is set.
        /// </summary>
        public static readonly DependencyProperty DockPositionProperty =
            DependencyProperty.Register("DockPosition", typeof(DockPosition), typeof(WriteBackView),
                new PropertyMetadata(Dorrilia.Integrations.Common.UI.Enumerations.DockPosition.Bottom));

        public WriteBackView()
        {
            InitializeComponent();
            Id = Guid.NewGuid();
        }

        /// <summary>
        ///     Id of the object of type Guid
        /// </summary>
        public Guid Id
        {
            get => (Guid)GetValue(IdProperty);
            set => SetValue(IdProperty, value);
        }

        /// <summary>
        /// The getter casts to the non-nullable enum, so storing null through the setter makes the
        /// getter throw.
        /// </summary>
        public DockPosition? DockPosition
        {
            get => (DockPosition)GetValue(DockPositionProperty);
            set => SetValue(DockPositionProperty, value);
        }
    }
}

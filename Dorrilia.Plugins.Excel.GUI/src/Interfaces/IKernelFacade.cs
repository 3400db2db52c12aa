/*
 * Gathers getters for repositories, controllers, factories and shared services into one interface,
 * together with the members inherited from IQuatavioDataSource. A holder of a single reference can
 * therefore reach all of them. Every member declared here except QuatavioServer is get-only.
 */
using Dorrilia.CoreLib.Interfaces;
using Dorrilia.Extensions.ProxyResolver.Interfaces;
using Dorrilia.Integrations.Common.UI.Interfaces;
using Dorrilia.Plugins.Business;
using Dorrilia.Plugins.Business.Interfaces;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Data.Repositories;
using Dorrilia.Plugins.Excel.GUI.Classes.Settings.Features;
using Dorrilia.Plugins.Excel.GUI.Controllers;
using Dorrilia.Plugins.Excel.GUI.Data;
using Dorrilia.Plugins.Excel.GUI.ViewModels;
using Dorrilia.Plugins.GUI.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using System;
using System.Reactive.Subjects;

namespace Dorrilia.Plugins.Excel.GUI.Interfaces
{
    /// <summary>
    /// Obsolete without the error flag: references still compile, but each one draws a warning at
    /// build time. The message asks that members only be removed.
    /// </summary>
    [Obsolete("used for refactoring, do not add to this class, only remove please!")]
    public interface IKernelFacade : IQuatavioDataSource
    {
        /// <summary>
        /// The only member declared here with a setter, so any holder can change it.
        /// </summary>
        string QuatavioServer { get; set; }

        ISheetTabStyleController SheetTabStyleController { get; }

        IGroupSyncController GroupSyncController { get; }

        INamedRangeRepository NamedRangeRepository { get; }

        ICellRepository CellRepository { get; }

        ISheetRepository SheetRepository { get; }

        CellFactory CellFactory { get; }

        IConnectionGroupTracker ConnectionGroupTracker { get; }

        IReactiveMessageQueue ReactiveMessageQueue { get; }

        /// <summary>
        /// ISubject&lt;User&gt; is both observer and observable, so a holder can push Users with
        /// OnNext and also subscribe to them.
        /// </summary>
        ISubject<User> UserStream { get; }

        ExcelTaskPaneManager ExcelTaskPaneManager { get; }

        ITaskPaneFactory TaskPaneFactory { get; }

        IAuthenticationSsoRepository AuthenticationSsoRepository { get; }

        IAuthenticationBasicRepository AuthenticationBasicRepository { get; }

        IUserRepository UserRepository { get; }

        IProxyResolver ProxyResolver { get; }

        TenantLoggingFeatureToggle TenantLoggingFeatureToggle { get; }

        IConnectedWorksheetRepository ConnectedWorksheetRepository { get; }
    }
}

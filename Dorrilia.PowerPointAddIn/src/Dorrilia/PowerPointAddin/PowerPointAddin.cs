using System.Windows.Threading;
using Dorrilia.Plugins.PPTX.BindingModels;
using Dorrilia.PowerPointAddIn.Data;
using Dorrilia.PowerPointAddIn.UI.Logic;
using Microsoft.Office.Interop.PowerPoint;

namespace Dorrilia.PowerPointAddIn
{
    /// <summary>
    /// The add-in object the host creates: it starts the Bootstrapper, hands out the ribbon and keeps the
    /// active presentation's data model in its custom XML part.
    /// </summary>
    public class PowerPointAddin
    {
        private Bootstrapper _bootstrapper;
        private TaskPaneController _taskPaneController;
        private PowerPointRibbon _ribbon;

        internal static DataModelDecorator DocumentModel { get; private set; }

        public static int SelectedSlideCount { get; set; }

        public Application Application { get; }

        public PowerPointAddin(Application application)
        {
            Application = application;
            Globals.PowerPointAddin = this;
        }

        /// <summary>Called by the host before Startup, as VSTO does.</summary>
        public PowerPointRibbon CreateRibbonExtensibilityObject()
        {
            return _ribbon = new PowerPointRibbon(_bootstrapper ?? (_bootstrapper = new Bootstrapper(Dispatcher.CurrentDispatcher)));
        }

        public void Startup()
        {
            _bootstrapper = _bootstrapper ?? new Bootstrapper(Dispatcher.CurrentDispatcher);
            _taskPaneController = new TaskPaneController(null);
            Application.WindowSelectionChange += selection => { WindowSelectionChanged(); _ribbon?.Invalidate(); };
            Application.PresentationOpen += LoadDocumentModel;
            Application.WindowActivate += (presentation, window) => { LoadDocumentModel(presentation); WindowSelectionChanged(); _ribbon?.Invalidate(); };
            // Started on PowerPoint's start screen there is no presentation (ActivePresentation throws): the events above read the first one opened.
            if (Application.Presentations.Count == 0) return;
            LoadDocumentModel(Application.ActivePresentation);
            WindowSelectionChanged();
        }

        /// <summary>Reads the presentation's data model and writes it back whenever it is committed.</summary>
        public void LoadDocumentModel(Presentation presentation)
        {
            DocumentModel = new DataModelDecorator(CustomPartsController.RetrieveCustomXMLPart(presentation));
            DocumentModel.OnDataModelChanged += xml => CustomPartsController.AddCustomXmlPartToPresentation(presentation, xml);
            Office.BusinessLibrary.Helpers.PowerPointConnectionHelper.Instance.DocumentCache = DocumentModel.DataModel;
        }

        public void WindowSelectionChanged()
        {
            _taskPaneController.ActiveWindowChanged(Application.ActiveWindow);
            SelectedSlideCount = Application.ActiveWindow?.View?.Slide != null ? 1 : 0;
        }

        public void Shutdown()
        {
            _bootstrapper.BeginShutdown();
        }
    }

    internal static class Globals
    {
        public static PowerPointAddin PowerPointAddin { get; set; }
    }
}

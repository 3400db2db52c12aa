/*
 * Keeps a presentation's custom-part XML as a DocumentCache object and turns it back into XML when
 * changes are committed. The constructor and RefreshDataModel parse the XML and fall back to an
 * empty DocumentCache when parsing yields null, so DataModel is non-null after either call.
 * CommitChanges serializes DataModel and hands the XML to OnDataModelChanged subscribers, which
 * decide where it is stored. Both directions log connections that share an Id but keep them.
 */
using System;
using System.Linq;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.BusinessLibrary.Helpers;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;

namespace Dorrilia.PowerPointAddIn.Data
{
    class DataModelDecorator
    {
        private static ILoggingProxy _log
            = new LoggingFactory<DataModelDecorator>().Create();
        
        private string _customPartsXml = string.Empty;

        internal event Action<string> OnDataModelChanged;

        public DocumentCache DataModel { get; set; }

        public DataModelDecorator(string customPartsXml)
        {
            _customPartsXml = customPartsXml;
            RefreshDataModel(customPartsXml);
        }

        public void RefreshDataModel(string customPartsXml)
        {
            DataModel = DeserialiseFromString(customPartsXml);

            if (DataModel == null)
            {
                DataModel = new DocumentCache();
            }
        }

        private DocumentCache DeserialiseFromString(string customPartsXml)
        {
            var documentCache = SerialisationHelper.DeserialiseFromString<DocumentCache>(customPartsXml);

            if (documentCache != null)
            {
                // Compares the number of distinct Ids with the number of connections. Ids 1, 2, 2
                // give 2 groups against 3 items, so a message is logged, and the duplicates stay
                // in the cache.
                if (documentCache.Connections.GroupBy(q => q.Id).Count() != documentCache.Connections.Count())
                {
                    _log.Info("deserialising document cache detected duplicates", false);
                }
            }

            return documentCache;
        }

        private string SerialiseToXml(DocumentCache dataModel)
        {
            if (dataModel != null)
            {
                if (dataModel.Connections.GroupBy(q => q.Id).Count() !=
                    dataModel.Connections.Count())
                {
                    _log.Info("serialising document cache detected duplicates", false);
                }
            }

            return SerialisationHelper.SerialiseToXml(dataModel);
        }

        internal void CommitChanges()
        {
            // With no Connections collection nothing is serialized and the event is not raised.
            // DataModel itself must be non-null here.
            if (DataModel.Connections == null)
            {
                return;
            }
            
            _customPartsXml = SerialiseToXml(DataModel);

            if (OnDataModelChanged != null)
            {
                OnDataModelChanged(_customPartsXml);
            }
        }
    }
}

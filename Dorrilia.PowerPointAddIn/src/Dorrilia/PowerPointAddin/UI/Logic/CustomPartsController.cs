/*
 * Writes and reads the add-in's XML in a presentation's CustomXMLParts, finding its part by the
 * namespace URI that GetNamespace returns. A write deletes every part with that namespace before
 * adding the new XML, so the presentation keeps one copy. A read returns the first matching part's
 * XML, or null when none matches. When the Office calls throw, it logs and shows the error and
 * returns an empty string.
 */
using System;
using Dorrilia.Office.AddIn.UI.WPF.Dialogs;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using Microsoft.Office.Interop.PowerPoint;

namespace Dorrilia.PowerPointAddIn.UI.Logic
{
    public static class CustomPartsController
    {
        private static ILoggingProxy _log
            = new LoggingFactory<LoggingProxy>().Create();

        private static string GetNamespace()
        {
            return "http://dorrilia.com/Connections.xsd";
        }

        public static void AddCustomXmlPartToPresentation(Presentation presentation, string xmlString)
        {
            Microsoft.Office.Core.CustomXMLPart customXmlPart = null;

            foreach (Microsoft.Office.Core.CustomXMLPart nextPart in presentation.CustomXMLParts)
            {
                customXmlPart = nextPart;

                // Exact, case-sensitive comparison of the part's namespace with the fixed URI.
                if (customXmlPart.NamespaceURI.ToString() == GetNamespace())
                {
                    customXmlPart.Delete();
                }
            }

            customXmlPart = null;
            // Type.Missing fills the optional schema collection argument, so the part is added
            // without a schema.
            customXmlPart = presentation.CustomXMLParts.Add(xmlString, System.Type.Missing);
        }

        public static string RetrieveCustomXMLPart(Presentation presentation)
        {
            Microsoft.Office.Core.CustomXMLPart customXmlPart = null;
            try
            {
                foreach (Microsoft.Office.Core.CustomXMLPart nextPart in presentation.CustomXMLParts)
                {
                    customXmlPart = nextPart;
                    if (customXmlPart.NamespaceURI.ToString() == GetNamespace())
                    {
                        return customXmlPart.XML.ToString();
                    }
                }
            }
            catch (Exception ex)
            {
                _log.Error(ex.Message, ex);
                ShowError(ex);
                // Returning an empty string on failure lets callers tell an error apart from the
                // null returned when no part exists.
                return "";
            }

            return null;
        }

        // Own method, so a runtime without WPF (Mono) can still compile RetrieveCustomXMLPart.
        private static void ShowError(Exception ex) => new OLDMessageDialog(Office.ClientLibrary.Enums.NotificationTypes.Error).Show(ex.ToString());


    }
}

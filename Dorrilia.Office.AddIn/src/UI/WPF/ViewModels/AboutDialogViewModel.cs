using Dorrilia.Office.BusinessLibrary.Data;
using Dorrilia.Office.BusinessLibrary.Data.Enums;
using Dorrilia.Office.BusinessLibrary.Security;
using Dorrilia.Office.ClientLibrary.Data;
using Dorrilia.Office.Resources;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels
{
    public class AboutDialogViewModel
    {
        public string MultiLineSessionIDs { get; private set; }

        public AboutDialogViewModel(ProductDetails productDetails, HashSet<string> sessionIds)
        {
            ProductViewModel = new ProductViewModel(productDetails);

            UpdaterLocationLabel = LocalisedResource.AboutUpdaterLocationPrefix;
            ClientVersionLabel = LocalisedResource.ClientVersion;
            AddinTitle = LocalisedResource.PP_AddinTitle;
            DialogTitle = LocalisedResource.PP_AboutTitle;
            // The year is read from the local clock each time the view model is constructed.
            Copyrights = $"© {DateTime.Now.Year} {LocalisedResource.PP_AboutCopyright}";
            DisplayDownloadLink = false;

            // HashSet has no defined order, so the ID lines may appear in any order; an empty set
            // gives an empty string.
            MultiLineSessionIDs = string.Join(Environment.NewLine, sessionIds.ToArray());
        }

        public string DialogTitle { get; set; }
        public string AddinTitle { get; set; }
        public string ServerLocationLabel { get; set; }
        public string UpdaterLocationLabel { get; set; }
        public string ServerVersionLabel { get; set; }
        public string ClientVersionLabel { get; set; }
        public string Copyrights { get; set; }
        public ProductViewModel ProductViewModel { get; set; }
        public string DownloadLink { get; set; }
        public bool DisplayDownloadLink { get; set; }

        private static string DEFAULT_SERVICE_LOCATION = "https://sdp.example";
        private static string UAT_SERVICE_LOCATION = "https://sdp-uat.example";

        /// <summary>
        /// Any product type other than PowerPoint returns an empty string.
        /// </summary>
        private static string ConstructDownloadLink(ProductType productType)
        {
            var oHost = string.Empty;
            var serverLocation = GetServerLocation(LoginState.ServiceLocation.ToString());

            if (productType == ProductType.PowerPoint)
            {
                oHost = $"{serverLocation}/add-ins/powerpoint/updates/Dorrilia.PowerPoint.Setup.exe";
            }

            return oHost;
        }

        /// <summary>
        /// Matching is exact, trailing slash included, so the UAT address without its slash falls
        /// through to the default location.
        /// </summary>
        private static string GetServerLocation(string serviceLocation)
        {
            switch (serviceLocation)
            {
                case "https://api.example/":
                    return DEFAULT_SERVICE_LOCATION;
                case "https://api-uat.example/":
                    return UAT_SERVICE_LOCATION;
                default:
                    return DEFAULT_SERVICE_LOCATION;
            }
        }
    }
}

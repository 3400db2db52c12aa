/*
 * Carries what ProductHelper gathers about the running product: host type, Office version, a
 * version description, architecture and assembly version.
 */
using Dorrilia.Office.BusinessLibrary.Data.Enums;

namespace Dorrilia.Office.BusinessLibrary.Data
{
    public class ProductDetails
    {
        public ProductType ProductType { get; set; }

        public OfficeVersion OfficeVersion { get; set; }

        public string ProductVersionDescription { get; set; }

        public string Architecture { get; set; }

        public string Version { get; set; }
    }
}

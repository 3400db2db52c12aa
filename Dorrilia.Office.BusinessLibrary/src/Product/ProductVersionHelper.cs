using Dorrilia.Office.BusinessLibrary.Data.Enums;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;
using System;
using System.Collections.Generic;
using Excel = Microsoft.Office.Interop.Excel;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Dorrilia.Office.BusinessLibrary.Product
{
    /// <summary>
    /// Class for for returning pertinent details about the Office version and Dorrilia Client version.
    /// </summary>
    public static class ProductVersionHelper
    {
        /// <summary>
        /// The logging proxy
        /// </summary>
        private static ILoggingProxy _log = new LoggingFactory<Dorrilia.Plugins.Logging.LoggingProxy.LoggingProxy>().Create();

        /// <summary>
        /// Version Mapping dictionary
        /// </summary>
        private static readonly Dictionary<string, string> _versionMapping = new Dictionary<string, string>
        {
            { "10.0", "2000" },
            { "11.0", "2003" },
            { "12.0", "2007" },
            { "13.0", "for Mac" },
            { "14.0", "2010" },
            { "15.0", "2013" },
            { "16.0", "2016" }
        };

        /// <summary>
        /// Gets Excel Application instance if exists.
        /// </summary>
        private static Excel.Application _excelApplication
        {
            // Each read asks the running object table afresh, so callers get a new lookup every
            // time; a missing instance is logged as an error and yields null rather than throwing.
            get
            {
                try
                {
                    return
                        (Excel.Application)
                            System.Runtime.InteropServices.Marshal.GetActiveObject(
                                "Excel.Application");
                }
                catch (Exception e)
                {
                    _log.Error(e.Message, e);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets PowerPoint Application instance if exists.
        /// </summary>
        private static PowerPoint.Application _ppApplication
        {
            // Same pattern as the Excel getter: no cached instance, and failure to find a running
            // PowerPoint is logged and returns null.
            get
            {
                try
                {
                    return
                        (PowerPoint.Application)
                            System.Runtime.InteropServices.Marshal.GetActiveObject(
                                "PowerPoint.Application");
                }
                catch (Exception e)
                {
                    _log.Error(e.Message, e);
                }

                return null;
            }
        }

        /// <summary>
        /// Gets the excel version.
        /// </summary>
        /// <returns>Excel version number</returns>
        private static string GetExcelVersion()
        {
            // Stays empty when no Excel instance is running, so callers must treat an empty string
            // as "unknown".
            var excelVersion = string.Empty;
            var app = _excelApplication;

            if (app != null)
            {
                excelVersion = app.Version;
            }

            return excelVersion;
        }

        /// <summary>
        /// Gets the power point version.
        /// </summary>
        /// <returns>PowerPoint version number</returns>
        public static string GetPowerPointVersion()
        {
            // Empty when PowerPoint is not running; GetOfficeVersion then maps this to
            // OfficeVersion.None.
            var ppIntVersion = string.Empty;
            var app = _ppApplication;

            if (app != null)
            {
                ppIntVersion = app.Version;
            }

            return ppIntVersion;
        }

        /// <summary>
        /// Retrieves office instance from product type parameter and returns the internal version number.
        /// </summary>
        /// <param name="productType">Product type enumeration {<see cref="ProductType"/>}</param>
        /// <returns>Returns version number</returns>
        private static string GetOfficeVersionNumber(ProductType productType)
        {
            var officeVersion = string.Empty;

            // Every product type other than the PowerPoint add-in is treated as Excel.
            if (productType == ProductType.PowerPointAddIn)
            {
                // Retrieve PowerPoint version
                officeVersion = GetPowerPointVersion();
            }
            else
            {
                // Retrieve Excel version
                officeVersion = GetExcelVersion();
            }

            return officeVersion;
        }

        /// <summary>
        /// Gets the office version.
        /// </summary>
        /// <param name="productType">Product type enumeration {<see cref="ProductType"/>}</param>
        /// <returns>Office version number</returns>
        internal static OfficeVersion GetOfficeVersion(ProductType productType)
        {
            // Matching is by substring, so the order of checks matters: "16.0" is tested before
            // "15.0", and so on, to pick the newest match first.
            var officeVersion = GetOfficeVersionNumber(productType);

            if (officeVersion.Contains("16"))
            {
                return OfficeVersion.Office2016;
            }

            if (officeVersion.Contains("15"))
            {
                return OfficeVersion.Office2013;
            }

            if (officeVersion.Contains("14"))
            {
                return OfficeVersion.Office2010;
            }

            // Anything not matching 16, 15, 14 or 12, including an empty version or "11.0", falls
            // through to None.
            return officeVersion.Contains("12") ? OfficeVersion.Office2007 : OfficeVersion.None;
        }

        /// <summary>
        /// Gets the product version aligned with product type.
        /// </summary>
        /// <param name="productType">Product type {<see cref="ProductType"/>} parameter</param>
        /// <returns>Product description</returns>
        internal static string GetProductVersionDescription(ProductType productType)
        {
            var productDescription = string.Empty;
            var versionNumber = string.Empty;
            var descTemplate = string.Empty;

            if (productType == ProductType.PowerPointAddIn)
            {
                descTemplate = "for PowerPoint {0}";
                versionNumber = GetOfficeVersionNumber(productType);
            }
            else
            {
                descTemplate = "for Excel {0}";
                versionNumber = GetOfficeVersionNumber(productType);
            }

            // Lookup needs the exact version string, for example "16.0" gives "for Excel 2016"; an
            // unmapped or empty version returns an empty description.
            if (_versionMapping.ContainsKey(versionNumber))
            {
                productDescription = string.Format(descTemplate, _versionMapping[versionNumber]);
            }

            return productDescription;
        }

        /// <summary>
        /// Compares current executing assembly name to determine the architecture (i.e. 32 bit or 64 bit)
        /// </summary>
        /// <returns>Architecture type</returns>
        internal static string GetProductArchitectureType()
        {
            // Defaults to 32-bit; only an assembly processor architecture whose name contains "64"
            // (for example Amd64) switches it.
            var architectureType = string.Empty;
            architectureType = "32-bit";

            if (System.Reflection.Assembly.GetExecutingAssembly().GetName().ProcessorArchitecture.ToString().Contains("64"))
            {
                architectureType = "64-bit";
            }

            return architectureType;
        }
    }
}

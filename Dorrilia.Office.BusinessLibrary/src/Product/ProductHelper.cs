/*
 * Keeps product information in process-wide static state. ProductDetails is built lazily on its
 * first read from ProductType, the host and this library's assembly version, then cached until
 * ProductType is set again.
 */
using Dorrilia.Office.BusinessLibrary.Data;
using Dorrilia.Office.BusinessLibrary.Data.Enums;

namespace Dorrilia.Office.BusinessLibrary.Product
{
    /// <summary>
    /// What the running add-in is: set ProductType first, the details are read from the host on first use.
    /// </summary>
    public static class ProductHelper
    {
        private static ProductDetails _productDetails;
        private static ProductType _productType;

        public static ProductType ProductType
        {
            get => _productType;
            set
            {
                _productType = value;
                // Clearing the cache makes the next read of ProductDetails rebuild with the new
                // type. Reading the details before the type is set caches them built from the
                // default ProductType until a set clears them.
                _productDetails = null;
            }
        }

        /// <summary>
        /// Version comes from this library's assembly, not from the Office host.
        /// </summary>
        public static ProductDetails ProductDetails => _productDetails ?? (_productDetails = new ProductDetails
        {
            ProductType = ProductType,
            OfficeVersion = ProductVersionHelper.GetOfficeVersion(ProductType),
            ProductVersionDescription = ProductVersionHelper.GetProductVersionDescription(ProductType),
            Architecture = ProductVersionHelper.GetProductArchitectureType(),
            Version = typeof(ProductHelper).Assembly.GetName().Version.ToString()
        });

        public static string LoggedInUserFirstName { get; set; }

        public static bool IsBetaMode { get; set; }

        /// <summary>Product lines appended to support emails.</summary>
        public static string InformationForEmail =>
            $"Product: {ProductDetails.ProductType} {ProductDetails.Version} {ProductDetails.ProductVersionDescription} ({ProductDetails.Architecture})";
    }
}

/*
 * Wraps a product's details for display: the version as is, and a description with the
 * architecture appended.
 */
using Dorrilia.Office.BusinessLibrary.Data;

namespace Dorrilia.Office.ClientLibrary.Data
{
    /// <summary>The product lines the About dialog shows.</summary>
    public class ProductViewModel
    {
        public ProductViewModel(ProductDetails productDetails)
        {
            ProductDetails = productDetails;
        }

        public ProductDetails ProductDetails { get; }
        public string Version => ProductDetails.Version;
        /// <summary>
        /// For example, "Desktop Suite" and "x64" give "Desktop Suite (x64)"; a null part leaves
        /// its place empty.
        /// </summary>
        public string Description => $"{ProductDetails.ProductVersionDescription} ({ProductDetails.Architecture})";
    }
}

namespace Dorrilia.Office.BusinessLibrary.Data.Models
{
    using Dorrilia.Office.Api.Common;

    /// <summary>
    /// Extracts the data and the result from the View response for ease of use - as the two combined have no logical association
    /// </summary>
    public class ViewData
    {
        /// <summary>
        /// Gets or sets the view part of the response
        /// </summary>
        public View View { get; set; }

        /// <summary>
        /// Gets or sets the literal result (status, reason etc)
        /// </summary>
        public Result Result { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="ViewData" /> class.
        /// </summary>
        /// <param name="view">The returned <see cref="View"/></param>
        /// <param name="result">The returned <see cref="Result"/></param>
        public ViewData(View view, Result result)
        {
            // The View and the Result are stored exactly as passed in, and neither one is checked
            // for null.
            View = view;
            Result = result;
        }
    }
}

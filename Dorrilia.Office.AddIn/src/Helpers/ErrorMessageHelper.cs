/*
 * Maps a failure type from a refresh-all run to one localized message, with several types sharing
 * a message. Any type not listed falls back to the unexpected-error text, including values added
 * to the enum later.
 */
using Dorrilia.Office.AddIn.Data;
using Dorrilia.Office.Resources;

namespace Dorrilia.Office.AddIn.Helpers
{
    /// <summary>
    /// Fixed messages collected during a batch run (refresh all), chosen by message type.
    /// </summary>
    public class ErrorMessageHelper
    {
        public string GetRefreshAllErrorMessage(FormMessageType messageType)
        {
            switch (messageType)
            {
                case FormMessageType.ViewTooLarge:
                    return LocalisedResource.RefreshAllViewSizeError;
                case FormMessageType.ViewAccessException:
                    return LocalisedResource.RefreshAllAccessError;
                // Server and timeout failures are reported the same way, as a connection problem.
                case FormMessageType.ServerException:
                case FormMessageType.TimeoutException:
                    return LocalisedResource.RefreshAllConnectionError;
                // Dimension and mixed-dimensionality failures share the compatibility message.
                case FormMessageType.DimensionException:
                case FormMessageType.MixedDimensionalityException:
                    return LocalisedResource.RefreshAllCompatibilityError;
                default:
                    return LocalisedResource.RefreshAllUnexpectedError;
            }
        }
    }
}

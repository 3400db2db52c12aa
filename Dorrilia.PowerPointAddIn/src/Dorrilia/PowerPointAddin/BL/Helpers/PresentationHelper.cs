using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using Dorrilia.Office.AddIn.UI.WPF.ViewModels.AddComponent;
using Dorrilia.Office.Api.Common;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.BusinessLibrary.Helpers;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Microsoft.Office.Core;
using PowerPoint = Microsoft.Office.Interop.PowerPoint;

namespace Dorrilia.PowerPointAddIn.BL.Helpers
{
    /// <summary>
    /// Helper to provide functions that interact with the presentation itself
    /// </summary>
    public static class PresentationHelper
    {
        /// <summary>
        /// Checks to see if the open presentation has any Dorrilia Objects in it
        /// </summary>
        /// <returns></returns>
        public static bool HasDorriliaObjects()
        {
            // With no presentation open, ActivePresentation cannot be read, so this returns before
            // touching it.
            if (Globals.PowerPointAddin.Application.Presentations.Count == 0)
            {
                return false;
            }

            foreach (PowerPoint.Slide slide in Globals.PowerPointAddin.Application.ActivePresentation.Slides)
            {
                foreach (PowerPoint.Shape shape in slide.Shapes)
                {
                    for (int i = 1; i <= shape.Tags.Count; i++)
                    {
                        // Tag names are compared case-insensitively by upper-casing both sides;
                        // any one matching tag is enough, so the scan stops at the first hit.
                        if (shape.Tags.Name(i).ToUpper() == "Dorrilia_Linked_Chart".ToUpper())
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets a collection of all of the Dorrilia objects in the presentation
        /// </summary>
        /// <returns></returns>
        public static ICollection<DorriliaObject> GetAllDorriliaObjects()
        {
            ICollection<DorriliaObject> dorriliaObjects = new List<DorriliaObject>();

            // Returns an empty list rather than null when no presentation is open, so callers can
            // iterate the result directly.
            if (Globals.PowerPointAddin.Application.Presentations.Count == 0)
            {
                return dorriliaObjects;
            }

            foreach (PowerPoint.Slide slide in Globals.PowerPointAddin.Application.ActivePresentation.Slides)
            {
                foreach (PowerPoint.Shape shape in slide.Shapes)
                {
                    for (int i = 1; i <= shape.Tags.Count; i++)
                    {
                        if (shape.Tags.Name(i).ToUpper() == "Dorrilia_Linked_Chart".ToUpper())
                        {
                            DorriliaObject anaObject = new DorriliaObject();

                            // A placeholder reports msoPlaceholder as its own type, so the type of
                            // the content it holds is used instead.
                            if (shape.Type == MsoShapeType.msoPlaceholder)
                            {
                                anaObject.ObjectType = shape.PlaceholderFormat.ContainedType;
                            }
                            else
                            {
                                anaObject.ObjectType = shape.Type;
                            }

                            anaObject.SlideName = slide.Name;
                            anaObject.SlideNumber = slide.SlideNumber;
                            anaObject.SlideId = slide.SlideID;
                            anaObject.ShapeId = shape.Id;
                            // Shape ids are only unique within a slide, so the slide id is
                            // prefixed to make a key unique across the presentation, e.g. slide
                            // 256 and shape 4 give "256-4".
                            anaObject.UniqueId = $"{slide.SlideID}-{shape.Id}";
                            anaObject.ShapeName = shape.Name;

                            // Store the shape as an object because the Dependency Injection in the business layers is not declaring a reference to the PowerPoint interop assembly and therefore cannot see PowerPoint.Shape as a declared type.
                            anaObject.Shape = shape;

                            // Value(i) reads the tag found at the same index as the matched name,
                            // so the settings belong to that tag.
                            DorriliaShapeTag tag = SerialisationHelper.DeserialiseFromString<DorriliaShapeTag>(shape.Tags.Value(i));
                            anaObject.ShapeTag = tag;
                            anaObject.ConnectionId = tag.Tag.DorriliaSourceId;

                            dorriliaObjects.Add(anaObject);
                        }
                    }
                }
            }

            return dorriliaObjects;
        }

        /// <summary>
        /// Cross references the connections in the Tag with a list of <see cref="ExecutedDorriliaConnection"/> and returns the populated <see cref="PresentationComponent"/>s
        /// </summary>
        /// <param name="connections">The connections in the tag</param>
        /// <param name="viewDefinitions">The already executed connections</param>
        /// <param name="service">The model service</param>
        /// <param name="dorriliaObjects">The collection of Dorrilia Objects in the presentation</param>
        /// <param name="ctsToken">The cancellation token</param>
        /// <returns>The collection of populated <see cref="PresentationComponent"/>s</returns>
        public static ICollection<PresentationComponent> GetDataComponents(
            ICollection<DocumentConnection> connections,
            ICollection<ExecutedDorriliaConnection> viewDefinitions,
            IService service,
            ICollection<DorriliaObject> dorriliaObjects,
            CancellationToken ctsToken)
        {
            if (viewDefinitions == null)
            {
                throw new ArgumentNullException(nameof(viewDefinitions));
            }

            ICollection<PresentationComponent> dataComponents = new Collection<PresentationComponent>();

            // A null list means the caller has not gathered objects yet, so the whole presentation
            // is scanned here.
            if (dorriliaObjects == null)
            {
                dorriliaObjects = GetAllDorriliaObjects();
            }

            foreach (DorriliaObject dorriliaObject in dorriliaObjects)
            {
                PresentationComponent component = dorriliaObject.Create();

                // SingleOrDefault throws if two connections share an id; objects whose connection
                // is not listed are skipped.
                DocumentConnection connection = connections.SingleOrDefault(a => a.Id == component.ConnectionId);

                if (connection != null)
                {
                    component.ComponentDimensions = new Collection<PresentationComponentDimension>();

                    // The connection stores its view and model ids as strings, so they are parsed
                    // per comparison; a non-numeric view id or malformed model id throws here.
                    ExecutedDorriliaConnection executedConnection = viewDefinitions.SingleOrDefault(a =>
                        a.Connection.ViewId == long.Parse(connection.ViewId)
                        && a.Connection.ModelId == Guid.Parse(connection.ModelId));

                    if (executedConnection != null)
                    {
                        // Only page-axis dimensions that also have a saved page in the shape tag
                        // become component dimensions; others are ignored.
                        foreach (var dimensionItem in executedConnection.ViewDefinition.Definition.PageAxis.Pages)
                        {
                            DorriliaShapePage page = dorriliaObject.ShapeTag.ShapePages.SingleOrDefault(a => a.ListID == dimensionItem.DimensionID);

                            if (page != null)
                            {
                                // A dimension with no named first item is reported as "Line
                                // Items". The indexer throws if AllDimensions has no entry for
                                // this dimension id.
                                string name = executedConnection.AllDimensions[dimensionItem.DimensionID].Item1?.Name ?? "Line Items";

                                component.ComponentDimensions.Add(new PresentationComponentDimension(component.UniqueId,dimensionItem.DimensionID, name, page));
                            }
                        }

                        // A component is added only when both its connection and an executed view
                        // definition are found, even if it ends with no dimensions.
                        dataComponents.Add(component);
                    }
                }
            }

            return dataComponents;
        }
    }
}

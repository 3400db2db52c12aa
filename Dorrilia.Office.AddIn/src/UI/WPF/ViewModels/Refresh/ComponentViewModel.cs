/*
 * Wraps one linked shape together with the document connection it was built from. Name, slide
 * number, shape, shape type and tag are read from the DorriliaObject on every access.
 * ComponentDimensions starts empty; RefreshDataViewModel fills it with one entry per page in the
 * shape's tag.
 */
using System.Collections.Generic;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data;
using Microsoft.Office.Core;

namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels.Refresh
{
    /// <summary>
    /// One linked shape to refresh: its tag, its document connection and the page it uses per dimension.
    /// </summary>
    public class ComponentViewModel : ViewModelBase
    {
        /// <summary>
        /// Neither argument is checked; with a null DorriliaObject every pass-through property
        /// throws on read.
        /// </summary>
        public ComponentViewModel(DorriliaObject dorriliaObject, DocumentConnection connectionsDetails)
        {
            DorriliaObject = dorriliaObject;
            ConnectionsDetails = connectionsDetails;
        }

        public DorriliaObject DorriliaObject { get; }

        public DocumentConnection ConnectionsDetails { get; }

        public ICollection<ComponentDimensionViewModel> ComponentDimensions { get; } = new List<ComponentDimensionViewModel>();

        public string Name => DorriliaObject.ShapeName;

        public int SlideNumber => DorriliaObject.SlideNumber;

        public object Shape => DorriliaObject.Shape;

        public MsoShapeType ShapeType => DorriliaObject.ObjectType;

        public DorriliaShapeTag ShapeTag => DorriliaObject.ShapeTag;
    }
}

using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Xml.Serialization;
using Dorrilia.Office.BusinessLibrary.Data.Models;
using Dorrilia.Office.ClientLibrary.Data;
using Microsoft.Office.Core;

namespace Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Data
{
    /// <summary>
    /// What a component shape keeps (serialised in its "Dorrilia_Linked_Chart" tag): its connection, the pages
    /// shown, the hidden dimensions and its title / text template.
    /// </summary>
    [Serializable]
    public class DorriliaShapeTag
    {
        public DorriliaTag Tag { get; set; } = new DorriliaTag();
        public Collection<DorriliaShapePage> ShapePages { get; set; } = new Collection<DorriliaShapePage>();
        public Collection<DimensionIdentifier> HiddenDimensions { get; set; } = new Collection<DimensionIdentifier>();
        public bool AutoTitle { get; set; }
        public string OriginalTitle { get; set; }
    }

    [Serializable]
    public class DorriliaTag
    {
        public int DorriliaSourceId { get; set; }
        public string ShapeId { get; set; }
        public string TextboxTemplate { get; set; }
    }

    [Serializable]
    public class DorriliaShapePage
    {
        public long ListID { get; set; }
        public long CurrentPageID { get; set; }
        public bool IsLocked { get; set; }
    }

    [Serializable]
    public class DimensionIdentifier
    {
        public long[] Ids { get; set; }
    }

    /// <summary>A component shape found on a slide.</summary>
    public class DorriliaObject
    {
        public MsoShapeType ObjectType { get; set; }
        public string SlideName { get; set; }
        public int SlideNumber { get; set; }
        public int SlideId { get; set; }
        public int ShapeId { get; set; }
        public string UniqueId { get; set; }
        public string ShapeName { get; set; }
        public object Shape { get; set; }
        public DorriliaShapeTag ShapeTag { get; set; }
        public int ConnectionId { get; set; }

        public PresentationComponent Create()
        {
            return new PresentationComponent
            {
                ObjectType = ObjectType, SlideName = SlideName, SlideNumber = SlideNumber, SlideId = SlideId, ShapeId = ShapeId,
                UniqueId = UniqueId, ShapeName = ShapeName, Shape = Shape, ShapeTag = ShapeTag, ConnectionId = ConnectionId
            };
        }
    }

    /// <summary>A component shape with the page dimensions of its view.</summary>
    public class PresentationComponent : DorriliaObject
    {
        public MsoShapeType ShapeType => ObjectType;
        public Collection<PresentationComponentDimension> ComponentDimensions { get; set; } = new Collection<PresentationComponentDimension>();
    }

    /// <summary>A page dimension of a component's view with the page the component shows.</summary>
    public class PresentationComponentDimension
    {
        public PresentationComponentDimension(string componentUniqueId, long dimensionId, string name, DorriliaShapePage page)
        {
            ComponentUniqueId = componentUniqueId;
            DimensionId = dimensionId;
            Name = name;
            Page = page;
            IsApplicable = page != null;
        }

        public string ComponentUniqueId { get; }
        public long DimensionId { get; }
        public string Name { get; }
        public DorriliaShapePage Page { get; }
        public bool IsApplicable { get; set; }
        public ModelDimension ModelDimension { get; set; }

        /// <summary>The dimension as a builder takes it: the component's page selected, its lock kept.</summary>
        public SyncDimensionViewModel Convert()
        {
            var dimension = ModelDimension ?? new ModelDimension { Id = DimensionId, Name = Name };
            return new SyncDimensionViewModel(dimension, Page.CurrentPageID) { IsLocked = Page.IsLocked };
        }
    }

    /// <summary>Which add-component wizard is shown.</summary>
    public enum WizardType
    {
        Table,
        Chart,
        Text
    }
}

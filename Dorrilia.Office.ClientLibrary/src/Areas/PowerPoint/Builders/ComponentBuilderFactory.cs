/*
 * Picks the builder for an existing PowerPoint shape from its shape type. Charts, tables and text
 * boxes each get a builder bound to that shape, and any other type throws ArgumentException.
 */
using System;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.PowerPoint;
using Dorrilia.Office.BusinessLibrary.Data.Models;

namespace Dorrilia.Office.ClientLibrary.Areas.PowerPoint.Builders
{
    /// <summary>
    /// Factory class to choose a component builder for a given shape type
    /// </summary>
    public static class ComponentBuilderFactory
    {
        public static IComponentBuilder GetBuilder(MsoShapeType shapeType, Shape shape, DocumentCache documentCache)
        {
            switch (shapeType)
            {
                case MsoShapeType.msoChart:
                    return new ComponentChartBuilder(shape);
                case MsoShapeType.msoTable:
                    // The null second argument selects the table builder's refresh constructor,
                    // which throws for a non-null slide.
                    return new ComponentTableBuilder(shape, null);
                case MsoShapeType.msoTextBox:
                    // The text builder passes this cache on to its custom fields.
                    return new ComponentTextBuilder(shape, documentCache);
                default:
                    throw new ArgumentException("Cannot prepare builder - unsupported shape type: " + shapeType);
            }
        }
    }
}

/*
 * Layers JSON names over the shared view definition model. Every property in the outer class and
 * the nested AxesDefinition, PageAxis, Page and Axis classes forwards to its base, so storage
 * stays in the base types. Nested objects are reached through a chain of ChangeTypeConverter
 * targets: axes to AxesDefinition, pages to PageAxis, rows and columns to Axis, and pageAxes to
 * Page[]. Each link must name the local subtype, or the JSON names declared deeper in the chain
 * are not applied.
 */
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    /// <summary>
    /// Maps a view layout; the axes object is turned into the Quatavio axis types so the nested JSON
    /// names below apply.
    /// </summary>
    public class ViewDefinition : Data.Models.ViewDefinition
    {
        [JsonProperty("id")]
        public override long ID
        {
            get => base.ID;
            set => base.ID = value;
        }

        [JsonProperty("name")]
        public override string Name
        {
            get => base.Name;
            set => base.Name = value;
        }

        [JsonProperty("version")]
        public override string Version
        {
            get => base.Version;
            set => base.Version = value;
        }

        /// <summary>
        /// Inside this class, unqualified AxesDefinition, PageAxis, Page and Axis refer to the
        /// nested subtypes declared here, which hide the inherited ones. Override signatures
        /// therefore spell out Data.Models.ViewDefinition to match the base.
        /// </summary>
        [JsonProperty("axes")]
        [JsonConverter(typeof(ChangeTypeConverter), typeof(AxesDefinition))]
        public override Data.Models.ViewDefinition.AxesDefinition Definition
        {
            get => base.Definition;
            set => base.Definition = value;
        }

        /// <summary>
        /// Holds the three axes of a view: pages, rows and columns. Rows and columns share the Axis
        /// subtype, while pages use the separate PageAxis shape.
        /// </summary>
        public class AxesDefinition : Data.Models.ViewDefinition.AxesDefinition
        {
            [JsonProperty("pages")]
            [JsonConverter(typeof(ChangeTypeConverter), typeof(ViewDefinition.PageAxis))]
            public override Data.Models.ViewDefinition.PageAxis PageAxis
            {
                get => base.PageAxis;
                set => base.PageAxis = value;
            }

            [JsonProperty("rows")]
            [JsonConverter(typeof(ChangeTypeConverter), typeof(ViewDefinition.Axis))]
            public override Data.Models.ViewDefinition.Axis RowAxis
            {
                get => base.RowAxis;
                set => base.RowAxis = value;
            }

            [JsonProperty("columns")]
            [JsonConverter(typeof(ChangeTypeConverter), typeof(ViewDefinition.Axis))]
            public override Data.Models.ViewDefinition.Axis ColumnAxis
            {
                get => base.ColumnAxis;
                set => base.ColumnAxis = value;
            }
        }

        /// <summary>
        /// The page axis wraps its pages in a pageAxes array and has its own version string.
        /// </summary>
        public class PageAxis : Data.Models.ViewDefinition.PageAxis
        {
            [JsonProperty("version")]
            public override string Version
            {
                get => base.Version;
                set => base.Version = value;
            }

            [JsonProperty("pageAxes")]
            [JsonConverter(typeof(ChangeTypeConverter), typeof(ViewDefinition.Page[]))]
            public override Data.Models.ViewDefinition.Page[] Pages
            {
                get => base.Pages;
                set => base.Pages = value;
            }
        }

        /// <summary>
        /// One page selector: the dimension it filters, the member IDs it offers under items, and
        /// the chosen member under selectedItem, all read as 64-bit IDs.
        /// </summary>
        public class Page : Data.Models.ViewDefinition.Page
        {
            [JsonProperty("dimension")]
            public override long DimensionID
            {
                get => base.DimensionID;
                set => base.DimensionID = value;
            }

            [JsonProperty("items")]
            public override long[] DimensionMemberIDs
            {
                get => base.DimensionMemberIDs;
                set => base.DimensionMemberIDs = value;
            }

            [JsonProperty("selectedItem")]
            public override long SelectedDimensionMemberID
            {
                get => base.SelectedDimensionMemberID;
                set => base.SelectedDimensionMemberID = value;
            }
        }

        /// <summary>
        /// A row or column axis lists its dimension IDs, their member IDs, a version string and a
        /// filtered flag.
        /// </summary>
        public class Axis : Data.Models.ViewDefinition.Axis
        {
            [JsonProperty("dimensions")]
            public override long[] DimensionIDs
            {
                get => base.DimensionIDs;
                set => base.DimensionIDs = value;
            }

            /// <summary>
            /// The items value is an array of arrays, so each entry must itself be a JSON array of
            /// numeric IDs.
            /// </summary>
            [JsonProperty("items")]
            public override long[][] DimensionMembersIDs
            {
                get => base.DimensionMembersIDs;
                set => base.DimensionMembersIDs = value;
            }

            [JsonProperty("version")]
            public override string Version
            {
                get => base.Version;
                set => base.Version = value;
            }

            [JsonProperty("filtered")]
            public override bool IsFiltered
            {
                get => base.IsFiltered;
                set => base.IsFiltered = value;
            }
        }
    }
}

/*
 * Maps module JSON onto the shared module model. Every property overrides the base one and
 * forwards get and set to it unchanged, so the base class holds the values and this class only
 * adds JSON names. The dimensions and views arrays are also tagged with ChangeTypeConverter and an
 * array type from this namespace's scope, so nested elements are matched to types that carry their
 * own JSON names. Coverage is skipped because the members only forward.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using Dorrilia.Plugins.Data.Quatavio.Serialisation;
using Dorrilia.Plugins.Data.Models;
using Newtonsoft.Json;

namespace Dorrilia.Plugins.Data.Quatavio.Models
{
    [ExcludeFromCodeCoverage]
    public class Module : Data.Models.Module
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
        public override Guid Version
        {
            get => base.Version;
            set => base.Version = value;
        }

        [JsonProperty("cellCount")]
        public override long CellCount
        {
            get => base.CellCount;
            set => base.CellCount = value;
        }

        [JsonProperty("timeScale")]
        public override string TimeScale
        {
            get => base.TimeScale;
            set => base.TimeScale = value;
        }

        [JsonProperty("timeRange")]
        public override string TimeRange
        {
            get => base.TimeRange;
            set => base.TimeRange = value;
        }

        /// <summary>
        /// The JSON key lineItemCount fills MemberCount, so renaming either side breaks the
        /// mapping.
        /// </summary>
        [JsonProperty("lineItemCount")]
        public override int MemberCount
        {
            get => base.MemberCount;
            set => base.MemberCount = value;
        }

        /// <summary>
        /// The unqualified DimensionInfo[] in the converter argument is resolved from this
        /// namespace first, while the property keeps the base array type so the override signature
        /// matches.
        /// </summary>
        [JsonProperty("dimensions")]
        [JsonConverter(typeof(ChangeTypeConverter), typeof(DimensionInfo[]))]
        public override Data.Models.DimensionInfo[] Dimensions
        {
            get => base.Dimensions;
            set => base.Dimensions = value;
        }

        /// <summary>
        /// The converter target ModuleView[] is the local ModuleView, whose id and name keys are
        /// mapped.
        /// </summary>
        [JsonProperty("views")]
        [JsonConverter(typeof(ChangeTypeConverter), typeof(ModuleView[]))]
        public override Data.Models.ModuleView[] Views
        {
            get => base.Views;
            set => base.Views = value;
        }
    }
}

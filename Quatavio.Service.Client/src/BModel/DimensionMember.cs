/*
 * Plain data holder for one dimension member. ToString returns Name, so a member displays by name.
 * Parent is nullable, so a member may have no parent id.
 */
using System.Collections.Generic;
using Quatavio.Service.Client.BModel.DerivedFormats;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.BModel
{
    public class DimensionMember
    {
        public long Id { get; set; }

        public string Name { get; set; }
        public string Label { get; set; }
        public string Value { get; set; }
        public bool Leaf { get; set; }

        public int LevelIndex { get; set; }

        public long MemberClassId { get; set; }

        public List<string> PropertiesValues { get; set; }

        /// <summary>
        /// PropertiesValues and PropertiesIndexes are separate lists, and nothing here keeps them
        /// the same length.
        /// </summary>
        public List<decimal?> PropertiesIndexes { get; set; }

        public int Ordinal { get; set; }
        public int Depth { get; set; }
        public long? Parent { get; set; }

        public bool Aggregate { get; set; }
        public override string ToString()
        {
            return Name;
        }
    }
}

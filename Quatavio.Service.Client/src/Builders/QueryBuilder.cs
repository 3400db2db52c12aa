/*
 * Builds Query and Mutation objects from member selections grouped by axis and dimension. Axis
 * records, for each axis name, which member ids are picked in each dimension. Build<T> then turns
 * axes whose names start with "SLICER" into slicers, and every other axis into one AddAxes call,
 * with all ids written as strings. MutationBuilder adds before and after value lists, which are
 * attached to the mutation after the query part is built.
 */
using Quatavio.Service.Client;
using Quatavio.Service.Client.ClientModel.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Quatavio.Service.Client.Builders
{

    public class MutationBuilder : QueryBuilder
    {

        /// <summary>
        /// Boxed values for the mutation. Each BeforeValues or AfterValues call replaces the whole
        /// list, so the last call wins whatever its element type.
        /// </summary>
        private List<object> Before { get; set; } = new List<object>();
        private List<object> After { get; set; } = new List<object>();

        public MutationBuilder BeforeValues(params Int32[] values)
        {
            this.Before.Clear();
            this.Before.AddRange(values.Cast<object>());
            return this;
        }
        public MutationBuilder AfterValues(params Int32[] values)
        {
            this.After.Clear();
            this.After.AddRange(values.Cast<object>());
            return this;
        }
        public MutationBuilder BeforeValues(params Int64[] values)
        {
            this.Before.Clear();
            this.Before.AddRange(values.Cast<object>());
            return this;
        }
        public MutationBuilder AfterValues(params Int64[] values)
        {
            this.After.Clear();
            this.After.AddRange(values.Cast<object>());
            return this;
        }
        public MutationBuilder BeforeValues(params Double[] values)
        {
            this.Before.Clear();
            this.Before.AddRange(values.Cast<object>());
            return this;
        }
        public MutationBuilder AfterValues(params Double[] values)
        {
            this.After.Clear();
            this.After.AddRange(values.Cast<object>());
            return this;
        }
        public MutationBuilder BeforeValues(params String[] values)
        {
            this.Before.Clear();
            this.Before.AddRange(values);
            return this;
        }
        public MutationBuilder AfterValues(params String[] values)
        {
            this.After.Clear();
            this.After.AddRange(values);
            return this;
        }
        /// <summary>
        /// Hides the base Axis only to keep the MutationBuilder type for chaining.
        /// </summary>
        public new MutationBuilder Axis(string axisIdentifier, long dimensionId, params long[] memberIds)
        {
            base.Axis(axisIdentifier, dimensionId, memberIds);
            return this;
        }

        /// <summary>
        /// Hides rather than overrides: called through a QueryBuilder reference, Build returns a
        /// plain Query without the before and after values.
        /// </summary>
        public new Mutation Build()
        {
            var mut = this.Build<Mutation>();
            mut.AddBefore(this.Before.ToArray());
            mut.AddAfter(this.After.ToArray());
            return mut;
        }
    }

    public class QueryBuilder
    {
        /// <summary>
        /// Maps each axis name to its dimension ids, and each dimension id to the chosen member
        /// ids.
        /// </summary>
        private Dictionary<string, Dictionary<long, List<long>>> Dimensions { get; } = new Dictionary<string, Dictionary<long, List<long>>>();

        /// <summary>
        /// Adding a dimension that is already on the axis replaces its member list instead of
        /// merging it.
        /// </summary>
        public QueryBuilder Axis(string axisIdentifier, long dimensionId, params long[] memberIds)
        {
            if (Dimensions.ContainsKey(axisIdentifier))
            {
                if (Dimensions[axisIdentifier].ContainsKey(dimensionId))
                {
                    Dimensions[axisIdentifier].Remove(dimensionId);
                }
            }
            else
            {
                Dimensions.Add(axisIdentifier, new Dictionary<long, List<long>>());
            }

            Dimensions[axisIdentifier].Add(dimensionId, memberIds.ToList());

            return this;
        }

        public Query Build()
        {
            return this.Build<Query>();
        }

        public T Build<T>() where  T : Query, new()
        {
            var q = new T();

            // ToList copies the keys first, because removing entries while enumerating the
            // dictionary would throw. Slicer axes are removed from the builder, so a second Build
            // from the same builder has no slicers. Example: Axis("SLICER1", 5, 7, 8) gives
            // AddSlicer("5", ["7", "8"]).
            Dimensions.Keys.Where(p => p.StartsWith("SLICER")).ToList().ForEach(key =>
            {
                var val = Dimensions[key];

                Dimensions.Remove(key);

                foreach (var keyValuePair in val)
                {
                    var dimId = keyValuePair.Key.ToString();
                    var memberIds = keyValuePair.Value.Select(m => m.ToString());

                    q.AddSlicer(dimId, memberIds.ToList());
                }
            });
            // Only non-slicer axes remain here, and each becomes one AddAxes call. Example:
            // Axis("ROWS", 3, 1, 2) then Axis("ROWS", 4, 9) gives AddAxes(["3", "4"], [["1", "2"],
            // ["9"]]).
            Dimensions.Keys.ToList().ForEach(key =>
            {
                var axis = new List<string>();
                var members = new List<string[]>();

                foreach (var dimensionId in Dimensions[key].Keys)
                {
                    axis.Add(dimensionId.ToString());

                    var memberIds = Dimensions[key][dimensionId].ToArray();
                    var memberString = new List<string>();
                    foreach (var memberId in memberIds)
                    {
                        memberString.Add(memberId.ToString());
                    }
                    members.Add(memberString.ToArray());
                }

                q.AddAxes(axis.ToArray(), members);
            });

            return q;
        }
    }
}

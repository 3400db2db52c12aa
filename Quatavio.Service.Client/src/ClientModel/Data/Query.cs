using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace Quatavio.Service.Client.ClientModel.Data
{
    /// <summary>
    /// A grid request: one or more axes plus a slicer fixing the remaining dimensions.
    /// </summary>
    public class Query
    {
        [JsonProperty("axes")] public List<Axis> Axes { get; set; } = new List<Axis>();

        [JsonProperty("slicer")] public SlicerAxis Slicer { get; set; } = new SlicerAxis();

        /// <summary>
        /// Appends to the single slicer, so its dimension and member lists grow together in call
        /// order; the members form one tuple.
        /// </summary>
        public void AddSlicer(string id, List<string> membersList)
        {
            Slicer.Dimensions.Add(id);
            Slicer.Members.AddRange(membersList);
        }

        /// <summary>
        /// One axis over several dimensions; member array i lists the member ids of dimension
        /// ids[i].
        /// </summary>
        public void AddAxes(string[] ids, List<string[]> members)
        {
            var axis = new Axis
            {
                Dimensions = ids.ToList(),
                Members = members
            };
            Axes.Add(axis);
        }

        /// <summary>
        /// Single-dimension axis: the members form the one member array of that dimension.
        /// </summary>
        public void AddAxis(string id, List<string> membersList)
        {
            var axis = new Axis
            {
                Dimensions = new List<string> {id},
                Members = new List<string[]> {membersList.ToArray()}
            };
            Axes.Add(axis);
        }
    }
}

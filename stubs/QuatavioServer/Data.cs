// Stand-in for the Quatavio planning server: the planning model it serves (read from data.json) and the
// rules that compute cells from it and apply writes to it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace QuatavioServer
{
    public class PlanData
    {
        public List<User> Users = new List<User>();
        public List<Customer> Customers = new List<Customer>();
        public Dictionary<string, Feature> Features = new Dictionary<string, Feature>();
        public List<Workspace> Workspaces = new List<Workspace>();
    }

    public class User { public string UserId, Password, FirstName, LastName; public Guid UserGuid, Customer; }
    public class Customer { public Guid Id; public string Name; }
    public class Feature { public string Type; public JToken Value; }
    public class Workspace { public Guid Id; public string Name; public Guid Customer; public JObject DataCenterInfo; public List<Model> Models = new List<Model>(); }
    public class Model { public Guid Id; public string Name, Version; public List<Dimension> Dimensions = new List<Dimension>(); public List<Module> Modules = new List<Module>(); }
    public class Member { public long Id; public string Name, Label; public long? Parent; }
    public class LineItem { public long Id; public string Name, Style, Formula; public long? Parent; public bool Writable; public JObject Format = new JObject(); }
    public class Page { public long Dimension, SelectedItem; }
    public class View { public long Id; public string Name, Version; public List<Page> Pages = new List<Page>(); public List<long> Rows = new List<long>(), Columns = new List<long>(); }

    public class Dimension
    {
        public long Id; public string Name, Type; public Guid Version; public List<Member> Members = new List<Member>();
        public Member Find(long id) => Members.FirstOrDefault(m => m.Id == id);
        public bool IsLeaf(Member m) => Members.All(c => c.Parent != m.Id);
        public int Depth(Member m) => m.Parent == null ? 0 : 1 + Depth(Find(m.Parent.Value));
        public List<Member> Leaves(Member m) => IsLeaf(m) ? new List<Member> { m } : Members.Where(c => c.Parent == m.Id).SelectMany(Leaves).ToList();
    }

    /// <summary>A refused cell write: the code and name of 009's CellMutationErrorCode.</summary>
    public class CellException : Exception { public int Code; public CellException(int code, string name) : base(name) { Code = code; } }

    /// <summary>A query the server cannot run; the code is a QueryCode number.</summary>
    public class QueryException : Exception { public int Code; public QueryException(int code, string message) : base(message) { Code = code; } }

    public class Module
    {
        public long Id; public string Name, TimeScale, TimeRange; public Guid Version;
        public List<long> Dimensions = new List<long>();
        public List<LineItem> LineItems = new List<LineItem>();
        public List<View> Views = new List<View>();
        /// <summary>Cell values keyed "LineItem|member|member" with member names in the order of Dimensions.</summary>
        public Dictionary<string, JToken> Cells = new Dictionary<string, JToken>();

        public static string DataType(LineItem li) => ((string)li.Format["dataType"] ?? "NONE").ToUpperInvariant();

        /// <summary>The line items act as one more dimension of the module, whose id is the module's id.</summary>
        public Dimension Dimension(Model model, long id) => id == Id
            ? new Dimension { Id = Id, Name = "Line Items", Type = "LINE_ITEMS", Version = Version, Members = LineItems.Select(l => new Member { Id = l.Id, Name = l.Name, Parent = l.Parent }).ToList() }
            : Dimensions.Contains(id) ? model.Dimensions.FirstOrDefault(d => d.Id == id) : null;

        public long CellCount(Model model) => LineItems.Count * Dimensions.Aggregate(1L, (n, d) => n * Dimension(model, d).Members.Count);

        /// <summary>
        /// The value and writability of the cell at the given members (dimension id → member id). A cell on
        /// leaf members of every dimension is stored (or computed by the line item's formula); over an
        /// aggregate or a missing dimension it is the sum of its leaves for numbers, empty otherwise, and read-only.
        /// </summary>
        public (JToken value, bool writable) Cell(Model model, LineItem li, IDictionary<long, long> at)
        {
            var leaves = Dimensions.Select(d => {
                var dim = Dimension(model, d);
                return at.TryGetValue(d, out var m) ? dim.Leaves(dim.Find(m)) : dim.Members.Where(x => x.Parent == null).SelectMany(dim.Leaves).ToList();
            }).ToList();
            if (Dimensions.All(d => at.ContainsKey(d) && Dimension(model, d).IsLeaf(Dimension(model, d).Find(at[d]))))
                return (LeafValue(li, leaves.Select(l => l[0].Name)), li.Writable && li.Formula == null);
            if (DataType(li) != "NUMBER") return (null, false);
            double sum = 0;
            foreach (var combo in Product(leaves))
                if (LeafValue(li, combo.Select(m => m.Name)) is JValue v && v.Type != JTokenType.Null) sum += (double)v;
            return (sum, false);
        }

        private JToken LeafValue(LineItem li, IEnumerable<string> names)
        {
            if (li.Formula != null) {
                double product = 1;
                foreach (var part in li.Formula.Split('*')) {
                    var v = LeafValue(LineItems.First(l => l.Name == part.Trim()), names);
                    if (v == null || v.Type == JTokenType.Null) return null;
                    product *= (double)v;
                }
                return product;
            }
            return Cells.TryGetValue(Key(li, names), out var value) ? value : null;
        }

        private static string Key(LineItem li, IEnumerable<string> names) => string.Join("|", new[] { li.Name }.Concat(names));

        /// <summary>
        /// Writes one cell; throws CellException when the cell or the value is refused (codes of 009's
        /// CellMutationErrorCode: 601 read-only, 602 invalid cell, 607 value type mismatch, 609 unknown member).
        /// </summary>
        public void Write(Model model, IDictionary<long, long> at, JToken value)
        {
            foreach (var d in at) if (Dimension(model, d.Key)?.Find(d.Value) == null) throw new CellException(602, "InvalidCell");
            var li = at.TryGetValue(Id, out var liId) ? LineItems.First(l => l.Id == liId) : throw new CellException(602, "InvalidCell");
            var (_, writable) = Cell(model, li, at);
            if (!writable) throw new CellException(601, "ReadOnlyCell");
            var key = Key(li, Dimensions.Select(d => Dimension(model, d).Find(at[d]).Name));
            var stored = Convert(model, li, value);
            if (stored == null) Cells.Remove(key); else Cells[key] = stored;
        }

        private static JToken Convert(Model model, LineItem li, JToken value)
        {
            if (value == null || value.Type == JTokenType.Null) return null;
            var text = value.Type == JTokenType.Date ? ((DateTime)value).ToString("yyyy-MM-dd") : value.ToString();
            switch (DataType(li)) {
                case "NUMBER":
                    if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out var number)) return number;
                    break;
                case "BOOLEAN":
                    if (bool.TryParse(text, out var flag)) return flag;
                    break;
                case "DATE":
                    if (DateTime.TryParseExact(text, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out _)) return text;
                    break;
                case "LIST":
                case "DIMENSION":
                    var target = model.Dimensions.FirstOrDefault(d => d.Id == (long?)li.Format["dimensionAid"]);
                    if (target == null || target.Members.Any(m => m.Name == text)) return text;
                    throw new CellException(609, "UnrecognisedMemberName");
                default:
                    return text;
            }
            throw new CellException(607, "ValueTypeMismatch");
        }

        /// <summary>The cartesian product of the lists, the first list outermost.</summary>
        public static IEnumerable<T[]> Product<T>(IList<List<T>> lists) =>
            lists.Aggregate((IEnumerable<T[]>)new[] { new T[0] }, (acc, list) => acc.SelectMany(prefix => list.Select(x => prefix.Concat(new[] { x }).ToArray())));

        /// <summary>
        /// The positions of a query, in result order: axes are [pages, rows, columns] (or [rows, columns], or
        /// [rows]), each a list of dimensions with one member list per dimension; a row or column is one
        /// combination of the cartesian product of its members, first dimension outermost, and the index is
        /// row * columnCount + column. Page and slicer members apply to every position.
        /// </summary>
        public List<(int index, Dictionary<long, long> at)> Positions(Model model, JArray axes, JObject slicer)
        {
            List<long[]> AxisPositions(JToken axis, out long[] dims)
            {
                dims = (axis?["dimensions"] ?? new JArray()).Select(t => (long)t).ToArray();
                var members = (axis?["members"] ?? new JArray()).Select(l => l.Select(t => (long)t).ToList()).ToList();
                if (members.Count != dims.Length) throw new QueryException(108, "QueryMalformed: each dimension needs one member list");
                for (var i = 0; i < dims.Length; i++)
                    foreach (var m in members[i])
                        if (Dimension(model, dims[i])?.Find(m) == null) throw new QueryException(104, $"ResourceNotRecognised: member {m} of dimension {dims[i]}");
                return Product(members).ToList();
            }
            axes = axes ?? new JArray();
            var fixedAt = new Dictionary<long, long>();
            if (axes.Count == 3) {
                var pages = AxisPositions(axes[0], out var pageDims);
                for (var i = 0; i < pageDims.Length; i++) fixedAt[pageDims[i]] = pages[0][i];
            }
            var slicerDims = (slicer?["dimensions"] ?? new JArray()).Select(t => (long)t).ToList();
            var tuple = (slicer?["tuple"] ?? new JArray()).Select(t => (long)t).ToList();
            for (var i = 0; i < slicerDims.Count && i < tuple.Count; i++) {
                if (Dimension(model, slicerDims[i])?.Find(tuple[i]) == null) throw new QueryException(104, $"ResourceNotRecognised: slicer member {tuple[i]}");
                fixedAt[slicerDims[i]] = tuple[i];
            }
            long[] rowDims = new long[0], colDims = new long[0];
            var rows = axes.Count >= 2 ? AxisPositions(axes[axes.Count - 2], out rowDims) : axes.Count == 1 ? AxisPositions(axes[0], out rowDims) : new List<long[]> { new long[0] };
            var cols = axes.Count >= 2 ? AxisPositions(axes[axes.Count - 1], out colDims) : new List<long[]> { new long[0] };
            var result = new List<(int, Dictionary<long, long>)>();
            for (var r = 0; r < rows.Count; r++)
                for (var c = 0; c < cols.Count; c++) {
                    var at = new Dictionary<long, long>(fixedAt);
                    for (var i = 0; i < rowDims.Length; i++) at[rowDims[i]] = rows[r][i];
                    for (var i = 0; i < colDims.Length; i++) at[colDims[i]] = cols[c][i];
                    if (!at.ContainsKey(Id)) throw new QueryException(108, "QueryMalformed: no line item on any axis");
                    result.Add((r * cols.Count + c, at));
                }
            return result;
        }
    }
}

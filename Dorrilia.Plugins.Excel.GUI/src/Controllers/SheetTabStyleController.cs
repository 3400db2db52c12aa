/*
 * Works out tab names and colours for connected sheets and applies them through the sheet
 * repository. Names lose the characters sheet names reject, are cut to 31 characters and are made
 * unique case-insensitively by appending " 2", " 3" and so on. Multi-sheet tabs get a " (n of m)"
 * suffix kept inside that limit. Colours come from a ten-entry palette, after any colour already
 * stored for the connection. The update methods read all current sheet names before renaming, so
 * uniqueness is judged against the workbook as it stands.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using Dorrilia.Integrations.Connection;
using Dorrilia.Plugins.Data.Models;
using Dorrilia.Plugins.Excel.GUI.Interfaces;
using Dorrilia.Plugins.GUI.Interfaces;
using Dorrilia.Spreadsheet.Repository;
using Dorrilia.Spreadsheet.Sheet;

namespace Dorrilia.Plugins.Excel.GUI.Controllers
{
    /// <summary>
    /// Names and colours the tabs of connected sheets: one colour and prefix per connection, "prefix (n of m)" for multi-sheet pages.
    /// </summary>
    public class SheetTabStyleController : ISheetTabStyleController
    {
        /// <summary>
        /// Excel's limit on sheet name length; every generated name is cut to fit it.
        /// </summary>
        private const int MaxSheetNameLength = 31;
        private const int MaxPrefixLength = 20;
        /// <summary>
        /// Characters Excel rejects in sheet names. Leading and trailing apostrophes and spaces are
        /// trimmed separately in GenerateValidPrefixName.
        /// </summary>
        private static readonly char[] InvalidNameChars = { '[', ']', ':', '*', '?', '/', '\\' };
        private static readonly Color[] Palette =
        {
            Color.SteelBlue, Color.SeaGreen, Color.DarkOrange, Color.MediumPurple, Color.IndianRed,
            Color.Teal, Color.Goldenrod, Color.SlateGray, Color.OliveDrab, Color.Orchid
        };

        /// <summary>
        /// A new sheet is created first, and a failed create ends the method with false. The rename
        /// comes before the colour, and &amp;&amp; skips the colour when the update fails.
        /// </summary>
        public async Task<bool> UpdateMultiSheetTabStyle(string validPrefix, int pageNo, int pageTotal, ISheet sheetToUpdate,
            Color uniqueConnectionColor, ISheetRepository sheetRepo, bool isNewSheet = false)
        {
            if (isNewSheet && !await sheetRepo.Create(sheetToUpdate))
            {
                return false;
            }
            var names = (await sheetRepo.Read()).Select(s => s.Name);
            sheetToUpdate.Name = GenerateMultiSheetTabName(validPrefix, pageNo, pageTotal, sheetToUpdate.Name, names);
            return await sheetRepo.Update(sheetToUpdate) && await sheetRepo.SetSheetTabColor(sheetToUpdate, uniqueConnectionColor);
        }

        public async Task<bool> UpdateSingleSheetTabStyle(string validPrefix, ISheet sheetToUpdate, Color uniqueConnectionColor,
            ISheetRepository sheetRepo)
        {
            // The sheet's own current name is excluded so that keeping the same name does not gain
            // a " 2".
            var names = (await sheetRepo.Read()).Select(s => s.Name).Where(n => n != sheetToUpdate.Name);
            sheetToUpdate.Name = MakeUnique(Truncate(validPrefix, MaxSheetNameLength), names);
            return await sheetRepo.Update(sheetToUpdate) && await sheetRepo.SetSheetTabColor(sheetToUpdate, uniqueConnectionColor);
        }

        /// <summary>A sheet that left its group keeps its name but loses the group's tab colour.</summary>
        public Task<bool> UpdateUnlinkedSheet(DorriliaConnection connection, ISheet sheet, List<ISheet> sheets, ISheetRepository sheetRepo,
            IConnectionGroupTracker connectionTracker) =>
            sheetRepo.SetSheetTabColor(sheet, Color.Empty);

        /// <summary>The colour already stored for the connection, else the first palette colour no other connection uses.</summary>
        public Color GetSheetTabColor(Guid connectionID, IConnectionSheetTracker connectionTracker)
        {
            // An empty stored colour counts as unset, so such a connection is given a palette
            // colour.
            if (connectionTracker.TryGetSheetMetaData(connectionID, out var metadata) && metadata != null && !metadata.SheetTabColor.IsEmpty)
            {
                return metadata.SheetTabColor;
            }
            var used = (connectionTracker.TryGetAllSheetMetaData() ?? new List<Integrations.Connection.Interfaces.ISheetMetadata>())
                .Select(m => m.SheetTabColor.ToArgb()).ToList();
            // Color is a struct, so FirstOrDefault gives Color.Empty when every palette colour is
            // in use. The colour is then chosen from the Guid's hash, so the same ID always maps
            // to the same fallback.
            return Palette.FirstOrDefault(c => !used.Contains(c.ToArgb())) is var free && !free.IsEmpty
                ? free
                : Palette[Math.Abs(connectionID.GetHashCode()) % Palette.Length];
        }

        public string GenerateValidPrefixName(string suggestedName, IConnectionSheetTracker connectionTracker)
        {
            // Example: "Q1: Sales*" becomes "Q1 Sales". A name left empty after cleaning falls
            // back to "Sheet".
            var name = new string((suggestedName ?? string.Empty).Where(c => !InvalidNameChars.Contains(c)).ToArray()).Trim('\'', ' ');
            name = Truncate(string.IsNullOrEmpty(name) ? "Sheet" : name, MaxPrefixLength);
            // Uniqueness is checked against every tracked connection's prefix, so two connections
            // both suggesting "Sales" get "Sales" and "Sales 2".
            var prefixes = (connectionTracker.TryGetAllSheetMetaData() ?? new List<Integrations.Connection.Interfaces.ISheetMetadata>())
                .Select(m => m.SheetTabPrefix);
            return MakeUnique(name, prefixes);
        }

        /// <summary>1-based position of the page-member combination in the group (same member per dimension); 0 when absent.</summary>
        public int PageMembersIndex(IDictionary<long, IDimensionMetaData> pageMember, IEnumerable<IDictionary<long, IDimensionMetaData>> pageMemberGroup)
        {
            var index = 0;
            foreach (var candidate in pageMemberGroup)
            {
                index++;
                // The counts must match as well as every entry, so a subset or superset of the
                // page members does not match. Members compare by ID, and two null members count
                // as equal.
                if (candidate.Count == pageMember.Count
                    && candidate.All(kv => pageMember.TryGetValue(kv.Key, out var member) && member?.ID == kv.Value?.ID))
                {
                    return index;
                }
            }
            return 0;
        }

        /// <summary>Lowest tab index among the group's sheets that still exist; the end of the workbook when none does.</summary>
        public async Task<int> GroupStartIndex(IEnumerable<IDictionary<long, IDimensionMetaData>> groupPageMembers,
            List<DorriliaConnection> groupConnections, List<ISheet> sheets, ISheetRepository sheetRepo, IConnectionGroupTracker connectionTracker)
        {
            int? start = null;
            foreach (var connection in groupConnections)
            {
                // Connections with no metadata, or whose sheet is no longer in sheets, are
                // skipped.
                if (!connectionTracker.TryGetSheetMetaData(connection.Guid, out var metadata) || metadata == null) continue;
                var sheet = sheets.FirstOrDefault(s => s.ID == metadata.SheetId);
                if (sheet == null) continue;
                var index = await sheetRepo.GetSheetIndex(sheet);
                start = start.HasValue ? Math.Min(start.Value, index) : index;
            }
            // Example: with 5 sheets and none of the group's sheets left, this returns 6.
            return start ?? sheets.Count + 1;
        }

        public string GenerateMultiSheetTabName(string validName, int pageNo, int pageTotal, string sheetName, IEnumerable<string> allSheetNames)
        {
            // Example: page 2 of 12 gives the suffix " (2 of 12)" of 10 characters, so the prefix
            // may keep 21 and "Sales" becomes "Sales (2 of 12)".
            var suffix = $" ({pageNo} of {pageTotal})";
            var name = Truncate(validName, MaxSheetNameLength - suffix.Length) + suffix;
            return MakeUnique(name, allSheetNames.Where(n => n != sheetName));
        }

        private static string Truncate(string value, int length) => value.Length <= length ? value : value.Substring(0, length);

        private static string MakeUnique(string name, IEnumerable<string> existing)
        {
            var taken = new HashSet<string>(existing.Where(n => n != null), StringComparer.OrdinalIgnoreCase);
            var candidate = name;
            // Counting starts at 2, so the first clash gives "Name 2". The base is cut before the
            // suffix is added, so a 31-character name becomes its first 29 characters plus " 2".
            for (var i = 2; taken.Contains(candidate); i++)
            {
                var suffix = $" {i}";
                candidate = Truncate(name, MaxSheetNameLength - suffix.Length) + suffix;
            }
            return candidate;
        }
    }
}

/*
 * Converts between strings and the data they carry. It recognises Choose(2, "id", "name") cell
 * formulas and pulls out the id and the name. It also turns the selected page member per dimension
 * into "dimension=member" pairs joined by "@AP@", and turns that text back into members by looking
 * them up in the given member lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Import.Utils {
  public static class SerializerHelper {
    /// <summary>
    /// The pattern needs a literal 2, a quoted run of digits and a quoted name with no quotes
    /// inside. Case is ignored, and IsMatch accepts a match anywhere in the text.
    /// </summary>
    private static Regex DorriliaCellDefinition = new Regex("=Choose\\(2,\\s*\"\\d+\",\\s*\"[^\"]+\"\\)",
                                                           RegexOptions.IgnoreCase | RegexOptions.Compiled);

    public static string EscapeFormula(string formula) {
      if (formula == null) {
        throw new ArgumentNullException("formula");
      }

      // Replaces every double quote with a single quote.
      formula = formula.Replace('"', '\'');
      return formula;
    }

    public static bool TryParseDorriliaCell(string cellValue, out long id, out string displayName) {
      id = -1;
      displayName = null;

      if (string.IsNullOrWhiteSpace(cellValue)) {
        return false;
      }

      if (!DorriliaCellDefinition.IsMatch(cellValue)) {
        return false;
      }

      // The id is the text between the first and second quotes and the name lies between the third
      // and fourth: =CHOOSE(2,"42","Paris") gives 42 and Paris. A digit run too long for a long
      // fails TryParse.
      int firstQuote = cellValue.IndexOf('"') + 1;
      int secondQuote = cellValue.IndexOf('"', firstQuote + 1);

      if (!long.TryParse(cellValue.Substring(firstQuote, secondQuote - firstQuote), out id)) {
        return false;
      }

      int thirdQuote = cellValue.IndexOf('"', secondQuote + 1) + 1;
      int fourthQuote = cellValue.IndexOf('"', thirdQuote + 1);

      displayName = cellValue.Substring(thirdQuote, fourthQuote - thirdQuote);
      return true;
    }

    public static string SerializeSelectedPagesMemberByDimensionId(IDictionary<long, long> selectedPagesMemberByDimensionId) {
      IEnumerable<string> parts = from x in selectedPagesMemberByDimensionId
                                  select string.Format("{0}={1}", x.Key, x.Value);

      // An empty dictionary serializes to an empty string.
      return string.Join("@AP@", parts);
    }

    public static IDictionary<long, DimensionMember> UnSerializeSelectedPagesMemberByDimensionId(
      IDictionary<long, List<DimensionMember>> membersByDimId, string selectedPagesMbrByDimId) {
      // RemoveEmptyEntries makes an empty string give an empty dictionary. An unknown dimension id
      // throws KeyNotFoundException and a repeated one makes ToDictionary throw. A member id that
      // is not found maps to null.
      return (from part in selectedPagesMbrByDimId.Split(new[] { "@AP@" }, StringSplitOptions.RemoveEmptyEntries)
              select part.Split(new[] { '=' }))
             .ToDictionary(split => long.Parse(split[0]), dimIdAndMbrId => {
               long dimId = long.Parse(dimIdAndMbrId[0]);
               long memberId = long.Parse(dimIdAndMbrId[1]);
               return membersByDimId[dimId].Find(m => m.Id.Equals(memberId));
             });
    }
  }
}

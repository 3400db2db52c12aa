/*
 * Builds every combination of page dimension members, taking one member from each dimension per
 * combination. It collects each page dimension's member list in the order of the given dimensions,
 * then folds those lists into a cartesian product.
 */
using System.Collections.Generic;
using System.Linq;
using Quatavio.Service.Client.BModel;

namespace Dorrilia.Addins.Excel.Import.Utils {
  public static class CartesianProductHelper {
    /// <summary>
    ///   Returns a complete list of page dimensions members. ie [[Product_member1, Product_member2], [City_member1,
    ///   City_member2]]
    /// </summary>
    public static IEnumerable<IEnumerable<DimensionMember>> ForPageDimensionsWithMembers(
      List<Dimension> pageDimensions,
      IDictionary<long, List<DimensionMember>> membersByDimensionId) {
      var enumerable = new List<IEnumerable<DimensionMember>>();
      foreach (Dimension pageDimension in pageDimensions) {
        // The lookup throws KeyNotFoundException when a page dimension has no entry in
        // membersByDimensionId.
        enumerable.Add(membersByDimensionId[pageDimension.Id]);
      }

      return CartesianProduct(enumerable);
    }

    public static IEnumerable<IEnumerable<T>> CartesianProduct<T>(IEnumerable<IEnumerable<T>> sequences) {
      // Seeding the fold with one empty sequence means an empty input yields a single empty
      // combination, and any empty member list yields no combinations; for example [[a,b],[x]]
      // gives [a,x] and [b,x]. The result is evaluated lazily.
      IEnumerable<IEnumerable<T>> emptyProduct = new[] { Enumerable.Empty<T>() };
      return sequences.Aggregate(emptyProduct,
                                 (accumulator, sequence) => from accseq in accumulator
                                                            from item in sequence
                                                            select accseq.Concat(new[] { item }));
    }
  }
}

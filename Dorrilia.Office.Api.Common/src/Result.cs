/*
 * Pairs a View with a size value held in a public field.
 */
namespace Dorrilia.Office.Api.Common
{
    public class Result
    {
        public long size;
        public View view { get; set; }
    }
}

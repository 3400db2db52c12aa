namespace Dorrilia.Office.Resources
{
    public class ResourceUtility
    {
        private static readonly LocalisedResource _strings = new LocalisedResource();
        /// <summary>
        /// Every instance returns the same static object, created once when the class is first
        /// used.
        /// </summary>
        public LocalisedResource Strings => _strings;

        public ResourceUtility()
        {
        }
    }
}

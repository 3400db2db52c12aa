namespace Dorrilia.Plugins.Data.Models
{
    /// <summary>
    /// Where a workspace is served from; Url replaces the default server base when set.
    /// </summary>
    public class DataCenter
    {
        public virtual string Name { get; set; }
        public virtual string Url { get; set; }
    }
}

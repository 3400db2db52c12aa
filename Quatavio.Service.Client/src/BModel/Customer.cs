namespace Quatavio.Service.Client.BModel
{
    /// <summary>
    /// The customer that owns a workspace.
    /// </summary>
    public class Customer
    {
        public string Id { get; set; }

        public string Name { get; set; }
    }
}

/*
 * A named, versioned property carrying its Format.
 */
namespace Quatavio.Service.Client.BModel
{
    public class Property
    {
        public long Id { get; set; }

        public string Name { get; set; }

        public long Version { get; set; }

        public Format Format { get; set; }
    }
}

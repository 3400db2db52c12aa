using Ninject;

namespace Dorrilia.Office.AddIn.Interfaces
{
    /// <summary>
    /// Extends the Ninject kernel so the QuatavioServer setting travels with the container.
    /// </summary>
    public interface ICDAKernel : IKernel
    {
        string QuatavioServer { get; set; }
    }
}

using ReactiveUI;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  /// <summary>
  ///   Identifies an item with an initialisation method
  /// </summary>
  /// <remarks>
  ///   this type allows the end user to control when to initialise an instance of the type. 
  ///   Useful for situations, like dependency injection, where an object is created using
  ///   a constructor, but all the object's dependencies need to be setup first before
  ///   the other code is ran.
  /// </remarks>
  public interface IHasInitialise
  {
    /// <summary>
    /// Call this only after every dependency of the instance has been set.
    /// </summary>
    void Initialise();
  }
}

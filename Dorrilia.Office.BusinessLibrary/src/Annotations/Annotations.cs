using System;

namespace Dorrilia.Office.BusinessLibrary.Annotations
{
  /// <summary>
  /// Indicates the type of parameter check used in notnull annotation
  /// </summary>
  public enum AssertionConditionType
  {
    /// <summary>
    /// Indicates that the marked parameter should be evaluated to true
    /// </summary>
    IS_TRUE = 0,
    /// <summary>
    /// Indicates that the marked parameter should be evaluated to false
    /// </summary>
    IS_FALSE = 1,
    /// <summary>
    /// Indicates that the marked parameter should be evaluated to null value
    /// </summary>
    IS_NULL = 2,
    /// <summary>
    /// Indicates that the marked parameter should be evaluated to not null value
    /// </summary>
    IS_NOT_NULL = 3
  }

  /// <summary>
  /// Specifies how method, constructor invocation or property access
  /// over collection type affects content of the collection
  /// </summary>
  [Flags]
  public enum CollectionAccessType
  {
    /// <summary>
    /// Method does not use or modify content of the collection.
    /// </summary>
    None = 0,
    /// <summary>
    /// Method only reads content of the collection.
    /// </summary>
    Read = 1,
    /// <summary>
    /// Method can change content of the collection but does not add new elements.
    /// </summary>
    ModifyExistingContent = 2,
    /// <summary>
    /// Method can add new elements to the collection.
    /// </summary>
    UpdatedContent = ModifyExistingContent | 4
  }

  /// <summary>
  /// Specifies what is considered to be used implicitly when marked
  /// with <see cref="MeansImplicitUseAttribute" /> or <see cref="UsedImplicitlyAttribute" />.
  /// </summary>
  [Flags]
  public enum ImplicitUseKindFlags
  {
    /// <summary>
    /// Only entity marked with attribute considered used.
    /// </summary>
    Default = Access | Assign | InstantiatedWithFixedConstructorSignature,
    /// <summary>
    /// Indicates implicit access to backing field (fields) or property.
    /// </summary>
    Access = 1,
    /// <summary>
    /// Indicates implicit assignment to a member.
    /// </summary>
    Assign = 2,
    /// <summary>
    /// Indicates implicit instantiation of a type with fixed constructor signature.
    /// That means any unused constructor parameters won't be reported as such.
    /// </summary>
    InstantiatedWithFixedConstructorSignature = 4,
    /// <summary>
    /// Indicates implicit instantiation of a type.
    /// </summary>
    InstantiatedNoFixedConstructorSignature = 8
  }

  /// <summary>
  /// Specifies what is considered to be used implicitly when marked 
  /// with <see cref="MeansImplicitUseAttribute" />.
  /// </summary>
  [Flags]
  public enum ImplicitUseTargetFlags
  {
    /// <summary>
    /// Only entity marked with attribute considered used.
    /// This is default activation to be compatible with ReSharper 4.5.
    /// </summary>
    Default = Itself,
    /// <summary>
    /// Indicates that marked element should be considered as used.
    /// <example>
    /// <code>
    /// [MeansImplicitUse(ImplicitUseTargetFlags.Itself)]
    /// public class Test
    /// {
    ///   // ReSharper won't report the default constructor as unused
    ///   // since its declaring type is used implicitly.
    /// }
    /// </code>
    /// </example>
    /// </summary>
    Itself = 1,
    /// <summary>
    /// Indicates that members of a marked type should be considered as used.
    /// <example>
    /// <code>
    /// [MeansImplicitUse(ImplicitUseTargetFlags.WithMembers)]
    /// public class Test
    /// {
    ///   public Test()
    ///   {
    ///   }
    ///
    ///   // ReSharper won't report constructor as unused.
    /// }
    /// </code>
    /// </example>
    /// </summary>
    Members = 2,
    /// <summary>
    /// Indicates that the marked type is used implicitly includes all members.
    /// </summary>
    WithMembers = Itself | Members
  }
}

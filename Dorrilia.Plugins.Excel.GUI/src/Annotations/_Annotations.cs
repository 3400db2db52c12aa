using System;

namespace Dorrilia.Plugins.Excel.GUI.Annotations {
   public enum AssertionConditionType {
      /// <summary>
      /// Indicates that the marked parameter should be evaluated to true.
      /// </summary>
      IS_TRUE = 0,

      /// <summary>
      /// Indicates that the marked parameter should be evaluated to false.
      /// </summary>
      IS_FALSE = 1,

      /// <summary>
      /// Indicates that the marked parameter should be evaluated to null value.
      /// </summary>
      IS_NULL = 2,

      /// <summary>
      /// Indicates that the marked parameter should be evaluated to not null value.
      /// </summary>
      IS_NOT_NULL = 3
   }

   /// <summary>
   /// Defines implicit use kinds.
   /// </summary>
   [Flags]
   public enum ImplicitUseKindFlags {
      /// <summary>
      /// Composite of the three lowest bits, equal to 7.
      /// </summary>
      Default = Access | Assign | InstantiatedWithFixedConstructorSignature,

      /// <summary>
      /// Only entity marked with attribute considered used.
      /// </summary>
      Access = 1,

      /// <summary>
      /// Indicates implicit assignment to a member.
      /// </summary>
      Assign = 2,

      /// <summary>
      /// Indicates implicit instantiation of a type with fixed constructor signature.
      /// </summary>
      InstantiatedWithFixedConstructorSignature = 4,

      /// <summary>
      /// Indicates implicit instantiation of a type with fixed constructor signature.
      /// That means any unused constructor parameters won't be reported as such.
      /// </summary>
      InstantiatedNoFixedConstructorSignature = 8
   }

   /// <summary>
   /// Flags that say which parts of a marked entity count as implicitly used.
   /// </summary>
   [Flags]
   public enum ImplicitUseTargetFlags {
      /// <summary>
      /// Itself, equal to 1, is the default.
      /// </summary>
      Default = Itself,

      /// <summary>
      /// Only the entity marked with the attribute is considered used.
      /// </summary>
      Itself = 1,

      /// <summary>
      /// Members of entity marked with attribute are considered used.
      /// </summary>
      Members = 2,

      /// <summary>
      /// Entity marked with attribute and all its members considered used.
      /// </summary>
      WithMembers = Itself | Members
   }

   /// <summary>
   /// Flags describing how a method touches a collection; UpdatedContent also includes the
   /// ModifyExistingContent bit.
   /// </summary>
   [Flags]
   public enum CollectionAccessType {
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
}

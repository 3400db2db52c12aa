using System;
using System.Collections.Generic;
using System.ComponentModel;

namespace Dorrilia.Integrations.Common.UI.Interfaces
{
  /// <summary>
  ///   provides helper methods for implementing validations with an object
  /// </summary>
  public interface IHasValidation
    : INotifyDataErrorInfo,
      IDataErrorInfo
  {
    /// <summary>
    ///   provides a way to easily validate a property of an object
    /// </summary>
    void ValidateProperty(
      Func<IEnumerable<IValidationResult>> validator,
      string propertyName
    );
  }
}

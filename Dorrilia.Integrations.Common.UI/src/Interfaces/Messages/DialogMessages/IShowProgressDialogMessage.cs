using System;
using System.Reactive.Subjects;
using Dorrilia.Integrations.Common.Interfaces;
using Dorrilia.Integrations.Common.UI.Enumerations;
using DynamicData;

namespace Dorrilia.Integrations.Common.UI.Interfaces.Messages.DialogMessages
{
  /// <remarks>
  ///   <see cref="IShowProgressDialogMessage" /> models an instance of an object that has the requisite
  ///   dependencies to call into <see cref="ICreateViewMessage" />.   By encapsulating these members into into an object,
  ///   dependencies can be resolved externally by
  ///   an object that is completely dependent upon the client.  Having a uniform message packaging
  ///   structure also allows us to encode message-fitting members in interface namespaces like Etl.  When
  ///   factoring the package, it is pointless to return child windows to Etl nor is it pointless (incredibly)
  ///   to return text view/text edit tool tips to Etl.  However, all views need at least a title and
  ///   description, and for this reason, it is a reasonable co-factor.
  /// </remarks>
  public interface IShowProgressDialogMessage : IShowMessageDialogMessage, ICreateViewMessage, IHasIdOfGuid
  {
    /// <summary>
    /// Publishes the status text shown in the progress dialog. IsIndeterminate selects which of the
    /// two option sets applies; the other one is not used.
    /// </summary>
    ISubject<string> StatusStream { get; }

    /// <summary>
    ///   Is this Progress Dialog Indeterminate.
    /// </summary>
    bool IsIndeterminate { get; }

    /// <summary>
    ///   Determines the behaviour of the progress dialog when
    ///   <see
    ///     cref="IsIndeterminate" />
    ///   is <c>true</c>.
    /// </summary>
    IIndeterminateOptions IndeterminateOptions { get; }

    /// <summary>
    ///   Determines the behaviour of the progress dialog when
    ///   <see
    ///     cref="IsIndeterminate" />
    ///   is <c>false</c>.
    /// </summary>
    IDeterminateOptions DeterminateOptions { get; }
  }
}

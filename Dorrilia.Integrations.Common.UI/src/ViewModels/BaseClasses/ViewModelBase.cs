/*
 * Root view model that ties a Guid identity to a list of owned disposables and to per-property
 * validation results. Register, RegisterDisposable and RegisterDisposables fill the list, and
 * Dispose(true) later disposes every entry in insertion order. ValidateProperty stores the results
 * for one property and recomputes HasErrors and Error from the Error-type results of all
 * properties. It then raises ErrorsChanged for that one property. The indexer and GetErrors read
 * the same store.
 */
namespace Dorrilia.Integrations.Common.UI.ViewModels.BaseClasses
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using ReactiveUI;
    using Enumerations;
    using Interfaces;

    /// <summary>
    ///     a Base views model to work with disposables.
    /// </summary>
    public abstract class ViewModelBase : ReactiveObject, IHasDisposables, Dorrilia.Integrations.Common.Interfaces.IHasIdOfGuid
    {
        private bool _disposed;
        private string _error;
        private bool _hasErrors;

        protected ViewModelBase() : this(Guid.NewGuid())
        {
        }

        /// <summary>
        /// Owned items, disposed in insertion order. The list is not cleared after disposal.
        /// </summary>
        protected List<IDisposable> Disposables { get; set; } = new List<IDisposable>();

        /// <summary>
        /// Created on first use. An entry exists only while the last validation of that property
        /// returned at least one result.
        /// </summary>
        private readonly Lazy<ConcurrentDictionary<string, IEnumerable<IValidationResult>>> _validationResults
            = new Lazy<ConcurrentDictionary<string, IEnumerable<IValidationResult>>>();

        /// <summary>
        /// Every constructor runs through here, so Id is set before any derived constructor body
        /// runs.
        /// </summary>
        protected ViewModelBase(Guid guid)
        {
            SetGuid(guid);
        }

        public Guid Id { get; protected set; }

        protected void SetGuid(Guid guid)
        {
            Id = guid;
        }

        /// <summary>
        ///     This register a disposable to manage disposing when the
        ///     view model is disposed.
        /// </summary>
        /// <param name="component">the disposable component to manage</param>
        public void Register(IDisposable component)
        {
            // Skips an item already in the list, so a repeated Register does not lead to a double
            // Dispose.
            if (!Disposables.Contains(component))
            {
                Disposables.Add(component);
            }
        }

        protected void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // Set before the disposing check, so a first call with false marks the object disposed
            // and a later call with true disposes nothing.
            _disposed = true;

            if (!disposing)
            {
                return;
            }

            foreach (var disposable in Disposables)
            {
                disposable.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        /// <summary>
        /// Joins all messages stored for the column, of any result type, one per line. It returns
        /// null when the property has no stored results, because empty result sets are removed.
        /// </summary>
        public string this[string columnName] =>
            _validationResults.Value.TryGetValue(columnName, out var validationResults)
            ? string.Join(Environment.NewLine, validationResults.Select(v => v.Message))
            : null;

        public string Error
        {
            get => _error;
            set => this.RaiseAndSetIfChanged(ref _error, value);
        }

        /// <summary>
        /// Returns the stored results unchanged, including those that are not errors, or null when
        /// none are stored.
        /// </summary>
        public IEnumerable GetErrors(string propertyName)
        {
            return !_validationResults.Value.TryGetValue(propertyName, out var validationResults) ? null : validationResults;
        }

        /// <summary>
        /// Has no setter, so ValidateProperty raises the change for it by name.
        /// </summary>
        public bool HasErrors => _hasErrors;
        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected void OnErrorsChanged(string name)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(name));
        }

        public void ValidateProperty(Func<IEnumerable<IValidationResult>> validator, string propertyName)
        {
            try
            {
                // Either branch calls the validator, and the new results replace any old ones for
                // this property.
                _validationResults.Value.AddOrUpdate(propertyName,
                    a => validator(), (a, u) => validator());
                if (_validationResults.Value[propertyName].Any() == false)
                {
                    _validationResults.Value.TryRemove(propertyName, out _);
                }

                // Error-type results of all properties are counted, not just this one. Example: A
                // holds error "x" and B holds error "y", so HasErrors is true and Error is "x",
                // newline, "y". If A then validates to nothing, A's entry is removed and Error
                // becomes "y".
                var allErrors = _validationResults.Value.Values
                    .SelectMany(v => v)
                    .Where(v => v.Type == ValidationResultType.Error)
                    .ToList();
                this.RaiseAndSetIfChanged(ref _hasErrors, allErrors.Any(), nameof(HasErrors));

                Error = string.Join(Environment.NewLine, allErrors.Select(v => v.Message));

                // Raised only for the validated property, even though HasErrors and Error may
                // reflect others.
                OnErrorsChanged(propertyName);
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex);
                // Rethrows after logging, so the caller still sees the failure. Steps that already
                // ran keep their effect.
                throw;
            }
        }

        public void RegisterDisposable(IDisposable disposable)
        {
            // Unlike Register, this adds without checking whether the item is already present.
            Disposables.Add(disposable);
        }

        public void RegisterDisposables(IEnumerable<IDisposable> disposable)
        {
            Disposables.AddRange(disposable);
        }
    }
}

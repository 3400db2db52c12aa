/*
 * Base view model that combines ReactiveUI change notification, a Guid identity, tracking of owned
 * disposables and per-property validation results. ValidateProperty runs a caller-supplied
 * validator and stores its results under the property name. It then recomputes HasErrors and Error
 * from the error-type results across all properties and raises ErrorsChanged. The indexer and
 * GetErrors read the same store. Registered disposables are disposed together the first time
 * Dispose is called.
 */
namespace Dorrilia.Authentication.ViewModels
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Dorrilia.Integrations.Common.Interfaces;
    using Dorrilia.Integrations.Common.UI.Interfaces;
    using Dorrilia.Integrations.Common.UI.Models;
    using Dorrilia.Integrations.Common.UI.Enumerations;
    using ReactiveUI;

    public abstract class ViewModelBase : ReactiveObject, IHasDisposables, IDisposable, IHasIdOfGuid
    {
        private bool _disposed;
        private string _error;
        private bool _hasErrors;

        /// <summary>
        /// Each instance created this way gets a fresh random Id.
        /// </summary>
        protected ViewModelBase()
            : this(Guid.NewGuid())
        {
        }

        protected List<IDisposable> Disposables { get; set; } = new List<IDisposable>();
        /// <summary>
        /// The dictionary is created on first use and keyed by property name. A property is present
        /// only while its last validation returned at least one result.
        /// </summary>
        private readonly Lazy<ConcurrentDictionary<string, IEnumerable<IValidationResult>>> _validationResults = new Lazy<ConcurrentDictionary<string, IEnumerable<IValidationResult>>>();

        protected ViewModelBase(Guid guid)
        {
            SetGuid(guid);
        }

        public Guid Id { get; protected set; }

        /// <summary>
        /// Sets the guid.
        /// </summary>
        /// <param name="guid">The guid.</param>
        protected void SetGuid(Guid guid)
        {
            Id = guid;
        }

        /// <summary>
        /// Registers the specified component.
        /// </summary>
        /// <param name="component">The component.</param>
        public void Register(IDisposable component)
        {
            // Register skips components already in the list; RegisterDisposable and
            // RegisterDisposables add without this check.
            if (!this.Disposables.Contains(component))
            {
                this.Disposables.Add(component);
            }
        }

        /// <summary>
        /// The dispose.
        /// </summary>
        /// <param name="disposing">
        /// The disposing.
        /// </param>
        protected void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // The flag is set before disposal, so any later call returns at once. That includes
            // Dispose(true) after Dispose(false).
            _disposed = true;

            if (!disposing)
            {
                return;
            }

            // Items are disposed in registration order and the list is not cleared. If one item
            // throws, the remaining items are not disposed.
            foreach (var disposable in Disposables)
            {
                disposable.Dispose();
            }
        }

        public void Dispose()
        {
            Dispose(true);
        }

        public string this[string columnName]
        {
            get
            {
                // Returns null for a property with no stored results. Otherwise it returns every
                // result message for that property, joined by newlines, whatever the result type.
                if (!_validationResults.Value.TryGetValue(columnName, out var validationResults))
                {
                    return null;
                }

                return string.Join(Environment.NewLine, validationResults.Select(v => v.Message));
            }
        }

        public string Error
        {
            get => _error;
            set => this.RaiseAndSetIfChanged(ref _error, value);
        }

        public IEnumerable GetErrors(string propertyName)
        {
            // Returns all stored results for the property regardless of type, or null when there
            // are none.
            return !_validationResults.Value.TryGetValue(propertyName, out var validationResults) ? null : validationResults;
        }

        public bool HasErrors => _hasErrors;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        protected void OnErrorsChanged(string name)
        {
            ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(name));
        }

        public void ValidateProperty(Func<IEnumerable<IValidationResult>> validator, string propertyName)
        {
            try { 
            // The validator runs in both the add and update paths, replacing any previous results
            // for this property.
            _validationResults.Value.AddOrUpdate(propertyName, a => validator(), (u, e) => validator());

            // Removing an empty result set keeps valid properties out of the store. The indexer
            // and GetErrors then return null for them.
            if (!_validationResults.Value[propertyName].Any())
            {
                _validationResults.Value.TryRemove(propertyName, out IEnumerable<IValidationResult> _);
            }

            // Only Error-type results count. For example, if property A holds one Error "Required"
            // and property B holds only non-error results, then HasErrors is true and Error is
            // "Required".
            var validationResults = _validationResults.Value.Values.SelectMany(v => v).Where(v => v.Type == ValidationResultType.Error).ToList();
            this.RaiseAndSetIfChanged(ref _hasErrors, validationResults.Any(), nameof(HasErrors));
            Error = string.Join(Environment.NewLine, validationResults.Select(v => v.Message));
            OnErrorsChanged(propertyName);
            }
            catch (Exception e)
            {
                Console.WriteLine(e);
                // The exception is written to the console and then rethrown with its original
                // stack, so callers still see the failure.
                throw;
            }
        }

        public void RegisterDisposable(IDisposable disposable)
        {
            Disposables.Add(disposable);
        }

        /// <summary>
        /// Adds every item without a duplicate check. AddRange throws when the sequence itself is
        /// null.
        /// </summary>
        public void RegisterDisposables(IEnumerable<IDisposable> disposable)
        {
            Disposables.AddRange(disposable);
        }
    }
}

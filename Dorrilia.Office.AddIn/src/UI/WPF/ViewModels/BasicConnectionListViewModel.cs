/*
 * Turns a DocumentCache's connections into an observable list of ConnectionViewModel items that a
 * WPF view can bind to, using ReactiveUI to raise a change notification when the list itself is
 * replaced. Each item is created with a reference to the shared list it lives in.
 */
namespace Dorrilia.Office.AddIn.UI.WPF.ViewModels
{
    #region using

    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using Dorrilia.Office.BusinessLibrary.Data.Models;
    using ReactiveUI;
    using System.Collections.Concurrent;

    #endregion

    public class BasicConnectionListViewModel : ReactiveObject
    {
        protected ObservableCollection<ConnectionViewModel> _connectionsList;
        protected DocumentCache _documentCache;

        private ICollection<ConnectionViewModel> selectedConnections { get; set; }

        public BasicConnectionListViewModel(DocumentCache documentCache)
        {
            this.ConnectionsList = new ObservableCollection<ConnectionViewModel>();
            this.ParseDocumentCache(documentCache);
        }

        public ObservableCollection<ConnectionViewModel> ConnectionsList
        {
            get
            {
                return _connectionsList;
            }

            set
            {
                this.RaiseAndSetIfChanged(ref _connectionsList, value);
            }
        }

        /// <summary>
        /// Setting this raises no property-changed notification, unlike ConnectionsList, so
        /// bindings are not told when the selection collection is swapped.
        /// </summary>
        public ICollection<ConnectionViewModel> SelectedConnections
        {
            get
            {
                return this.selectedConnections;
            }
            set
            {
                this.selectedConnections = value;
            }
        }

        /// <summary>
        /// The constructor calls this after creating the empty list, so an override runs before the
        /// derived constructor's body. A null cache or null Connections leaves the list empty, but
        /// the cache reference is still stored.
        /// </summary>
        protected virtual void ParseDocumentCache(DocumentCache documentCache)
        {
            _documentCache = documentCache;
            if (documentCache != null)
            {
                var newAttributes = documentCache.Connections;
                if (newAttributes != null)
                {
                    newAttributes.ToList().ForEach(d => ConnectionsList.Add(new ConnectionViewModel(d, this.ConnectionsList)));
                }
            }
        }

        private void AddConnection(DocumentConnection d)
        {
            ConnectionsList.Add(new ConnectionViewModel(d, this.ConnectionsList));
        }
    }
}

/*
 * Base for view models that implements INotifyPropertyChanged and gives subclasses helpers that
 * raise PropertyChanged by name. Every derived view model shares one static logger.
 */
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using Dorrilia.Plugins.Logging.LoggingProxy;
using Dorrilia.Plugins.PPTX.Modules;

namespace Dorrilia.WPF.UI.ViewModels {
    [ExcludeFromCodeCoverage]
    public abstract class BaseViewModel : INotifyPropertyChanged {
        protected static ILoggingProxy _log = new LoggingFactory<BaseViewModel>().Create();

        private string _name = string.Empty;

        public event PropertyChangedEventHandler PropertyChanged;

        public BaseViewModel() {
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so a setter can call this without
        /// an argument.
        /// </summary>
        protected void RaisePropertyChangedEvent([CallerMemberName] string propertyName = null) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Raises one event per name, in the order given; an empty array raises nothing.
        /// </summary>
        protected void RaisePropertyChangedEvent(params string[] propertyNames) {
            foreach(string propertyName in propertyNames) {
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Assigns and raises even when the value is unchanged, so equal writes still notify
        /// bindings.
        /// </summary>
        protected void SetAndRaisePropertyChangedEvent<T>(ref T field, T value, [CallerMemberName] string propertyName = null) {
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

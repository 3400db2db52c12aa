using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Dorrilia.Core.WPF.UI.ViewModels
{
    [ExcludeFromCodeCoverage]
    public abstract class BaseViewModel : INotifyPropertyChanged
    {
        private string _name = string.Empty;

        /// <summary>
        /// The compiler fills in the caller's name, so a property setter can call this without
        /// arguments.
        /// </summary>
        protected void RaisePropertyChangedEvent([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Provides a convenient way to raise the <see cref="PropertyChanged" /> event for multiple properties at once.
        /// </summary>
        /// <param name="propertyNames">One or more names of properties to trigger the <see cref="PropertyChanged" /> event for.</param>
        protected void RaisePropertyChangedEvent(params string[] propertyNames)
        {
            // Raises one event per name, in array order; an empty array raises nothing.
            foreach (var propertyName in propertyNames) PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        ///     Provides a convenient way to set a backing field as well as set a property to change and raise the corresponding
        ///     <see cref="PropertyChanged" /> event.
        /// </summary>
        /// <param name="field">The backing field the property gets and returns.</param>
        /// <param name="value">The value to set for the property.</param>
        /// <param name="propertyName">The name of the property to trigger the <see cref="PropertyChanged" /> event for.</param>
        protected void SetAndRaisePropertyChangedEvent<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // The field is assigned before the event so handlers read the new value. There is no
            // equality check, so every call notifies.
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}

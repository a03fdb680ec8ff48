using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;

namespace VelnoVel.Mobile.Core.Models
{
    /// <summary>
    /// Base of bindable models and view models: a property setter calls SetProperty, which raises PropertyChanged only
    /// when the value really changes.
    /// </summary>
    public abstract class BindableObject : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// With onUIThread, a change raised off the UI thread is raised through the dispatcher instead (when there is
        /// one), so views bound to the property update on their own thread.
        /// </summary>
        protected void OnPropertyChanged(string propertyName, bool onUIThread)
        {
            var dispatcher = onUIThread ? Mxp.Dispatcher : null;
            if (dispatcher != null && !dispatcher.IsOnUIThread)
            {
                dispatcher.BeginInvoke(() => OnPropertyChanged(propertyName));
            }
            else
            {
                OnPropertyChanged(propertyName);
            }
        }

        protected void OnPropertyChanged<T>(Expression<Func<T>> property)
        {
            var member = property.Body as MemberExpression ?? throw new ArgumentException("The expression must name a property", nameof(property));
            OnPropertyChanged(member.Member.Name);
        }
    }
}

using System.ComponentModel;

namespace VelnoVel.Core.Validations.StateRules
{
    /// <summary>
    /// Base of the state objects that state rules fill; raises PropertyChanged when a value changes.
    /// </summary>
    public abstract class StatePropertyBag : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected bool SetValue<T>(ref T field, T value, string propertyName)
        {
            if (Equals(field, value))
                return false;
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}

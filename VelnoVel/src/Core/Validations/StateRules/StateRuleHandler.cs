using System;
using System.ComponentModel;

namespace VelnoVel.Core.Validations.StateRules
{
    /// <summary>
    /// Keeps the state rules of one model; IsEnabled says whether it acts on the model's changes.
    /// </summary>
    public abstract class StateRuleHandler
    {
        protected StateRuleHandler(INotifyPropertyChanged model, bool isEnabled)
        {
            Check.ArgumentNotNull(model, "model");
            Model = model;
            ModelType = model.GetType();
            IsEnabled = isEnabled;
        }

        public INotifyPropertyChanged Model { get; private set; }

        public Type ModelType { get; private set; }

        public bool IsEnabled { get; private set; }
    }
}

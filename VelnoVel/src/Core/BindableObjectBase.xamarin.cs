/*
 * Base class for bindable model objects that raise INotifyPropertyChanged notifications. Property
 * setters go through SetValue, SetDateTimeValue or SetTimeValue, and each of these calls
 * SetPropertyValue. SetPropertyValue compares the old and new values, runs the changing hook,
 * stores the value, then raises PropertyChanged and the AfterPropertyChanged hook. Date and time
 * values pass through ModelDataTranslator on both get and set.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Newtonsoft.Json;
using VelnoVel.Core.Validations;
using System.Runtime.Serialization;

namespace VelnoVel.Core
{
    [DataContract(Namespace = "http://schemas.vendor.example/synedex/v1")]
    public abstract class BindableObjectBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Every instance of every subclass shares this cache, so each property name creates its
        /// PropertyChangedEventArgs only once; entries are never removed.
        /// </summary>
        private static readonly Dictionary<string, PropertyChangedEventArgs> _argumentInstances = new Dictionary<string, PropertyChangedEventArgs>();

        private static readonly object _syncRoot = new object();

        public event PropertyChangedEventHandler PropertyChanged;

        [IgnoreDataMember]
        [IgnoreColumn]
        [JsonIgnore]
        [IgnoreValidation]
        public bool HasLoaded
        {
            get;
            set;
        }

        protected virtual void AfterPropertyChanged(string propertyName)
        {
        }

        protected virtual void AfterPropertyChanging<T>(string propertyName, T previousValue, T newValue)
        {
        }

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The delegate is copied to a local so that a handler unsubscribing between the null
            // check and the call cannot lead to invoking null.
            PropertyChangedEventHandler changedEvent = this.PropertyChanged;
            if (changedEvent != null)
            {
                PropertyChangedEventArgs e;

                // Dictionary is not safe for concurrent writes, so the lookup and insert are
                // guarded, while the handlers run outside the lock.
                lock (_syncRoot)
                {
                    if (!_argumentInstances.TryGetValue(propertyName, out e))
                    {
                        e = new PropertyChangedEventArgs(propertyName);
                        _argumentInstances[propertyName] = e;
                    }
                }

                changedEvent(this, e);
            }

            // This runs even when there are no subscribers.
            this.AfterPropertyChanged(propertyName);
            return;
        }
        protected virtual void OnPropertyChanging<T>(string propertyName, T previousValue, T newValue)
        {
            this.AfterPropertyChanging<T>(propertyName, previousValue, newValue);
        }

        protected T GetDateTimeValue<T>(T valueToGet, bool onlyDate = false)
        {
            return ModelDataTranslator.TranslateGetValue<T>(valueToGet, onlyDate);
        }

        protected T GetTimeValue<T>(T valueToGet)
        {
            return ModelDataTranslator.TranslateGetTimeValue<T>(valueToGet);
        }

        protected T GetValue<T>(T valueToGet)
        {
            return valueToGet;
        }

        protected bool SetDateTimeValue<T>(ref T valueToSet, T newValue, string propertyName, bool onlyDate = false)
        {
            // The value is translated before SetPropertyValue compares it, so the equality check
            // uses the translated value and not the caller's.
            newValue = ModelDataTranslator.TranslateSetValue<T>(newValue, onlyDate);

            return this.SetPropertyValue(ref valueToSet, newValue, propertyName);
        }

        protected bool SetTimeValue<T>(ref T valueToSet, T newValue, string propertyName)
        {
            newValue = ModelDataTranslator.TranslateSetTimeValue<T>(newValue);

            return this.SetPropertyValue(ref valueToSet, newValue, propertyName);
        }

        protected bool SetValue<T>(ref T valueToSet, T newValue, string propertyName)
        {
            return this.SetPropertyValue(ref valueToSet, newValue, propertyName);
        }

        private bool IsDateTime<T>()
        {
            Type t = typeof(T);

            if (t == typeof(DateTime) || t == typeof(DateTime?))
                return true;

            return false;
        }

        private bool SetPropertyValue<T>(ref T valueToSet, T newValue, string propertyName)
        { 
            // If both values are null, nothing is treated as changed. Setting 5 over 5 makes
            // Equals true, so nothing fires and false is returned. Setting null over a non-null
            // value counts as a change.
            if (valueToSet == null && newValue != null
            ||
            valueToSet != null && !valueToSet.Equals(newValue))
            {
                // The changing hook runs before the assignment, so the field still holds the old
                // value.
                this.OnPropertyChanging<T>(propertyName, valueToSet, newValue);
                valueToSet = newValue;
                this.OnPropertyChanged(propertyName);
                return true;
            }

            return false;
        }
    }
}

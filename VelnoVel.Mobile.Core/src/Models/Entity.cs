using System.Runtime.CompilerServices;
using VelnoVel.Core;

namespace VelnoVel.Mobile.Core.Models
{
    /// <summary>
    /// Base of stored models. Date and time values go through SetDateTimeProperty, which normalises them the way the
    /// model layer stores them before comparing.
    /// </summary>
    public abstract class Entity : BindableObject
    {
        protected bool SetDateTimeProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            return SetProperty(ref storage, ModelDataTranslator.TranslateSetValue(value, false), propertyName);
        }
    }
}

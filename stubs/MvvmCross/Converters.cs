// Stands in for MvvmCross 6: MvvmCross.Converters (value converters and their registry) and the MvvmCross.Base registry filler.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using MvvmCross.Converters;

namespace MvvmCross.Converters
{
    public interface IMvxValueConverter
    {
        object Convert(object value, Type targetType, object parameter, CultureInfo culture);
        object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }

    /// <summary>
    /// A value that is not a TFrom (or a TTo when converting back) is passed through unchanged.
    /// </summary>
    public abstract class MvxValueConverter<TFrom, TTo> : IMvxValueConverter
    {
        /// <summary>
        /// A value that is neither a TFrom nor a null that TFrom can hold is returned unchanged in
        /// this stub, and an exception from the conversion, including the NotSupportedException of
        /// a direction that is not overridden, reaches the caller; MvvmCross instead casts every
        /// value to TFrom and, when the cast or the conversion throws, returns
        /// MvxBindingConstant.UnsetValue, and ConvertBack does the same with TTo.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TFrom from || value == null && default(TFrom) == null
                ? Convert((TFrom)value, targetType, parameter, culture)
                : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is TTo to || value == null && default(TTo) == null
                ? ConvertBack((TTo)value, targetType, parameter, culture)
                : value;
        }

        protected virtual TTo Convert(TFrom value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " does not convert");
        }

        protected virtual TFrom ConvertBack(TTo value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException(GetType().Name + " does not convert back");
        }
    }

    public interface IMvxValueConverterRegistry
    {
        void AddOrOverwrite(string name, IMvxValueConverter converter);

        /// <summary>
        /// Returns null for an unknown name.
        /// </summary>
        IMvxValueConverter Find(string name);
    }

    public class MvxValueConverterRegistry : IMvxValueConverterRegistry
    {
        private readonly Dictionary<string, IMvxValueConverter> _converters = new Dictionary<string, IMvxValueConverter>();

        public void AddOrOverwrite(string name, IMvxValueConverter converter)
        {
            lock (_converters)
                _converters[name] = converter;
        }

        public IMvxValueConverter Find(string name)
        {
            lock (_converters)
                return name != null && _converters.TryGetValue(name, out var converter) ? converter : null;
        }
    }
}

namespace MvvmCross.Base
{
    public static class MvxRegistryFillerExtensions
    {
        /// <summary>
        /// Registers one instance of every public concrete IMvxValueConverter with a parameterless constructor, named after
        /// its class without the "ValueConverter" or "Converter" suffix ("YesNoConverter" becomes "YesNo").
        /// </summary>
        public static void Fill(this IMvxValueConverterRegistry registry, Assembly assembly)
        {
            var converterTypes = assembly.GetExportedTypes()
                .Where(t => !t.IsAbstract && !t.IsGenericTypeDefinition && typeof(IMvxValueConverter).IsAssignableFrom(t)
                            && t.GetConstructor(Type.EmptyTypes) != null);
            foreach (var type in converterTypes)
                registry.AddOrOverwrite(ConverterName(type.Name), (IMvxValueConverter)Activator.CreateInstance(type));
        }

        public static void Fill(this IMvxValueConverterRegistry registry, IEnumerable<Assembly> assemblies)
        {
            foreach (var assembly in assemblies.Distinct())
                registry.Fill(assembly);
        }

        private static string ConverterName(string typeName)
        {
            foreach (var suffix in new[] { "ValueConverter", "Converter" })
            {
                if (typeName.EndsWith(suffix, StringComparison.Ordinal) && typeName.Length > suffix.Length)
                    return typeName.Substring(0, typeName.Length - suffix.Length);
            }
            return typeName;
        }
    }
}

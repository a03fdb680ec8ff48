/*
 * Exposes an Autofac component context through the IDependencyContext interface, forwarding
 * registration checks and resolutions to it. Plain object arguments become typed parameters
 * matched by their runtime type, while dictionary arguments become named parameters matched by
 * name. The Try methods report success as a bool instead of throwing, and ToString summarises the
 * registry for diagnostics.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using Autofac.Core;
 
namespace VelnoVel.Mobile.Core
{
    public class AutofacContextAdapter : IDependencyContext
    {
        private IComponentContext Context { get; set; }

        public AutofacContextAdapter(IComponentContext context)
        {
            this.Context = context;
        }

        public bool IsRegistered<T>()
        {
            return Context.IsRegistered<T>();
        }

        public bool IsRegistered(System.Type type)
        {
            return Context.IsRegistered(type); 
        }

        public T Resolve<T>()
        {
            return Context.Resolve<T>();
        }

        public T Resolve<T>(object parameter)
        {
            // The parameter is matched by its runtime type, so passing a string supplies any
            // constructor argument of type string; a null parameter cannot be used because GetType
            // is called on it.
            return Context.Resolve<T>(new TypedParameter(parameter.GetType(), parameter));
        }

        public T Resolve<T>(params object[] parameters)
        {
            // Each argument becomes its own typed parameter, e.g. a string and an int give one
            // string-typed and one int-typed parameter.
            var typedParameters = parameters.Select(param => new TypedParameter(param.GetType(), param)).ToArray();
            return Context.Resolve<T>(typedParameters);
        }

        public T Resolve<T>(IDictionary<string, object> parameters)
        {
            // Each key is used as a constructor parameter name and its value as the argument.
            var namedParameters = parameters.Keys.Select(parameterName => new NamedParameter(parameterName, parameters[parameterName])).ToArray();
            return Context.Resolve<T>(namedParameters);
        }

        public object Resolve(System.Type type)
        {
            return Context.Resolve(type);
        }

        public object Resolve(System.Type type, object parameter)
        {
            return Context.Resolve(type,new TypedParameter(parameter.GetType(), parameter));
        }

        public object Resolve(System.Type type, params object[] parameters)
        {
            var typedParameters = parameters.Select(param => new TypedParameter(param.GetType(), param)).ToArray();
            return Context.Resolve(type,typedParameters);
        }

        public object Resolve(System.Type type, IDictionary<string, object> parameters)
        {
            var namedParameters = parameters.Keys.Select(parameterName => new NamedParameter(parameterName, parameters[parameterName])).ToArray();
            return Context.Resolve(type,namedParameters);
        }

        public T ResolveByKey<T>(object key)
        {
            return Context.ResolveKeyed<T>(key);
        }

        public T ResolveByName<T>(string name)
        {
            return Context.ResolveNamed<T>(name);
        }

        public bool TryResolve<T>(out T resolved) where T : class
        {
            object resolvedObj;
            var result = TryResolve(typeof(T), out resolvedObj);

            // On failure resolvedObj is null, and the cast still succeeds because T is constrained
            // to a class, so resolved ends up null.
            resolved = (T)resolvedObj;

            return result;
        }

        public bool TryResolve(System.Type type, out object resolved)
        {
            return Context.TryResolve(type, out resolved);
        }

        public bool TryResolveByKey<T>(object key, out T resolved) where T : class
        {
            var result = Context.TryResolveKeyed(key, typeof(T), out object resolvedObj);
            // The cast runs only on success; otherwise resolved is set to null.
            resolved = result ? (T) resolvedObj : default(T);
            return result;
        }

        public bool TryResolveByName<T>(string name, out T resolved) where T : class
        {
            var result = Context.TryResolveNamed(name, typeof(T), out object resolvedObj);
            resolved = result ? (T) resolvedObj : default(T);
            return result;
        }

        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();
            // Flattens registrations into one entry per typed service, so a component exposing two
            // typed services is counted and listed twice, and services without a type are left
            // out.
            var registrations = Context.ComponentRegistry.Registrations.SelectMany(r => r.Services.OfType<IServiceWithType>(), (r, s) => new { r, s }).ToList();

            // The header is written without a line break, so the first service entry follows on
            // the same line.
            builder.AppendFormat(System.Globalization.CultureInfo.InvariantCulture, "Container has {0} service registrations ", registrations.Count);

            foreach (var reg in registrations)
            {
                // LimitType is read with a null-conditional, so a null value prints as an empty
                // implementation name.
                builder.AppendLine($"Service Type: {reg.s.ServiceType.ToString()} implemented by {reg.r.Activator.LimitType?.ToString()}");
            }

            return builder.ToString();
        }
    }    
}

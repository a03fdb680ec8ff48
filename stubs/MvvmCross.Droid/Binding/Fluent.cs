// Stands in for MvvmCross 6 (Android binding): the fluent binding set,
// set.Bind(view).For(v => v.Text).To(vm => vm.Name).WithConversion("Name", parameter); set.Apply().
using System;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Text;

namespace MvvmCross.Binding.BindingContext
{
    public class MvxFluentBindingDescriptionSet<TOwningTarget, TSource>
        where TOwningTarget : class, IMvxBindingContextOwner
    {
        private readonly TOwningTarget _owner;
        private readonly List<IMvxFluentApplicable> _descriptions = new List<IMvxFluentApplicable>();

        public MvxFluentBindingDescriptionSet(TOwningTarget owner)
        {
            _owner = owner;
        }

        public MvxFluentBindingDescription<TChildTarget, TSource> Bind<TChildTarget>(TChildTarget childTarget) where TChildTarget : class
        {
            var description = new MvxFluentBindingDescription<TChildTarget, TSource>(childTarget);
            _descriptions.Add(description);
            return description;
        }

        /// <summary>
        /// Makes every described binding in the owner's binding context.
        /// </summary>
        public void Apply()
        {
            var context = _owner.BindingContext as MvxBindingContext
                          ?? throw new InvalidOperationException("Cannot apply bindings: " + typeof(TOwningTarget).Name + " has no binding context");
            foreach (var description in _descriptions)
                description.Apply(context);
            _descriptions.Clear();
        }
    }

    internal interface IMvxFluentApplicable
    {
        void Apply(MvxBindingContext context);
    }

    public class MvxFluentBindingDescription<TTarget, TSource> : IMvxFluentApplicable
        where TTarget : class
    {
        private readonly TTarget _target;
        private readonly MvxBindingDescription _description = new MvxBindingDescription();

        public MvxFluentBindingDescription(TTarget target)
        {
            _target = target;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(string targetPropertyName)
        {
            _description.TargetName = targetPropertyName;
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> For(Expression<Func<TTarget, object>> targetPropertyPath)
        {
            _description.TargetName = PathOf(targetPropertyPath.Body);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(string sourceExpression)
        {
            _description.Source = MvxBindingParser.ParseSource(sourceExpression);
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> To(Expression<Func<TSource, object>> sourcePropertyPath)
        {
            _description.Source = new MvxSourceStepDescription { Path = PathOf(sourcePropertyPath.Body) };
            return this;
        }

        public MvxFluentBindingDescription<TTarget, TSource> WithConversion(string converterName, object converterParameter = null)
        {
            _description.Converter = converterName;
            _description.ConverterParameter = converterParameter;
            return this;
        }

        void IMvxFluentApplicable.Apply(MvxBindingContext context)
        {
            _description.Source ??= new MvxSourceStepDescription { Path = string.Empty };
            context.Bind(_target, _description);
        }

        /// <summary>
        /// "a.B.C[2].D" from x => x.B.C[2].D (boxing conversions skipped).
        /// </summary>
        private static string PathOf(Expression expression)
        {
            var parts = new List<string>();
            while (true)
            {
                switch (expression)
                {
                    case UnaryExpression unary when unary.NodeType == ExpressionType.Convert || unary.NodeType == ExpressionType.ConvertChecked:
                        expression = unary.Operand;
                        continue;
                    case MemberExpression member:
                        parts.Insert(0, member.Member.Name);
                        expression = member.Expression;
                        continue;
                    case MethodCallExpression call when call.Method.Name == "get_Item" && call.Arguments.Count == 1:
                        parts.Insert(0, "[" + Expression.Lambda(call.Arguments[0]).Compile().DynamicInvoke() + "]");
                        expression = call.Object;
                        continue;
                    case BinaryExpression index when index.NodeType == ExpressionType.ArrayIndex:
                        parts.Insert(0, "[" + Expression.Lambda(index.Right).Compile().DynamicInvoke() + "]");
                        expression = index.Left;
                        continue;
                    case ParameterExpression _:
                    case null:
                        break;
                    default:
                        throw new ArgumentException("Binding expression must be a property path: " + expression);
                }

                break;
            }

            var builder = new StringBuilder();
            foreach (var part in parts)
            {
                if (builder.Length > 0 && !part.StartsWith("[", StringComparison.Ordinal))
                    builder.Append('.');
                builder.Append(part);
            }

            return builder.ToString();
        }
    }
}

/*
 * A field built from a member-access lambda: the member name becomes Input, and the value is read
 * once at construction.
 */
using System.Linq.Expressions;

namespace VelnoVel.Mobile.Plugins.Pdf
{
    public class TemplateField<T> : TemplateFieldBase
    {

        public TemplateField(Expression<System.Func<T>> inputExpression, string output)
        {
            // Only bodies like () => model.Name work, giving Input "Name"; any other body fails
            // the cast.
            Input = ((MemberExpression)inputExpression.Body).Member.Name;
            Type = typeof(T);
            Output = output;
            Value = inputExpression.Compile()();
        }


   

    }
}

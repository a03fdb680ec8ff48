/*
 * Base rule contract: the business events and environments it is bound to, and a CanExecute check
 * against a context.
 */
namespace VelnoVel.Core.Validations
{
    public interface IRule
    {
        BusinessEvents BusinessEvent { get; set; }
        Environments Environment { get; set; }
        bool CanExecute(ValidationContext context);
    }
}

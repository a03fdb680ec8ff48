/*
 * Lists three operation kinds, Replace, Add and Remove, as plain enum values without serialization
 * attributes.
 */
namespace VelnoVel.Core.Net.Http.Formatting
{
    #region Using Directives
    #endregion

    public enum OperationType
    {
        Replace,
        Add,
        Remove
    }

}

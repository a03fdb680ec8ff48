/*
 * A value for a template field with source and target names, readable as boolean or text.
 */
namespace VelnoVel.Mobile.Plugins.Pdf
{
    public interface ITemplateField
    {
        string Input { get; }
        string Output { get; }
        System.Type Type { get; }
        object Value { get; set; }
        bool GetBoolValue(bool defaultValue = false);
        string GetTextValue();
    }
}

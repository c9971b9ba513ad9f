/*
 * Defines three event kinds; OnLoad is the default zero value.
 */
namespace Crm4ScriptExtractor.Model
{
    public enum ScriptEventType
    {
        OnLoad,
        OnSave,
        OnChange
    }
}

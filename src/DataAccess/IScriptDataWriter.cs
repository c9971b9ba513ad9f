/*
 * Internal one-method contract that takes a ScriptDataModel; implementers decide where the data
 * goes.
 */
namespace Crm4ScriptExtractor.DataAccess
{
    using Crm4ScriptExtractor.Model;

    internal interface IScriptDataWriter
    {
        void WriteData(ScriptDataModel model);
    }
}

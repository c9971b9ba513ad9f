/*
 * Writes a model to the given path, using whichever writer the factory picks for that file's
 * extension.
 */
using Crm4ScriptExtractor.Model;
using Crm4ScriptExtractor.DataAccess;

namespace Crm4ScriptExtractor.Service
{
    class ScriptDataOutputService
    {
        public void OutputData(ScriptDataModel model, string filename) {
          var writer = ScriptDataWriterFactory.CreateFileWriter(filename);
          writer.WriteData(model);
        }
    }
}

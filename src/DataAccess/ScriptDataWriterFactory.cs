/*
 * Chooses the output format from the file name's extension: ".xlsx" in any letter case gets the
 * spreadsheet writer, and any other extension, or none, gets the CSV writer.
 */
using System;
using System.IO;

namespace Crm4ScriptExtractor.DataAccess
{
    class ScriptDataWriterFactory
    {
        private const String ExtXlsx = ".xlsx";
        
      public static IScriptDataWriter CreateFileWriter(String filename) {
        var extension = Path.GetExtension(filename);
        
        if (ExtXlsx.Equals(extension, StringComparison.InvariantCultureIgnoreCase)) {
          return new SpreadsheetScriptWriter(filename);
        } else {
          return new CSVScriptWriter(filename);
        }
      }
    }
}

/*
 * Writes a ScriptDataModel as comma-separated text. WriteData opens a CSVWriter on the stored file
 * name in UTF-8 and writes the header line first, then one line per row in collection order. It
 * disposes the writer in the finally block, so this also happens when a write throws.
 * ToHeaderToken and ToRowToken return the same six columns in the same order, which keeps each
 * value under its heading.
 */
using System;
using System.Collections.Generic;
using Crm4ScriptExtractor.Model;
using Crm4ScriptExtractor.Util;
using System.Text;

namespace Crm4ScriptExtractor.DataAccess
{
    class CSVScriptWriter : IScriptDataWriter
    {
        private String _filename;
        
      public CSVScriptWriter(String filename) {
         _filename = filename;
      }
      
      public void WriteData(ScriptDataModel model) {
        var writer = new CSVWriter(_filename, Encoding.UTF8);
        try {
        writer.IsTokenEnclosedWithDQuotas = true;
        writer.Separator = ",";
        
        writer.WriteLine(ToHeaderToken (model.Header));
        model.Rows.ForEach (
          row => writer.WriteLine (ToRowToken (row))
        );
        } finally {
         if (writer != null) writer.Dispose();
        }
      }
      
      public string[] ToHeaderToken (RowHeaderModel header) {
        return new List<String>() {
          header.EntityLogicalName,
          header.EntityDisplayName,
          header.AttributeLogicalName,
          header.AttributeDisplayName,
          header.Event,
          header.Script
        }.ToArray();
      }
      
      /// <summary>
      /// The event column holds the enum member's name from ToString, for example OnChange.
      /// </summary>
      public string[] ToRowToken (RowDataModel row) {
        return new List<String>() {
          row.EntityLogicalName,
          row.EntityDisplayName,
          row.AttributeLogicalName,
          row.AttributeDisplayName,
          row.EventType.ToString(),
          row.Script
        }.ToArray();
      }
    }
}

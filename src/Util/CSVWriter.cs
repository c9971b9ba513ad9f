using System;
using System.IO;
using System.Text;

namespace Crm4ScriptExtractor.Util
{
    class CSVWriter : IDisposable
    {
        private StreamWriter _writer;
        
      /// <summary>
      /// Creates the file, replacing one that is there.
      /// </summary>
      public CSVWriter(String filename, Encoding encoding) {
         _writer = new StreamWriter(filename, false, encoding);
      }
      
      /// <summary>
      /// When true, each token is written inside double quotes and a double quote in it is
      /// doubled, so that separators and line breaks stay in one field.
      /// </summary>
      public bool IsTokenEnclosedWithDQuotas { get; set; }
      
      public String Separator { get; set; }
      
      public void WriteLine(string[] tokens) {
        _writer.WriteLine(String.Join(Separator, Array.ConvertAll(tokens,
          token => IsTokenEnclosedWithDQuotas ? "\"" + token.Replace("\"", "\"\"") + "\"" : token)));
      }
      
      public void Dispose() {
        _writer.Dispose();
      }
    }
}

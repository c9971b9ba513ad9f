/*
 * Pairs the header with the row collection as the one value passed from extraction to output. Both
 * are set only in the constructor, although the collection itself can still be modified.
 */
namespace Crm4ScriptExtractor.Model
{
    public class ScriptDataModel
    {
        private RowHeaderModel _header;
        private RowDataModelCollection _rows;
        
        public ScriptDataModel(RowHeaderModel header, RowDataModelCollection rows) {
          Header = header;
          Rows = rows;
        }
        
        public RowHeaderModel Header {
          get { return _header; }
          private set { _header = value; }
        }
        
        public RowDataModelCollection Rows {
          get { return _rows; }
          private set { _rows = value; }
        }
    }
}

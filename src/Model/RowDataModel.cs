/*
 * Holds one output row: the entity's logical and display names, the field a script is bound to,
 * the event kind and the script text. Each static factory sets every property. On-load and on-save
 * rows belong to no field, so their two field columns are filled with "-" rather than left null.
 * On-change rows take the field names from the caller. The setters are public, so a row can still
 * be changed after it is built.
 */
namespace Crm4ScriptExtractor.Model
{
    public class RowDataModel
    {
        private string _entityLogicalName;
        
        public string EntityLogicalName {
          get { return _entityLogicalName; }
          set { _entityLogicalName = value; }
        }
        
        private string _entityDisplayName;
        
        public string EntityDisplayName {
          get { return _entityDisplayName; }
          set { _entityDisplayName = value; }
        }


        private string _attributeLogicalName;
        
        public string AttributeLogicalName {
          get { return _attributeLogicalName; }
          set { _attributeLogicalName = value; }
        }

        private string _attributeDisplayName;
        
        public string AttributeDisplayName {
          get { return _attributeDisplayName; }
          set { _attributeDisplayName = value; }
        }

        /// <summary>
        /// On output this becomes the text of the event column.
        /// </summary>
        private ScriptEventType _eventType;
        
        public ScriptEventType EventType {
          get { return _eventType; }
          set { _eventType = value; }
        }

        private string _script;

        public string Script {
          get { return _script; }
          set { _script = value; }
        }

        /// <summary>
        /// Example: CreateOnLoad("account", "Account", code) gives a row whose two attribute
        /// columns are "-" and whose EventType is OnLoad.
        /// </summary>
        public static RowDataModel CreateOnLoad(string entityLogicalName, string entityDisplayName, string script) {
          return new RowDataModel
              {
                EntityLogicalName = entityLogicalName,
                EntityDisplayName = entityDisplayName,
                AttributeLogicalName = "-",
                AttributeDisplayName = "-",
                EventType = ScriptEventType.OnLoad,
                Script = script
              };
        }

        public static RowDataModel CreateOnSave(string entityLogicalName, string entityDisplayName, string script) {
          return new RowDataModel
              {
                EntityLogicalName = entityLogicalName,
                EntityDisplayName = entityDisplayName,
                AttributeLogicalName = "-",
                AttributeDisplayName = "-",
                EventType = ScriptEventType.OnSave,
                Script = script
              };
        }

        /// <summary>
        /// This is the only factory that takes field names. ExtractScriptService passes the
        /// control's datafieldname and its looked-up display name, which is an empty string when no
        /// field definition matched.
        /// </summary>
        public static RowDataModel CreateOnChange(string entityLogicalName, string entityDisplayName, string attributeLogicalName, string attributeDisplayName, string script) {
          return new RowDataModel
              {
                EntityLogicalName = entityLogicalName,
                EntityDisplayName = entityDisplayName,
                AttributeLogicalName = attributeLogicalName,
                AttributeDisplayName = attributeDisplayName,
                EventType = ScriptEventType.OnChange,
                Script = script
              };
        }
    }
}

/*
 * Supplies the fixed column headings, one read-only property per output column. No state is
 * stored, so every instance returns the same text. Create simply returns a new instance.
 */
namespace Crm4ScriptExtractor.Model
{
    public class RowHeaderModel
    {
        public string EntityLogicalName {
          get {
            return "エンティティ論理名";
          }
        }
        
        public string EntityDisplayName {
          get {
            return "エンティティ名";
          }
        }
        
        public string AttributeLogicalName {
          get {
            return "属性論理名";
          }
        }

        public string AttributeDisplayName {
          get {
            return "属性名";
          }
        }

        /// <summary>
        /// This heading sits over the column filled from each row's EventType.
        /// </summary>
        public string Event {
          get {
            return "イベント";
          }
        }

        public string Script {
          get {
            return "スクリプト";
          }
        }

        public static RowHeaderModel Create() {
          return new RowHeaderModel();
        }
    }
}

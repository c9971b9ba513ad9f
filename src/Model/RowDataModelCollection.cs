/*
 * Builds output rows through the matching RowDataModel factory and appends each one to the list.
 * Rows therefore keep the order of the Add calls, and the writers output them in that order.
 */
using System.Collections.Generic;

namespace Crm4ScriptExtractor.Model
{
    public class RowDataModelCollection : List<RowDataModel>
    {
        public void AddOnSave(string entityLogicalName, string entityDisplayName, string script) {
          var row = RowDataModel.CreateOnSave(entityLogicalName, entityDisplayName, script);
          Add(row);
        }
        
        public void AddOnLoad(string entityLogicalName, string entityDisplayName, string script) {
          var row = RowDataModel.CreateOnLoad(entityLogicalName, entityDisplayName, script);
          Add(row);
        }
        
        /// <summary>
        /// No duplicate check is made, so the same field and script added twice give two rows.
        /// </summary>
        public void AddOnChange(string entityLogicalName, string entityDisplayName, string attributeLogicalName, string attributeDisplayName, string script) {
          var row = RowDataModel.CreateOnChange(entityLogicalName, entityDisplayName, attributeLogicalName, attributeDisplayName, script);
          Add(row);
        }
    }
}

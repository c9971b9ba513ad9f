/*
 * Turns a customization XML export into output rows. ExtractScripts loads the file, and
 * ProcessDocument walks each Entity element in document order. For each one, ProcessEntity adds a
 * row for every event that is active and not an application event, provided its name is onload,
 * onsave or onchange in any letter case. For on-change events, the field's display name is looked
 * for first among the entity's own attributes and then among relationship fields. The fixed header
 * is attached at the end.
 */
using System;
using System.Xml;
using Crm4ScriptExtractor.Model;

namespace Crm4ScriptExtractor.Service
{
    class ExtractScriptService
    {
        private const String ONLOAD = "onload";
        private const String ONSAVE = "onsave";
        private const String ONCHANGE = "onchange";

        public ScriptDataModel ExtractScripts(String filename) {
          var doc = new XmlDocument();
          // With no resolver, Load does not fetch external DTDs or entities named in the file.
          doc.XmlResolver = null;
          doc.Load(filename);
          var models = ProcessDocument(doc);
          
          var header = RowHeaderModel.Create();
          var outputModel = new ScriptDataModel(header, models);
          return outputModel;
        }
        
        public RowDataModelCollection ProcessDocument(XmlDocument doc) {
          RowDataModelCollection models = new RowDataModelCollection();
          
          // Used only when a changed field is not declared on the entity. It is null if the
          // document has no such element, and the lookup is then skipped.
          XmlNode relationships = doc.SelectSingleNode("/ImportExportXml/EntityRelationships");
          
          foreach (XmlNode entity in doc.SelectNodes("/ImportExportXml/Entities/Entity"))
          {
            ProcessEntity (entity, relationships, models);
          }
          
          return models;
        }
        
        public void ProcessEntity (XmlNode entity, XmlNode relationships, RowDataModelCollection models)
        {
            XmlNode entityNameNode = entity.SelectSingleNode("Name");
            var entityLogicalName = entityNameNode.InnerText;
            var entityDispName = entityNameNode.Attributes["LocalizedName"].Value;
            
            // The .// search finds events at any depth under the entity. An event whose name
            // matches none of the three kinds produces no row.
            foreach (XmlNode eventNode in entity.SelectNodes(".//events/event[@application = 'false' and @active='true']"))
            {
              var actualEvent = eventNode.Attributes["name"].Value;
              var script = eventNode.SelectSingleNode("script").InnerText;
              if (actualEvent.Equals(ONCHANGE, StringComparison.InvariantCultureIgnoreCase)) {
                // The control is looked for as a child of the event's grandparent, and its
                // datafieldname is the field the change event is bound to.
                var controlNode = eventNode.ParentNode.ParentNode.SelectSingleNode("control");
                string fieldName = controlNode.Attributes["datafieldname"].Value;
                
                // translate lowercases only the ASCII letters of PhysicalName, while fieldName is
                // compared as written. For example, PhysicalName "NewField" becomes "newfield",
                // which matches a fieldName of "newfield" but not "NewField".
                var searchPathField = String.Format("EntityInfo/entity/attributes/attribute[translate(@PhysicalName,'ABCDEFGHIJKLMNOPQRSTUVWXYZ', 'abcdefghijklmnopqrstuvwxyz') ='{0}']", fieldName);
                XmlNode fieldNode = entity.SelectSingleNode(searchPathField);
                
                if (fieldNode == null && relationships != null) { 
                  // The fallback matches a relationship field of that name whose relationship
                  // lists this entity as its ReferencingEntityName.
                  searchPathField = String.Format("EntityRelationship/field[@name = '{0}' and ../ReferencingEntityName = '{1}']", fieldName, entityLogicalName);
                  fieldNode = relationships.SelectSingleNode(searchPathField);
                }
                
                // Only the first displayname's description is used as the field's display name. A
                // field found in neither place keeps its row with an empty display name.
                XmlNode fieldDispNode = fieldNode?.SelectSingleNode("displaynames/displayname");
                string fieldDispName = fieldNode == null ? "" : fieldDispNode.Attributes["description"].Value;
                
                models.AddOnChange (entityLogicalName, entityDispName, fieldName, fieldDispName, script);
              }
              else if (actualEvent.Equals(ONLOAD, StringComparison.InvariantCultureIgnoreCase)) {
                models.AddOnLoad (entityLogicalName, entityDispName, script);
              }
              else if (actualEvent.Equals(ONSAVE, StringComparison.InvariantCultureIgnoreCase)) {
                models.AddOnSave (entityLogicalName, entityDispName, script);
              }
            }
        }
    }
}

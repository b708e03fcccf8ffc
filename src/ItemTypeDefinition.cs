/*
 * Reads an XML definition file into lookup dictionaries: item types keyed by name, each holding
 * its properties keyed by property name, and relationship definitions keyed by keyed_name.
 * LoadAMLDocumentDefinition is the only way to build the container. It loads the root once, then
 * runs the item pass and the relationship pass over it. A missing optional element falls back to a
 * default, while a missing required one such as name or is_hidden throws. A repeated key makes
 * Dictionary.Add throw, which ends the load.
 */
using System;
using System.Linq;
using System.Xml.Linq;
using System.Collections.Generic;

namespace AMLViewer
{
    public class AMLDocumentDefinition
    {

        public Dictionary<string, ItemTypeDefinition> ItemTypeDefinitionList { get; set; }
        public Dictionary<string, RelationshipDefinition> RelationshipDefinitionList { get; set; }

        /// <summary>
        /// The constructor is private, so instances come only from LoadAMLDocumentDefinition, which
        /// fills both dictionaries.
        /// </summary>
        private AMLDocumentDefinition()
        {
            ItemTypeDefinitionList = new Dictionary<string, ItemTypeDefinition>();
            RelationshipDefinitionList = new Dictionary<string, RelationshipDefinition>();
        }
        public static AMLDocumentDefinition LoadAMLDocumentDefinition(string filename)
        {
            AMLDocumentDefinition ReturnObject = new AMLDocumentDefinition();

            XElement aXelement = XElement.Load(filename);
            ReturnObject.LoadDefinitions(aXelement);
            ReturnObject.LoadRelationshipDefinitions(aXelement);
            return ReturnObject;
        }
        private void LoadDefinitions(XElement xelement)
        {
            // Each child of each ItemDefinition element directly under the root becomes one item
            // type.
            foreach (XElement ItemDefinition in xelement.Elements("ItemDefinition").Elements())
            {
                ItemTypeDefinition ItemTypeDefinitionObject = new ItemTypeDefinition();
                ItemTypeDefinitionObject.LoadDefinitions(ItemDefinition);
                this.ItemTypeDefinitionList.Add(ItemTypeDefinitionObject.ItemType, ItemTypeDefinitionObject);
            }
        }
        private void LoadRelationshipDefinitions(XElement xelement)
        {
            // Relationship definitions are read from the children of elements named
            // ReltionshipDefinition; a repeated keyed_name throws.
            foreach (XElement ItemDefinition in xelement.Elements("ReltionshipDefinition").Elements())
            {
                RelationshipDefinition RelationshipDefinitionObject = new RelationshipDefinition();
                RelationshipDefinitionObject.LoadDefinitions(ItemDefinition);
                this.RelationshipDefinitionList.Add(RelationshipDefinitionObject.RelationshipType, RelationshipDefinitionObject);
            }
        }
    }

    public class ItemTypeDefinition
    {
        public string ItemType { get; set; }
        public string Label { get; set; }
        public string PluralLabel { get; set; }
        public Dictionary<string, ItemTypeProperty> PropertyList { get; set; }
        public ItemTypeDefinition()
        {
            PropertyList = new Dictionary<string, ItemTypeProperty>();
        }
        /// <summary>
        /// Requires a name element. label falls back to the name and label_plural falls back to the
        /// label, so an item with only a name uses it for all three.
        /// </summary>
        public void LoadDefinitions(XElement currentItem)
        {
            this.ItemType = currentItem.Element("name").Value;
            this.Label = currentItem.Element("label") != null ? currentItem.Element("label").Value : this.ItemType;
            this.PluralLabel = currentItem.Element("label_plural") != null ? currentItem.Element("label_plural").Value : this.Label;

            // Distinct on XElement compares references, so it drops only the same node met twice.
            // The filter reads the type attribute of every Item, so an Item without one throws.
            IEnumerable<XElement> PropertiesList = currentItem.Elements("Relationships").Elements("Item").Distinct()
                .Where(prop => prop.Attribute("type").Value.Equals("Property"));
            foreach (XElement Property in PropertiesList)
            {
                ItemTypeProperty PropertyObject = new ItemTypeProperty();
                PropertyObject.Name = Property.Element("name").Value;
                PropertyObject.Label = Property.Element("label") != null ? Property.Element("label").Value : PropertyObject.Name;
                // is_hidden and is_hidden2 must be present, and only the exact text "1" counts as
                // true.
                PropertyObject.Hidden = Property.Element("is_hidden").Value == "1";
                PropertyObject.Hidden2 = Property.Element("is_hidden2").Value == "1";
                // For item-typed properties, DataType becomes the keyed_name of data_source.
                // RelationTreeGrid can then use it as a key into ItemTypeDefinitionList. Other
                // properties keep the raw data_type text.
                PropertyObject.DataType = Property.Element("data_type").Value == "item" ? Property.Element("data_source").Attribute("keyed_name").Value : Property.Element("data_type").Value;
                // A property without sort_order gets int.MaxValue, so it sorts after all numbered
                // ones. Non-numeric text makes Convert.ToInt32 throw.
                PropertyObject.SortOrder = Property.Element("sort_order") != null ? Convert.ToInt32(Property.Element("sort_order").Value) : int.MaxValue;


                // RelationTreeGrid uses ParentItemType both to choose which property list a column
                // reads and as the prefix of the column name.
                PropertyObject.ParentItemType = this.ItemType;
                this.PropertyList.Add(PropertyObject.Name, PropertyObject);
            }
        }
    }

    public class ItemTypeProperty
    {
        public string Name { get; set; }
        public string Label { get; set; }
        public bool Hidden { get; set; }
        public bool Hidden2 { get; set; }
        public string DataType { get; set; }
        public string ParentItemType { get; set; }
        public int SortOrder { get; set; }
    }

    public class RelationshipDefinition
    {
        public string RelationshipType { get; set; }
        public string GridViewFormat { get; set; }
        public bool IsRelated { get; set; }
        public string RelatedItemType { get; set; }

        public RelationshipDefinition()
        { }

        public void LoadDefinitions(XElement currentItem)
        {
            this.RelationshipType = currentItem.Element("keyed_name").Value;
            // Defaults to "left" when grid_view is absent or blank. RelationTreeGrid handles
            // "right" and "intermix" and treats any other value as left.
            this.GridViewFormat = (currentItem.Element("grid_view") != null) && (!string.IsNullOrWhiteSpace(currentItem.Element("grid_view").Value)) 
                                    ? currentItem.Element("grid_view").Value : "left";
            // related_notnull is required. IsRelated decides whether RelationTreeGrid looks up a
            // related item type at all.
            this.IsRelated = currentItem.Element("related_notnull").Value == "1";
            // Empty when related_id is absent or its keyed_name is blank. RelationTreeGrid then
            // falls back to the DataType of the related_id property.
            this.RelatedItemType = (currentItem.Element("related_id") != null) && (!string.IsNullOrWhiteSpace(currentItem.Element("related_id").Attribute("keyed_name").Value))
                                    ? currentItem.Element("related_id").Attribute("keyed_name").Value : "";

        }
    }
}

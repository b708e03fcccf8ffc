/*
 * Loads an exported XML file into versioned items and compares two versions of an item, writing
 * the differences into their property dictionaries. AMLDocument.LoadAMLDocumentStructure resets
 * the static registries and passes each child of ExportedItems to AMLItem.LoadItem. LoadItem
 * groups versions by config_id in header items and records item types, and it loads relationships
 * through AMLRelationShipItem.LoadItem, which calls back into AMLItem.LoadItem for related and
 * nested items. Comparison runs on the newer item against an older one and adds _STATUS and
 * _PREVIOUS keys, descending into relationship types and then items. All registries are static, so
 * a document must be loaded before any LoadItem call, and the application's DocumentDefinition
 * property must already be set.
 */
namespace AMLViewer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Xml.Linq;
    using System.Windows.Controls;
    using System.Windows;

    /// <summary>
    /// Item
    /// </summary>
    [Serializable]
    public class AMLItem
    {
        /// <summary>
        /// Gets or sets a value indicating whether AMLPropertiesList.
        /// </summary>
        public Dictionary<string, string> AMLPropertiesList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether RelationshipTypeList.
        /// </summary>
        public Dictionary<string, AMLRelationshipType> RelationshipTypeList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Object_GUID.
        /// </summary>
        public string Object_GUID { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Parent.
        /// </summary>
        public AMLHeaderItem Parent { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether VersionId.
        /// </summary>
        public string VersionId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ItemType.
        /// </summary>
        public string ItemType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether KeyedName.
        /// </summary>
        public string KeyedName { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AMLItem"/> class.
        /// </summary>
        public AMLItem()
        {
            AMLPropertiesList = new Dictionary<string, string>();
            RelationshipTypeList = new Dictionary<string, AMLRelationshipType>();
            Parent = null;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="AMLItem"/> class.
        /// </summary>
        /// <param name="Copy">instance of the AMLItem class</param>
        public AMLItem(AMLItem Copy)
            : this()
        {
            // Builds a placeholder that stands for a missing side in a comparison: it holds only
            // type, version, parent and ROOTID, so comparing against it marks every other
            // property. Copy must already hold a ROOTID key.
            this.ItemType = Copy.ItemType;
            this.VersionId = Copy.VersionId;
            this.Parent = Copy.Parent;
            this.AMLPropertiesList["ROOTID"] = Copy.AMLPropertiesList["ROOTID"];
        }

        /// <summary>
        /// Used to compare object
        /// </summary>
        /// <param name="CompareTo">object to be compared with</param>
        public void CompareObject(AMLItem CompareTo)
        {
            // Properties are compared before relationships; both steps change this instance and
            // leave CompareTo untouched.
            this.BuildComparisionProperties(CompareTo);
            this.BuildComparisonRelationships(CompareTo);
        }

        /// <summary>
        /// Build comparision properties
        /// </summary>
        /// <param name="CompareTo">object to be compared with</param>
        private void BuildComparisionProperties(AMLItem CompareTo)
        {
            // Marks are gathered here rather than written into AMLPropertiesList inside the loops,
            // because the deferred Except and Join queries below enumerate that dictionary and
            // adding to it mid-enumeration would throw.
            var modifiedDifference = new Dictionary<string, string>();

            var removedItems = CompareTo.AMLPropertiesList.Keys.Except(this.AMLPropertiesList.Keys);
            var addedItems = this.AMLPropertiesList.Keys.Except(CompareTo.AMLPropertiesList.Keys);

            // Joins on shared keys and keeps those whose string values differ.
            var modifiedItems = this.AMLPropertiesList.Join(CompareTo.AMLPropertiesList,
                properties1 => properties1.Key,
                properties2 => properties2.Key,
                (properties1, properties2) => new { properties1, properties2 }).Where(c => c.properties1.Value != c.properties2.Value).Select(c => c.properties1.Key);

            // Example: this holds {name:"B"} and CompareTo holds {name:"A", desc:"x"}. Then desc
            // is re-added with an empty value, DESC_STATUS="Removed" and DESC_PREVIOUS="x", while
            // NAME_STATUS="Modified" and NAME_PREVIOUS="A".
            foreach (var removedItem in removedItems)
            {
                modifiedDifference.Add(removedItem, string.Empty);
                modifiedDifference.Add(removedItem.ToUpper() + "_STATUS", "Removed");
                modifiedDifference.Add(removedItem.ToUpper() + "_PREVIOUS", CompareTo.AMLPropertiesList[removedItem]);
            }

            // Added keys get only a status, because there is no previous value to record.
            foreach (var addedItem in addedItems)
            {
                modifiedDifference.Add(addedItem.ToUpper() + "_STATUS", "Added");
            }

            foreach (var modifiedItem in modifiedItems)
            {
                modifiedDifference.Add(modifiedItem.ToUpper() + "_STATUS", "Modified");
                modifiedDifference.Add(modifiedItem.ToUpper() + "_PREVIOUS", CompareTo.AMLPropertiesList[modifiedItem]);
            }

            // ToDictionary throws if a generated key already exists, so an instance must not
            // already contain status keys, for example from an earlier comparison.
            this.AMLPropertiesList = AMLPropertiesList.Concat(modifiedDifference).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Build comparision relationships
        /// </summary>
        /// <param name="CompareTo">object to be compared with</param>
        private void BuildComparisonRelationships(AMLItem CompareTo)
        {
            var newRelationshipList = new Dictionary<string, AMLRelationshipType>();

            var removedRelationshipTypes = CompareTo.RelationshipTypeList.Keys.Except(this.RelationshipTypeList.Keys);
            var addedRelationshipTypes = this.RelationshipTypeList.Keys.Except(CompareTo.RelationshipTypeList.Keys);
            var intersectTypes = this.RelationshipTypeList.Keys.Intersect(CompareTo.RelationshipTypeList.Keys);

            // A type found only on this side is compared against an empty type, so each of its
            // relationship items is marked Added.
            foreach (string addedRelationship in addedRelationshipTypes)
            {
                AMLRelationshipType newAddedRelationship = new AMLRelationshipType();
                newAddedRelationship.RelationshipType = this.RelationshipTypeList[addedRelationship].RelationshipType;
                this.RelationshipTypeList[addedRelationship].CompareObject(newAddedRelationship);
            }

            // A type found only on the old side is rebuilt as an empty type compared against the
            // old one, which fills it with Removed placeholder items; it is then merged in below.
            foreach (string removedRelationship in removedRelationshipTypes)
            {
                AMLRelationshipType newRemovedRelationship = new AMLRelationshipType();
                newRemovedRelationship.RelationshipType = CompareTo.RelationshipTypeList[removedRelationship].RelationshipType;
                newRemovedRelationship.CompareObject(CompareTo.RelationshipTypeList[removedRelationship]);
                newRelationshipList.Add(removedRelationship, newRemovedRelationship);
            }

            foreach (string intersectType in intersectTypes)
            {
                this.RelationshipTypeList[intersectType].CompareObject(CompareTo.RelationshipTypeList[intersectType]);
            }

            // The keys of newRelationshipList come only from types absent on this side, so the
            // merge cannot collide.
            this.RelationshipTypeList = this.RelationshipTypeList.Concat(newRelationshipList).ToDictionary(x => x.Key, x => x.Value);
        }

        /// <summary>
        /// Load item from xml element
        /// </summary>
        /// <returns>instance of the AMLItem class</returns>
        /// <param name="currentItem">instance of the xml element</param>
        /// <param name="IsRelationshipItem">whether the item is loaded as a relationship item</param>
        public static AMLItem LoadItem(XElement currentItem, bool IsRelationshipItem = false)
        {
            // Read only at the filter below, to test IsRelated for relationship types.
            var docDefinition = (AMLDocumentDefinition)Application.Current.Properties["DocumentDefinition"];
            string objguid = currentItem.Element("config_id").Value;
            // The version key is major_rev followed by generation, for example "A" and "3" give
            // "A3".
            string versionid = currentItem.Element("major_rev").Value + currentItem.Element("generation").Value;

            AMLHeaderItem headerItem;
            var HeaderItemList = AMLDocument.GlobalItemHeaderList;
            // All versions that share a config_id share one header item, whether they arrive as
            // top-level, related or nested items.
            if (HeaderItemList.ContainsKey(objguid))
            {
                headerItem = HeaderItemList[objguid];
            }
            else
            {
                headerItem = new AMLHeaderItem();
                HeaderItemList.Add(objguid, headerItem);
            }

            // Returns an already loaded version before any registration, so an item reached
            // through several relationships is one shared instance and its type is recorded once.
            if (headerItem.VersionList.ContainsKey(versionid))
            {
                return headerItem.VersionList[versionid];
            }

            var aml = new AMLItem();
            aml.Object_GUID = currentItem.Attribute("id").Value;
            aml.ItemType = currentItem.Attribute("type").Value;
            aml.KeyedName = currentItem.Element("keyed_name").Value;

            // Relationship elements loaded as items are kept out of ItemTypeList and ItemTypeCSV;
            // the CSV keeps a trailing comma, for example "Part,Document,". Duplicate types are
            // not filtered here.
            if (!IsRelationshipItem)
            {
                AMLDocument.ItemTypeList.Add(aml.ItemType);
                AMLDocument.ItemTypeCSV = AMLDocument.ItemTypeCSV + aml.ItemType + ",";
            }

            var childElementsOfItem = from prop in currentItem.Elements()
                                      where !prop.Name.ToString().Equals("Relationships")
                                      select prop;

            foreach (XElement prop in childElementsOfItem)
            {
                // A keyed_name attribute takes precedence over the element text, so reference
                // properties show the name of the referenced item. Two child elements with the
                // same name make Add throw.
                string propValue = prop.Attribute("keyed_name") != null ? prop.Attribute("keyed_name").Value : prop.Value;
                aml.AMLPropertiesList.Add(prop.Name.ToString(), propValue);
            }

            // ROOTID carries the config_id and is what the copy constructor and the relationship
            // matching criteria use.
            aml.AMLPropertiesList.Add("ROOTID", currentItem.Element("config_id").Value);

            aml.VersionId = versionid;
            // Registered before relationships are loaded, so a recursive path back to the same
            // version returns this instance at the check above instead of loading it again.
            headerItem.VersionList.Add(aml.VersionId, aml);

            var relationshipNode = currentItem.Elements("Relationships").Elements();

            // Counts how often each related root id has been seen on this item, across all
            // relationship types, so that repeated links to one item each get a distinct matching
            // key.
            var relatedItemList = new Dictionary<string, int>();
            foreach (XElement relation in relationshipNode)
            {
                AMLRelationshipType relationShip;
                var relationshipType = relation.Attribute("type").Value;
                if (aml.RelationshipTypeList.ContainsKey(relationshipType))
                {
                    relationShip = aml.RelationshipTypeList[relationshipType];
                }
                else
                {
                    relationShip = new AMLRelationshipType();
                    relationShip.RelationshipType = relationshipType;
                    aml.RelationshipTypeList.Add(relationshipType, relationShip);
                }

                var newRelationShipItem = new AMLRelationShipItem();
                // Added before the element's own properties, so a child element of the same name
                // would make LoadItem throw.
                newRelationShipItem.AMLPropertiesList.Add("MDVSource_KeyedName", aml.KeyedName);
                newRelationShipItem.LoadItem(relation);
              
                // A relationship without a related item is kept only if its type's definition is
                // not IsRelated; dropped relationships still had their related and nested items
                // loaded and registered by the call above.
                if (newRelationShipItem.RelatedItem != null || !(docDefinition.RelationshipDefinitionList[relationshipType].IsRelated)) // Not reference item or relationshp type has to be related
                {
                    relationShip.RelationshipItemList.Add(newRelationShipItem);

                    // Build the compare criteria for relationships with related items
                    if (newRelationShipItem.RelatedItem != null)
                    {
                        string relatedItemRootId = newRelationShipItem.RelatedItem.AMLPropertiesList["ROOTID"];
                        if (relatedItemList.ContainsKey(relatedItemRootId))
                        {
                            relatedItemList[relatedItemRootId] = relatedItemList[relatedItemRootId] + 1;
                        }
                        else
                        {
                            relatedItemList.Add(relatedItemRootId, 1);
                        }

                        // Example: two relationships whose related items both have ROOTID "R1" get
                        // the criteria "R1_1" and "R1_2", so versions are paired first with first
                        // and second with second.
                        relatedItemRootId = relatedItemRootId + "_" + relatedItemList[relatedItemRootId].ToString();
                        newRelationShipItem.AMLPropertiesList.Add("CompareCriteria", relatedItemRootId);
                    }
                    else
                    {
                        // Relationships without a related item are matched by sort_order, which
                        // must then be present.
                        newRelationShipItem.AMLPropertiesList.Add("CompareCriteria", newRelationShipItem.AMLPropertiesList["sort_order"]);
                    }
                }
            }

            aml.Parent = headerItem;

            // Add to the item type list
            AMLItemType amlItemTypeHeader;
            if (AMLDocument.ItemTypeListHeader.ContainsKey(aml.ItemType))
            {
                amlItemTypeHeader = AMLDocument.ItemTypeListHeader[aml.ItemType];
            }
            else
            {
                amlItemTypeHeader = new AMLItemType();
                amlItemTypeHeader.ItemType = aml.ItemType;
                AMLDocument.ItemTypeListHeader.Add(aml.ItemType, amlItemTypeHeader);
            }

            if (!amlItemTypeHeader.ItemHeaderList.ContainsKey(objguid))
            {
                amlItemTypeHeader.ItemHeaderList.Add(objguid, headerItem);
            }

            // A version flagged is_current always takes the slot; otherwise the first loaded
            // version fills an empty one. Example: loading A1 (0), A2 (1), A3 (0) leaves A2 as
            // current. The is_current element must exist.
            if (aml.AMLPropertiesList["is_current"] == "1" || headerItem.CurrentVersion == null) // If current version 
            {
                headerItem.CurrentVersion = aml;
            }

            return aml;
        }
    }

    /// <summary>
    /// Relationship Type
    /// </summary>
    [Serializable]
    public class AMLRelationshipType
    {
        /// <summary>
        /// Gets or sets a value indicating whether RelationshipItemList.
        /// </summary>
        public List<AMLRelationShipItem> RelationshipItemList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether RelationshipType.
        /// </summary>
        public string RelationshipType { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AMLRelationshipType"/> class.
        /// </summary>
        public AMLRelationshipType()
        {
            // Each relationship type holds its items in load order; items are matched across
            // versions by their CompareCriteria property, which every item must carry.
            RelationshipItemList = new List<AMLRelationShipItem>();
        }

        /// <summary>
        /// Compare to other instance of relationship
        /// </summary>
        /// <param name="CompareTo">instance of the AMLRelationshipType class</param>
        public void CompareObject(AMLRelationshipType CompareTo)
        {
            // Receives placeholders for relationships that exist only on the old side; they are
            // appended at the end.
            List<AMLRelationShipItem> newRelationshipList = new List<AMLRelationShipItem>();

            var relationshipId = from relationship in this.RelationshipItemList
                                 select relationship.AMLPropertiesList["CompareCriteria"];
            var relationshipCompareId = from relationship in CompareTo.RelationshipItemList
                                        select relationship.AMLPropertiesList["CompareCriteria"];

            // Intersect yields each shared criteria value once.
            var existingrelationshipsIds = relationshipId.Intersect(relationshipCompareId);

            var removedrelationships = from relationship in CompareTo.RelationshipItemList
                                       where !relationshipId.Contains(relationship.AMLPropertiesList["CompareCriteria"])
                                       select relationship;

            var addedRelationships = from relationship in this.RelationshipItemList
                                     where !relationshipCompareId.Contains(relationship.AMLPropertiesList["CompareCriteria"])
                                     select relationship;

            var existingrelationships = from relationship in this.RelationshipItemList
                                        where existingrelationshipsIds.Contains(relationship.AMLPropertiesList["CompareCriteria"])
                                        select relationship;

            // An empty item compared against the removed one receives every old property with an
            // empty value, a Removed status and the previous value. This includes CompareCriteria
            // itself, whose value becomes empty.
            foreach (AMLRelationShipItem removedrelationshipitem in removedrelationships)
            {
                AMLRelationShipItem newRemovedRelationship = new AMLRelationShipItem();
                newRemovedRelationship.CompareObject(removedrelationshipitem);

                newRelationshipList.Add(newRemovedRelationship);
            }

            // Each item found only on this side is compared against an empty item, so every one of
            // its properties is marked Added and no placeholder is needed.
            foreach (AMLRelationShipItem addedrelationshipitem in addedRelationships)
            {
                AMLRelationShipItem newAddedRelationship = new AMLRelationShipItem();
                addedrelationshipitem.CompareObject(newAddedRelationship);
            }

            foreach (var existingrelationshipitem in existingrelationships)
            {
                // When several old items share a criteria value, as repeated sort_order values
                // can, the first one is taken.
                var itemToCompare = from relationship in CompareTo.RelationshipItemList
                                    where existingrelationshipitem.AMLPropertiesList["CompareCriteria"].Equals(relationship.AMLPropertiesList["CompareCriteria"])
                                    select relationship;

                existingrelationshipitem.CompareObject(itemToCompare.First());
            }

            // Existing and added items keep their places; old-only placeholders follow them.
            this.RelationshipItemList = this.RelationshipItemList.Concat(newRelationshipList).ToList();
        }
    }

    /// <summary>
    /// Item relationship
    /// </summary>
    [Serializable]
    public class AMLRelationShipItem
    {
        /// <summary>
        /// contains values of relation item
        /// </summary>
        public AMLItem RelationshipItem;

        /// <summary>
        /// Gets or sets a value indicating whether AMLPropertiesList.
        /// </summary>
        public Dictionary<string, string> AMLPropertiesList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether RelatedItem.
        /// </summary>
        public AMLItem RelatedItem { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AMLRelationShipItem"/> class.
        /// </summary>
        public AMLRelationShipItem()
        {
            // RelatedItem starts null and stays so unless related_id holds an Item element.
            AMLPropertiesList = new Dictionary<string, string>();
        }

        /// <summary>
        /// Load item from xml elements
        /// </summary>
        /// <param name="currentItem">instance of the xnode</param>
        public void LoadItem(XElement currentItem)
        {
            // Properties are read the same way as in AMLItem.LoadItem, with keyed_name attributes
            // taking precedence.
            var nodeList = from prop in currentItem.Elements()
                           where !prop.Name.ToString().Equals("Relationships")
                           select prop;

            foreach (XElement prop in nodeList)
            {
                string propValue = prop.Attribute("keyed_name") != null ? prop.Attribute("keyed_name").Value : prop.Value;
                this.AMLPropertiesList.Add(prop.Name.ToString(), propValue);
            }

            // A related_id that only holds text contributes its property value but no related
            // item; an embedded Item is loaded as a full item, so its type is recorded.
            if (currentItem.Element("related_id") != null && currentItem.Element("related_id").HasElements)
            {
                AMLItem relatedItem = AMLItem.LoadItem(currentItem.Element("related_id").Element("Item"), false);
                this.RelatedItem = relatedItem;
            }

            if (currentItem.Elements("Relationships").Elements().Count() > 0) // Start nested items
            {
                // The relationship element is loaded as an item in its own right, so it needs the
                // same config_id, major_rev, generation, keyed_name, id, type and is_current
                // content as any item. It is registered in the header and type registries but not
                // in ItemTypeList.
                AMLItem relationshipItem = AMLItem.LoadItem(currentItem, true);
                this.RelationshipItem = relationshipItem;
            }
        }

        /// <summary>
        /// Compare to other relationship item
        /// </summary>
        /// <param name="CompareTo">instance of the CompareTo class</param>
        public void CompareObject(AMLRelationShipItem CompareTo)
        {
            // Property marks follow the same rules as AMLItem's property comparison, including the
            // requirement that no status keys exist beforehand.
            var modifiedDifference = new Dictionary<string, string>();
            var removedProperties = CompareTo.AMLPropertiesList.Keys.Except(this.AMLPropertiesList.Keys);
            var addedProperties = this.AMLPropertiesList.Keys.Except(CompareTo.AMLPropertiesList.Keys);

            var modifiedProperties = this.AMLPropertiesList.Join(CompareTo.AMLPropertiesList,
                properties1 => properties1.Key,
                properties2 => properties2.Key,
                (properties1, properties2) => new { properties1, properties2 }).Where(c => c.properties1.Value != c.properties2.Value).Select(c => c.properties1.Key);

            foreach (var removedItem in removedProperties)
            {
                modifiedDifference.Add(removedItem, string.Empty);
                modifiedDifference.Add(removedItem.ToUpper() + "_STATUS", "Removed");
                modifiedDifference.Add(removedItem.ToUpper() + "_PREVIOUS", CompareTo.AMLPropertiesList[removedItem]);
            }

            foreach (var addedItem in addedProperties)
            {
                modifiedDifference.Add(addedItem.ToUpper() + "_STATUS", "Added");
            }

            foreach (var modifiedItem in modifiedProperties)
            {
                modifiedDifference.Add(modifiedItem.ToUpper() + "_STATUS", "Modified");
                modifiedDifference.Add(modifiedItem.ToUpper() + "_PREVIOUS", CompareTo.AMLPropertiesList[modifiedItem]);
            }

            this.AMLPropertiesList = AMLPropertiesList.Concat(modifiedDifference).ToDictionary(x => x.Key, x => x.Value);

            // Cases: if both sides have a related item, a clone of the new one is compared with
            // the old one. If only the new side has one, its clone is compared with a placeholder
            // that holds only ROOTID, so its properties show Added. If only the old side has one,
            // a placeholder built from it is compared with it, so its properties show Removed.
            if (this.RelatedItem != null || CompareTo.RelatedItem != null)
            {
                // Status keys are written to the object returned by Common.Clone or to the new
                // placeholder. The loaded related item is also referenced from its header's
                // VersionList.
                this.RelatedItem = this.RelatedItem != null ? Common.Clone(this.RelatedItem) : new AMLItem(CompareTo.RelatedItem);
                this.RelatedItem.CompareObject(CompareTo.RelatedItem != null ? CompareTo.RelatedItem : new AMLItem(this.RelatedItem));
            }
        }
    }

    /// <summary>
    /// AML document loaded from XML
    /// </summary>
    public class AMLDocument
    {
        /// <summary>
        /// Gets or sets a value indicating whether GlobalItemHeaderList.
        /// </summary>
        public static Dictionary<string, AMLHeaderItem> GlobalItemHeaderList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether HeaderList.
        /// </summary>
        public static Dictionary<string, AMLItemType> ItemTypeListHeader { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ItemTypeList.
        /// </summary>
        public static List<string> ItemTypeList { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether ItemTypeCSV.
        /// </summary>
        public static string ItemTypeCSV { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="AMLDocument"/> class.
        /// </summary>
        private AMLDocument()
        {
            // Static registries are reset only here, so each document load discards everything
            // loaded earlier, and AMLItem.LoadItem cannot run before a document has been created.
            ItemTypeListHeader = new Dictionary<string, AMLItemType>();
            GlobalItemHeaderList = new Dictionary<string, AMLHeaderItem>();
            ItemTypeList = new List<string>();
            ItemTypeCSV = "";
        }

        /// <summary>
        /// Load AML document from XML file
        /// </summary>
        /// <param name="filename">path of the xml</param>
        /// <returns>instance of the AMLDocument class</returns>
        public static AMLDocument LoadAMLDocumentStructure(string filename)
        {
            AMLDocument aml = new AMLDocument();
            // Only direct children of the root's ExportedItems element are treated as top-level
            // items; everything else is reached through their relationships.
            XElement doc = XElement.Load(filename);
            aml.LoadItems(doc);
            return aml;
        }

        /// <summary>
        /// Start loading items from xml
        /// </summary>
        /// <param name="xelement">instance of the xml element</param>
        private void LoadItems(XElement xelement)
        {
            var itemsElements = xelement.Elements("ExportedItems").Elements();
            foreach (XElement itemNode in itemsElements)
            {
                AMLItem newItem = AMLItem.LoadItem(itemNode);
                // Set on the header, so a top-level item that was met earlier as a related item,
                // and therefore returned from the version check, is still flagged.
                newItem.Parent.IsTopLevelItem = true;
            }
        }
    }
}

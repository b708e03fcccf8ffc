/*
 * Renders one AML item as tabs: a Properties tab plus one tab per relationship type. The user can
 * switch between versions of the item or compare two of them. Two combo boxes list the same
 * versions. When their selections match, the chosen version is shown as it is; otherwise a clone
 * of it is compared against the other and shown. Item type and relationship definitions come from
 * the application-wide DocumentDefinition property, which must be set before rendering.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Data;
using System.Linq;

namespace AMLViewer
{
    public partial class ItemTabControl : UserControl
    {
        public ItemTabControl()
        {
            InitializeComponent();
        }

        public void RenderControl(AMLItem Item)
        {
            PopulateComboBox(Item, cmbVersion);
            PopulateComboBox(Item, cmbCompare);

            // Handlers are attached only after both combo boxes are filled, so setting the first
            // selection does not trigger a rebuild; BuildChildTabs then draws the first view
            // directly.
            cmbVersion.SelectionChanged += cmbVersion_SelectionChanged;
            cmbCompare.SelectionChanged += cmbCompare_SelectionChanged;

            BuildChildTabs(Item);

        }
       
        private void PopulateComboBox(AMLItem Item, ComboBox CurrentComboBox)
        {
            List<ComboBoxItem> lstComboBox = new List<ComboBoxItem>();
            ComboBoxItem CurrentComboBoxItem = null;

            // An item with no parent gets an empty list, no selection and a disabled combo box.
            if (Item.Parent != null)
            {
                foreach (var kvp in Item.Parent.VersionList)
                {
                    ComboBoxItem cbi = new ComboBoxItem();

                    // Entries read as the keyed name and the version key, for example "Bolt - 3".
                    // The Tag carries the AMLItem that the handlers rebuild from.
                    cbi.Content = kvp.Value.KeyedName +" - " + kvp.Key;
                    cbi.Tag = kvp.Value;

                    lstComboBox.Add(cbi);

                    // The entry holding the rendered item becomes the selection, so both boxes
                    // start on the same version.
                    if (kvp.Value == Item)
                        CurrentComboBoxItem = cbi;
                }
            }

            CurrentComboBox.ItemsSource = lstComboBox;
            CurrentComboBox.SelectedItem = CurrentComboBoxItem;

            // With one version or none, there is nothing to switch to or compare against.
            if(lstComboBox.Count <= 1)
                CurrentComboBox.IsEnabled = false;
        
        }
        private void BuildChildTabs(AMLItem Item)
        {
            TabControl ChildTab = tabChildControl;
            ChildTab.Items.Clear();

            //BuildTabItem Properties Tab
            TabItem propTab = BuildPropertiesTab(Item);
            ChildTab.Items.Insert(ChildTab.Items.Count, propTab);


            var tabItems = BuildRelationshipTabs(Item);

            foreach (TabItem ti in tabItems)
            {
                ChildTab.Items.Insert(ChildTab.Items.Count, ti);
            }
          
            // Index 0 is the Properties tab, since it is inserted first.
            ChildTab.SelectedIndex = 0;
        }

        private TabItem BuildPropertiesTab(AMLItem referencedItem)
        {
            // The item's type must have an entry in the definition list; its property definitions
            // decide which values are shown.
            ItemTypeDefinition ItemDefinition = ((AMLDocumentDefinition)Application.Current.Properties["DocumentDefinition"]).ItemTypeDefinitionList[referencedItem.ItemType];
            DataTable PropTable = new DataTable();
            TabItem propTab = new TabItem();
            //build the properties

            PropTable.Columns.Add("Property Name");
            PropTable.Columns.Add("Property Value");
            PropTable.Columns.Add("Previous Value");
            PropTable.Columns.Add("COLOR_Property");

            foreach(var kvp in referencedItem.AMLPropertiesList)
            {

                // Only properties that the definition knows and gives a non-empty label become
                // rows; all others are skipped.
                if (ItemDefinition.PropertyList.ContainsKey(kvp.Key))
                {
                    if (ItemDefinition.PropertyList[kvp.Key].Label != "")
                    {
                        DataRow dr = PropTable.NewRow();
                        dr["Property Name"] = ItemDefinition.PropertyList[kvp.Key].Label;

                        string prevdata ="";
                        // Companion values sit under the upper-cased key plus a suffix. For key
                        // "name", the previous value is read from "NAME_PREVIOUS" and stored as "
                        // (" + value + ")".
                        if (referencedItem.AMLPropertiesList.ContainsKey(kvp.Key.ToUpper() + "_PREVIOUS"))
                            prevdata = " (" + referencedItem.AMLPropertiesList[kvp.Key.ToUpper() + "_PREVIOUS"] + ")";

                        dr["Property Value"] = kvp.Value;
                        dr["Previous Value"] = prevdata;

                        // A matching "_STATUS" entry picks the row colour through Common.GetColor;
                        // without one, the standard grid font value is used.
                        if(referencedItem.AMLPropertiesList.ContainsKey(kvp.Key.ToUpper() + "_STATUS"))
                            dr["COLOR_Property"] = Common.GetColor(referencedItem.AMLPropertiesList[kvp.Key.ToUpper() + "_STATUS"]);
                        else
                            dr["COLOR_Property"] = Common.DataGridStandardFont;

                        PropTable.Rows.Add(dr);
                    }
                }

            }

            PropertiesGrid dataGrid = new PropertiesGrid();
            dataGrid.DataGridSource = PropTable;
            dataGrid.BindData();

            propTab.Header = "Properties";
            propTab.Name = "Properties";
            propTab.Content = dataGrid;


            return propTab;
        }
        private List<TabItem> BuildRelationshipTabs(AMLItem referencedItem)
        {
            List<TabItem> lstTab = new List<TabItem>();
            AMLDocumentDefinition docDef = (AMLDocumentDefinition)Application.Current.Properties["DocumentDefinition"];

            foreach (var kvp in referencedItem.RelationshipTypeList)
            {
                TabItem ti = new TabItem();
                ti.Header = docDef.ItemTypeDefinitionList[kvp.Key].PluralLabel;
                // Spaces are replaced because a WPF element Name must be a valid identifier, so
                // "Part BOM" becomes "tb_Part_BOM".
                ti.Name = "tb_" + kvp.Key.Replace(" ", "_");

                RelationTreeGrid dataGrid = BuildGridTree(kvp.Value);

                ti.Content = dataGrid;

                lstTab.Add(ti);
            }

            return lstTab;
            
        }

        private RelationTreeGrid BuildGridTree(AMLRelationshipType CurrentRelationshipType)
        {
            RelationTreeGrid dataGrid = new RelationTreeGrid();

            dataGrid.PopulateGridTable(CurrentRelationshipType);
            dataGrid.BindData();


            return dataGrid;
        }

        /// <summary>
        /// Builds a flat grid table for a relationship type. Each visible property of its item
        /// type, ordered by SortOrder, gets a value column plus COLOR_ and PREVIOUS_ companion
        /// columns. Then one row is added per relationship item.
        /// </summary>
        public void PopulateNoRelatedGridTable(AMLRelationshipType CurrentRelationshipType, RelationTreeGrid RelationshipGrid)
        {
            List<AMLRelationShipItem> ExportTable = CurrentRelationshipType.RelationshipItemList;

            string strRelType = CurrentRelationshipType.RelationshipType;
            
            AMLDocumentDefinition docDef = (AMLDocumentDefinition)Application.Current.Properties["DocumentDefinition"];

            ItemTypeDefinition TargetDefinition = docDef.ItemTypeDefinitionList[strRelType];
            var RelationshipDefinition = docDef.RelationshipDefinitionList[strRelType];

            // Hidden2 being false marks a property as visible here, and SortOrder sets the column
            // order.
            var DisplayProperties = TargetDefinition.PropertyList.Values.Where(prop => prop.Hidden2 == false).OrderBy(prop => prop.SortOrder);

            RelationshipGrid.DisplayPropertiesList = DisplayProperties.ToList();

            AMLDataTable GridTable = new AMLDataTable();

            foreach (ItemTypeProperty prop in RelationshipGrid.DisplayPropertiesList)
            {

                string parentprop = "";
                // Properties declared on the relationship type itself keep their bare name.
                // Inherited ones are prefixed with their parent type, so parent "Part" and name
                // "cost" give "Partcost".
                if(prop.ParentItemType == strRelType)
                    parentprop = prop.Name;
                else
                    parentprop = prop.ParentItemType + prop.Name;
                               
                    
                GridTable.Columns.Add(parentprop);
                GridTable.Columns.Add("COLOR_" + parentprop);
                GridTable.Columns.Add("PREVIOUS_" + parentprop);

              
            }

         

            foreach (AMLRelationShipItem ri in ExportTable)
            {
                PopulateNoRelatedRow(GridTable, ri,RelationshipGrid);
            }

            RelationshipGrid.DataGridSource = GridTable;

        }


        /// <summary>
        /// Fills one row from a relationship item's property list. It stores each value, its
        /// bracketed previous value, and its status colour or the standard font, using the same
        /// suffix rules as the Properties tab.
        /// </summary>
        private void PopulateNoRelatedRow(AMLDataTable GridTable, AMLRelationShipItem CurrentRelationshipItem, RelationTreeGrid RelationshipGrid)
        {
            AMLDataRow RowToBeAdded = (AMLDataRow)GridTable.NewRow();
            GridTable.Rows.Add(RowToBeAdded);
            

            foreach (ItemTypeProperty prop in RelationshipGrid.DisplayPropertiesList)
            {
                string GridTableColumn = prop.Name;

                var itemsource = CurrentRelationshipItem.AMLPropertiesList;

                RowToBeAdded[GridTableColumn] = itemsource[prop.Name];

                string prevdata = "";
                if (itemsource.ContainsKey(prop.Name.ToUpper() + "_PREVIOUS"))
                    prevdata = " (" + itemsource[prop.Name.ToUpper() + "_PREVIOUS"] + ")";


                RowToBeAdded["PREVIOUS_" + GridTableColumn] = prevdata;

                if(itemsource.ContainsKey(prop.Name.ToUpper() + "_STATUS"))
                    RowToBeAdded["COLOR_" + GridTableColumn] = Common.GetColor(itemsource[prop.Name.ToUpper() + "_STATUS"]);
                else
                    RowToBeAdded["COLOR_" + GridTableColumn] = Common.DataGridStandardFont;

       
            }

        }
        private void cmbVersion_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                // Equal indices mean no comparison is pending, so the selected version is rendered
                // plainly.
                if (cmbCompare.SelectedIndex == cmbVersion.SelectedIndex)
                {
                    AMLItem Item = (AMLItem)((ComboBoxItem)cmbVersion.SelectedValue).Tag;
                    BuildChildTabs(Item);
                }
                else
                {
                    // Otherwise the compare box is moved to the same index, which raises its own
                    // handler. That handler sees equal indices and rebuilds, so choosing a version
                    // always clears a comparison. Example: both boxes are on 0 and the user picks
                    // 2; compare is set to 2 and the tabs show version 2.
                    cmbCompare.SelectedIndex = cmbVersion.SelectedIndex;
                }
            }
            catch (Exception ex)
            {
                // Errors while rebuilding are reported through Common.ShowError instead of leaving
                // the event handler.
                Common.ShowError("An error occurred while loading the selected item.", ex);
            }
        }
        private void cmbCompare_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                if (cmbCompare.SelectedIndex == cmbVersion.SelectedIndex)
                {
                    AMLItem Item = (AMLItem)((ComboBoxItem)cmbVersion.SelectedValue).Tag;
                    BuildChildTabs(Item);
                }
                else
                {
                    // With different indices, the version box's item is cloned and the clone is
                    // compared against the compare box's item, so CompareObject is not called on
                    // the item held in the Tag.
                    AMLItem CurrentVersion = (AMLItem)((ComboBoxItem)cmbVersion.SelectedValue).Tag;
                    AMLItem CompareToVersion = (AMLItem)((ComboBoxItem)cmbCompare.SelectedValue).Tag;
                    AMLItem CloneItem = Common.Clone(CurrentVersion);
                    CloneItem.CompareObject(CompareToVersion);
                    BuildChildTabs(CloneItem);
                    
                }
            }
            catch (Exception ex)
            {
                Common.ShowError("An error occurred while loading the selected item.", ex);
            }
        }
    }
}

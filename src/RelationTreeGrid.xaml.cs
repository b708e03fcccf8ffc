/*
 * Shows one relationship type of an item as an expandable tree inside a flat WPF DataGrid.
 * PopulateGridTable must run before BindData. It chooses and orders the columns from the document
 * definition in the application properties, then builds an AMLDataTable. The table has value,
 * colour and previous-value columns for each property, plus row-state columns, and PopulateRow
 * fills it recursively, linking parent and child rows. BindData creates template columns and binds
 * the table's view. Expanding, collapsing, the only-changes checkbox and selection highlighting
 * never remove rows; they rewrite cell values such as ROW_VISIBLE, BUTTON_TEXT and the COLOR_
 * columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;

namespace AMLViewer
{
    public partial class RelationTreeGrid : UserControl
    {
        /// <summary>
        /// Set by PopulateGridTable. BindData, the checkbox handler and the selection handler
        /// dereference it, so it must be set before they run.
        /// </summary>
        public AMLDataTable DataGridSource { get; set; }
        /// <summary>
        /// Mirrors chkChanges. expandGrid reads it so that only changed children are shown while it
        /// is set.
        /// </summary>
        private bool DisplayOnlyChanges { get; set; }
        
        /// <summary>
        /// Properties in display order; each column name is ParentItemType followed by Name.
        /// </summary>
        public List<ItemTypeProperty> DisplayPropertiesList { get; set; }
        public BindingDictionary FilterList { get; set; }
        /// <summary>
        /// Rows highlighted by the last selection change, kept so their colours can be reset on the
        /// next one.
        /// </summary>
        private List<DataRowView> PreviousSelectedRowsList { get; set; }
        private DataRowView CurrentMenuRowView { get; set; }

        public RelationTreeGrid()
        {
            this.InitializeComponent();

            this.DisplayPropertiesList = new List<ItemTypeProperty>();
            this.FilterList = new BindingDictionary();
            // Reads the checkbox's starting state; IsChecked.Value assumes IsChecked is not null.
            this.DisplayOnlyChanges = this.chkChanges.IsChecked.Value;
            this.PreviousSelectedRowsList = new List<DataRowView>();
            this.CurrentMenuRowView = null;
        }

        public void PopulateGridTable(AMLRelationshipType CurrentRelationshipType)
        {
            List<AMLRelationShipItem> CurrentRelationshipItemList = CurrentRelationshipType.RelationshipItemList;
            string RelationshipType = CurrentRelationshipType.RelationshipType;

            // The definition must already be stored under "DocumentDefinition". The relationship
            // type name must be both an item type and a relationship definition, or the dictionary
            // indexers throw KeyNotFoundException.
            AMLDocumentDefinition DocumentDefinition = (AMLDocumentDefinition)Application.Current.Properties["DocumentDefinition"];
            ItemTypeDefinition ParentTypeDefinition = DocumentDefinition.ItemTypeDefinitionList[RelationshipType];
            RelationshipDefinition CurrentRelationshipDefinition = DocumentDefinition.RelationshipDefinitionList[RelationshipType];
            ItemTypeDefinition RelatedTypeDefinition;
            // The related type is looked up only when IsRelated is set. An explicit
            // RelatedItemType wins; otherwise the DataType of the related_id property is used,
            // which is the referenced type name for item-typed properties. Without IsRelated, an
            // empty definition adds no related columns.
            if (CurrentRelationshipDefinition.IsRelated)
            {
                string RelatedItemTypeString = !string.IsNullOrWhiteSpace(CurrentRelationshipDefinition.RelatedItemType) ?
                                                    CurrentRelationshipDefinition.RelatedItemType :
                                                    ParentTypeDefinition.PropertyList["related_id"].DataType;
                RelatedTypeDefinition = DocumentDefinition.ItemTypeDefinitionList[RelatedItemTypeString];
            }
            else
            {
                RelatedTypeDefinition = new ItemTypeDefinition();
            }
            // related_id stays among the parent columns even when Hidden2 is set, and is dropped
            // from the related columns, so exactly one related_id column can appear.
            IOrderedEnumerable<ItemTypeProperty> ParentProperties = ParentTypeDefinition.PropertyList.Values
                                                    .Where(prop => !prop.Hidden2 || prop.Name == "related_id")
                                                    .OrderBy(prop => prop.SortOrder);


            IOrderedEnumerable<ItemTypeProperty> RelatedProperties = RelatedTypeDefinition.PropertyList.Values
                                                    .Where(prop1 => !prop1.Hidden2 && prop1.Name != "related_id")
                                                    .OrderBy(prop1 => prop1.SortOrder);
            // Example: parent properties A (sort 1) and B (sort 3) with related C (sort 2) give
            // A,B,C for left, C,A,B for right and A,C,B for intermix. OrderBy is stable, so ties
            // in intermix keep related properties first.
            if (CurrentRelationshipDefinition.GridViewFormat == "right")
            {
                DisplayPropertiesList = RelatedProperties.Concat(ParentProperties).ToList();
            }
            else if (CurrentRelationshipDefinition.GridViewFormat == "intermix")
            {
                IOrderedEnumerable<ItemTypeProperty> UnOrderedProperties = RelatedProperties.Concat(ParentProperties).OrderBy(prop => prop.SortOrder);
                DisplayPropertiesList = UnOrderedProperties.ToList();
            }
            else // "left" as default as option input by relationship item
            {
                DisplayPropertiesList = ParentProperties.Concat(RelatedProperties).ToList();
            }

            AMLDataTable RelationshipTable = new AMLDataTable();
            #region Create Columns for Gridview
            foreach (ItemTypeProperty PropertyObject in DisplayPropertiesList)
            {
                // The ParentItemType prefix keeps same-named parent and related properties in
                // separate columns. The COLOR_ and PREVIOUS_ twins hold the foreground and the
                // struck-through old value that BindData binds.
                string PropertyName = PropertyObject.ParentItemType + PropertyObject.Name;

                RelationshipTable.Columns.Add(PropertyName);
                RelationshipTable.Columns.Add("COLOR_" + PropertyName);
                RelationshipTable.Columns.Add("PREVIOUS_" + PropertyName);
            }
            #endregion
            // Columns.Add(name) makes string columns, so booleans are stored as "True" or "False"
            // and read back with Convert.ToBoolean. ROW_VISIBLE_INITIAL remembers the expand state
            // so the only-changes filter can restore it. ROW_CHANGED marks rows that changed
            // themselves or have a changed descendant.
            RelationshipTable.Columns.Add("ROW_VISIBLE_INITIAL");
            RelationshipTable.Columns.Add("ROW_VISIBLE");
            RelationshipTable.Columns.Add("ROW_CHANGED");
            RelationshipTable.Columns.Add("LEVELSPACE");
            RelationshipTable.Columns.Add("BUTTON_TEXT");
            RelationshipTable.Columns.Add("BUTTON_ENABLED");
            RelationshipTable.Columns.Add("COLOR_BUTTON_TEXT");
            RelationshipTable.Columns.Add("SOURCE_ITEM");
            // Top-level items start visible; the child rows PopulateRow adds under them start
            // hidden.
            foreach (AMLRelationShipItem CurrentRelationshipItem in CurrentRelationshipItemList)
            {
                PopulateRow(RelationshipTable, CurrentRelationshipItem, true,"",null,RelationshipType);
            }

            this.DataGridSource = RelationshipTable;



        }

        /// <summary>
        /// Adds a row for the item, then rows for all its descendants of the same relationship
        /// type, depth first, so each subtree directly follows its parent row in the table.
        /// </summary>
        private void PopulateRow(AMLDataTable GridTable, AMLRelationShipItem CurrentRelationshipItem, bool RowVisible, string LevelSpace, AMLDataRow Parent, string RelationshipType)
        {
            AMLDataRow ParentRow = (AMLDataRow)GridTable.NewRow();
            // The row is added before recursing, which keeps the table order parent-first.
            GridTable.Rows.Add(ParentRow);
            if (Parent != null)
            {
                Parent.ChildList.Add(ParentRow);
                ParentRow.ParentRow = Parent;
            }

            //Add a parent level row in the relationship gridview for every relationship item
            bool RowChanged = false;

            foreach (ItemTypeProperty PropertyObject in this.DisplayPropertiesList)
            {

                Dictionary<string, string> PropertyList;
                // Columns whose ParentItemType is the relationship type read the relationship
                // item's own properties. All others read the related item, which must then be
                // non-null.
                if (PropertyObject.ParentItemType == RelationshipType)
                {
                    PropertyList = CurrentRelationshipItem.AMLPropertiesList;
                }
                else
                {
                    PropertyList = CurrentRelationshipItem.RelatedItem.AMLPropertiesList;

                }

                string columnName = PropertyObject.ParentItemType + PropertyObject.Name;

                ParentRow[columnName] = PropertyList.ContainsKey(PropertyObject.Name) ?
                                                PropertyList[PropertyObject.Name] : "";
                string PreviousPropertyvalue = "";
                // Keys are the upper-cased property name plus _PREVIOUS or _STATUS. For example,
                // cost looks up COST_PREVIOUS, and a value of 5 is shown as " (5)".
                if (PropertyList.ContainsKey(PropertyObject.Name.ToUpper() + "_PREVIOUS"))
                {
                    PreviousPropertyvalue = " (" + PropertyList[PropertyObject.Name.ToUpper() + "_PREVIOUS"] + ")";
                }
                ParentRow["PREVIOUS_" + columnName] = PreviousPropertyvalue;

                // Any _STATUS key colours the cell through Common.GetColor and marks the row
                // changed. Otherwise the standard font value is stored, which the selection
                // handler later swaps for the highlight.
                if (PropertyList.ContainsKey(PropertyObject.Name.ToUpper() + "_STATUS"))
                {
                    ParentRow["COLOR_" + columnName] = Common.GetColor(PropertyList[PropertyObject.Name.ToUpper() + "_STATUS"]);
                    RowChanged = true;
                }
                else
                {
                    ParentRow["COLOR_" + columnName] = Common.DataGridStandardFont;
                }
            }
            ParentRow["ROW_VISIBLE_INITIAL"] = RowVisible;
            ParentRow["ROW_VISIBLE"] = ParentRow["ROW_VISIBLE_INITIAL"];
            ParentRow["ROW_CHANGED"] = RowChanged;
            ParentRow.ReferenceItemObject = CurrentRelationshipItem.RelatedItem;
            ParentRow.RelationshipItemObject = CurrentRelationshipItem.RelationshipItem;

            // A changed row marks every ancestor up to the top as changed, so the only-changes
            // filter keeps the path to it visible.
            if (RowChanged & Parent != null)
            {
                AMLDataRow TopParentRow = Parent;
                while (TopParentRow != null)
                {
                    TopParentRow["ROW_CHANGED"] = true;
                    TopParentRow = TopParentRow.ParentRow;
                }

            }
            ParentRow["LEVELSPACE"] = LevelSpace;
            // Child rows exist only when the related item has a list for the same relationship
            // type. Each level adds two spaces to LevelSpace, so the indent goes "" then "  " then
            // "    ".
            if ((CurrentRelationshipItem.RelatedItem != null) && CurrentRelationshipItem.RelatedItem.RelationshipTypeList.ContainsKey(RelationshipType))
            {
                //has lower level item (base on the same relationship type)
                ParentRow["BUTTON_TEXT"] = "+";
                ParentRow["BUTTON_ENABLED"] = true;
                foreach (AMLRelationShipItem CurrentChild in CurrentRelationshipItem.RelatedItem.RelationshipTypeList[RelationshipType].RelationshipItemList)
                {
                    PopulateRow(GridTable, CurrentChild, false, LevelSpace + "  ", ParentRow, RelationshipType);
                }

            }
            else
            {
                ParentRow["BUTTON_TEXT"] = "";
                ParentRow["BUTTON_ENABLED"] = false;
            }
            ParentRow["COLOR_BUTTON_TEXT"] = Common.DataGridStandardFont;
            // MDVSource_KeyedName must be present in the relationship item's properties. Otherwise
            // the indexer throws after this row and its children have already been added.
            ParentRow["SOURCE_ITEM"] = CurrentRelationshipItem.AMLPropertiesList["MDVSource_KeyedName"];
        }

        public void BindData()
        {
            // Only the first column created gets the indent text and the expand button.
            bool BindButton = true;
            foreach (ItemTypeProperty PropertyObject in this.DisplayPropertiesList)
            {
                //If Column already exists, no need to create again
                if (this.expandableGrid.Columns.Where(column1 => column1.Header.ToString() == PropertyObject.Label || PropertyObject.Label == "").Count() <= 0)
                {
                    string PropertyName = PropertyObject.ParentItemType + PropertyObject.Name;
                    
                    DataGridTemplateColumn MyColumn = new DataGridTemplateColumn();
                    expandableGrid.Columns.Add(MyColumn);

                    MyColumn.Width = new DataGridLength(1, DataGridLengthUnitType.Auto);
                    MyColumn.MaxWidth = Common.DataGridColumnWidth;

                    MyColumn.Header = PropertyObject.Label;
                    // Each cell is a WrapPanel holding the current value, coloured from its COLOR_
                    // column, followed by the previous value in red strikethrough.
                    FrameworkElementFactory stack = new FrameworkElementFactory(typeof(WrapPanel));
                    stack.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);
                    FrameworkElementFactory factoryText = new FrameworkElementFactory(typeof(TextBlock));
                    factoryText.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding(PropertyName));
                    factoryText.SetBinding(TextBlock.ForegroundProperty, new System.Windows.Data.Binding("COLOR_" + PropertyName));
                    factoryText.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);
                    factoryText.SetValue(FrameworkElement.VerticalAlignmentProperty, VerticalAlignment.Stretch);

                    FrameworkElementFactory factoryText2 = new FrameworkElementFactory(typeof(TextBlock));
                    factoryText2.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("PREVIOUS_" + PropertyName));
                    factoryText2.SetValue(TextBlock.ForegroundProperty, System.Windows.Media.Brushes.Red);
                    factoryText2.SetValue(TextBlock.TextDecorationsProperty, TextDecorations.Strikethrough);
                    factoryText2.SetValue(TextBlock.TextWrappingProperty, TextWrapping.Wrap);

                    if (BindButton)
                    {
                        FrameworkElementFactory level_space = new FrameworkElementFactory(typeof(TextBlock));
                        level_space.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("LEVELSPACE"));

                        FrameworkElementFactory button_expand = new FrameworkElementFactory(typeof(Button));
                        button_expand.SetBinding(Button.IsEnabledProperty, new System.Windows.Data.Binding("BUTTON_ENABLED"));
                        button_expand.SetValue(Button.HorizontalAlignmentProperty, System.Windows.HorizontalAlignment.Left);
                        button_expand.SetValue(Button.VerticalContentAlignmentProperty, VerticalAlignment.Top);
                        // FindResource throws if no "expandbutton" style can be found from this
                        // control.
                        button_expand.SetValue(Button.StyleProperty, (System.Windows.Style)FindResource("expandbutton"));

                        FrameworkElementFactory expand_text = new FrameworkElementFactory(typeof(TextBlock));
                        expand_text.SetBinding(TextBlock.TextProperty, new System.Windows.Data.Binding("BUTTON_TEXT"));
                        expand_text.SetBinding(TextBlock.ForegroundProperty, new System.Windows.Data.Binding("COLOR_BUTTON_TEXT"));
                        expand_text.SetValue(TextBlock.FontSizeProperty, 12.0);
                        expand_text.SetValue(TextBlock.FontWeightProperty, FontWeights.ExtraBold);
                        expand_text.SetValue(TextBlock.FontFamilyProperty, new System.Windows.Media.FontFamily("Arial Black"));
                        button_expand.AppendChild(expand_text);

                        // The click handler receives the button, whose DataContext is the row's
                        // DataRowView.
                        button_expand.AddHandler(System.Windows.Controls.Primitives.ButtonBase.ClickEvent, new System.Windows.RoutedEventHandler(button_expand_Click));

                        stack.AppendChild(level_space);
                        stack.AppendChild(button_expand);
                        BindButton = false;
                    }

                    stack.AppendChild(factoryText);
                    stack.AppendChild(factoryText2);

                    DataTemplate _template = new DataTemplate();
                    _template.VisualTree = stack;
                    MyColumn.CellTemplate = _template;
                    MyColumn.HeaderStyle = (System.Windows.Style)FindResource("AMLVColumnHeaderStyle");
                }
            }
            // The grid is bound to a DataView of the table, so later cell writes to the table show
            // up in the grid without rebinding.
            this.expandableGrid.ItemsSource = DataGridSource.AsDataView();

            // The export control receives the same table, column list and filter state.
            this.expExportToFile.DataGridSource = this.DataGridSource;
            this.expExportToFile.DisplayPropertiesList = this.DisplayPropertiesList;
            this.expExportToFile.ExportOnlyChanges = this.DisplayOnlyChanges;

        }

        private void button_expand_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // "+" expands and "-" collapses. A row without children has empty text and a
                // disabled button.
                DataRowView SelectedRowview = (DataRowView)((FrameworkElement)sender).DataContext;
                int selected_index = this.expandableGrid.Items.IndexOf(SelectedRowview);

                AMLDataRow ParentRow = (AMLDataRow)SelectedRowview.Row;
                string CurrentButtonText = ParentRow["BUTTON_TEXT"].ToString();
                if (CurrentButtonText == "+")
                {
                    this.expandGrid(ParentRow, selected_index);
                }
                if (CurrentButtonText == "-")
                {
                    this.collapseGrid(ParentRow);
                }
                // Reselects the clicked row by the index taken before the change and scrolls to
                // it. Rows are hidden, not removed, so that index still identifies the row.
                this.expandableGrid.SelectedIndex = selected_index;
                this.expandableGrid.ScrollIntoView(this.expandableGrid.SelectedItem);

            }
            catch (Exception err)
            {
                Common.ShowError("An error occurred while processing the item.", err);

            }
        }
        /// <summary>
        /// Shows direct children only; grandchildren wait for their own button. Under the
        /// only-changes filter, unchanged children stay hidden but get ROW_VISIBLE_INITIAL, so they
        /// appear once the filter is cleared. The button turns "-" only if at least one child was
        /// shown; if every child is unchanged under the filter, it stays "+".
        /// </summary>
        private void expandGrid(AMLDataRow CurrentDataRow, int index)
        {
            
            foreach (AMLDataRow ChildRow in CurrentDataRow.ChildList)
            {
                if (!this.DisplayOnlyChanges || Convert.ToBoolean(ChildRow["ROW_CHANGED"]))
                {
                    ChildRow["ROW_VISIBLE"] = true;
                    CurrentDataRow["BUTTON_TEXT"] = "-";
                }
                ChildRow["ROW_VISIBLE_INITIAL"] = true;
            }
            
        }
        /// <summary>
        /// Hides all descendants recursively and resets the buttons of descendants that have
        /// children to "+", so expanding again reveals one level at a time.
        /// </summary>
        private void collapseGrid(AMLDataRow CurrentDataRow)
        {
            CurrentDataRow["BUTTON_TEXT"] = "+";
            foreach (AMLDataRow ChildRow in CurrentDataRow.ChildList)
            {
                ChildRow["ROW_VISIBLE"] = false;
                ChildRow["ROW_VISIBLE_INITIAL"] = false;
                if (ChildRow.ChildList.Count > 0)
                {
                    collapseGrid(ChildRow);
                }

            }
        }
        private void ContentControl_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Common.DataGrid_MouseDoubleClick(sender);
        }

        private void expandableGrid_Loaded(object sender, RoutedEventArgs e)
        {

        }

        /// <summary>
        /// Recomputes ROW_VISIBLE for every row. With the filter on, unchanged rows are hidden;
        /// every other row returns to its ROW_VISIBLE_INITIAL value. A changed row under a
        /// collapsed parent therefore stays hidden.
        /// </summary>
        private void CheckDisplayOnlyChanges(object sender, RoutedEventArgs e)
        {
            try
            {
                this.DisplayOnlyChanges = this.chkChanges.IsChecked.Value;
                this.expExportToFile.ExportOnlyChanges = this.DisplayOnlyChanges;
                foreach (AMLDataRow DataGridRow in this.DataGridSource.Rows)
                {
                    if (this.DisplayOnlyChanges && !Convert.ToBoolean(DataGridRow["ROW_CHANGED"]))
                    {
                        DataGridRow["ROW_VISIBLE"] = false;
                    }
                    else
                    {
                        DataGridRow["ROW_VISIBLE"] = DataGridRow["ROW_VISIBLE_INITIAL"];
                    }
                }

            }
            catch (Exception error)
            {
                Common.ShowError("An error occurred while processing the selected item.", error);
            }

        }
        /// <summary>
        /// Restores the previous selection's colours first, then highlights the current selection.
        /// Only cells holding exactly the standard or the highlighted value are swapped, so status
        /// colours from GetColor are kept. COLOR_BUTTON_TEXT also matches the prefix, so the expand
        /// sign is highlighted too.
        /// </summary>
        private void expandableGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<DataRowView> CurrentSelectedRowsList = ((DataGrid)sender).SelectedItems.Cast<DataRowView>().ToList();
            IEnumerable<string> ColorColumns = DataGridSource.Columns.OfType<DataColumn>().Where(c => c.ColumnName.StartsWith("COLOR_"))
                            .Select(c => c.ColumnName);
            foreach (DataRowView PreviousRowView in PreviousSelectedRowsList)
            {
                DataRow PreviousRow = PreviousRowView.Row;
                //Flag current row data as selected (Change Color Font)
                foreach (string sColumn in ColorColumns.ToList())
                {
                    // Cells hold strings, so the stored value is compared with the ToString of the
                    // Common value.
                    if (PreviousRow[sColumn].ToString().Equals(Common.DataGridHighlightedFont.ToString()))
                    {
                        PreviousRow[sColumn] = Common.DataGridStandardFont;
                    }
                }
            }

            foreach (DataRowView CurrentRowView in CurrentSelectedRowsList)
            {
                DataRow CurrentRow = CurrentRowView.Row;

                //Flag current row data as selected (Change Color Font)
                foreach (string sColumn in ColorColumns.ToList())
                {
                    if (CurrentRow[sColumn].ToString().Equals(Common.DataGridStandardFont.ToString()))
                    {
                        CurrentRow[sColumn] = Common.DataGridHighlightedFont;
                    }
                }
            }
            // Remembered so the next selection change can reset these rows.
            PreviousSelectedRowsList = CurrentSelectedRowsList;
        }

        private void expandableGrid_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            Common.DataGrid_MouseRightButtonDown(sender);
        }
    }


}

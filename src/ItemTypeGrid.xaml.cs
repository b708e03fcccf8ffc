/*
 * Shows the current version of each item of one item type in a DataGrid, with one column per
 * visible property and a filter text box in each column header. BuildGrid reads the property
 * definitions, BuildDataTable turns each item version into a row, and DataBind builds the template
 * columns and binds the grid and the export control to that table. Each column is keyed by the
 * property's parent item type joined to its name. That key names the table column, the binding
 * paths, the sort member, the FilterList entry and, with spaces turned into underscores, the
 * header text box. ApplyFilter shows a filtered copy of DataGridSource, and the clear button shows
 * the full table again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;
using System.Linq;
using System.Data;
using System.Collections.Generic;

namespace AMLViewer
{
    public partial class ItemTypeGrid : UserControl
    {
        #region Public Properties

        /// <summary>
        /// Holds the filter text for each column key; DataBind seeds an empty entry per column, and
        /// the header text boxes write into it through two-way bindings.
        /// </summary>
        public BindingDictionary FilterList { get; set; }
        /// <summary>
        /// The full, unfiltered table from the last BuildGrid; filtering always starts from it and
        /// does not change it.
        /// </summary>
        public AMLDataTable DataGridSource { get; set; }

        #endregion

        #region Private Properties

        /// <summary>
        /// The shown properties in column order, kept so the export control receives the same
        /// columns as the grid.
        /// </summary>
        private List<ItemTypeProperty> DisplayPropertiesList { get; set; }

        #endregion

        #region Constructor

        /// <summary>
        /// Initializes a new instance of the ItemTypeGrid class.
        /// </summary>
        public ItemTypeGrid()
        {
            InitializeComponent();
            FilterList = new BindingDictionary();
            // Columns are created by hand in DataBind, so generated columns would only duplicate
            // them.
            ItemTypeDataGrid.AutoGenerateColumns = false;
            DisplayPropertiesList = new List<ItemTypeProperty>(); 
        }

        #endregion

        #region Methods

        /// <summary>
        /// Builds a datatable with the specified item type's AML data and binds
        /// the datatable to the current item type's datagrid.
        /// </summary>
        /// <param name="CurrentItemType">The current item type.</param>
        public void BuildGrid(AMLItemType CurrentItemType)
        {
            // Reads the shared document definition, which must already be stored under
            // "DocumentDefinition" in the application properties. Only properties that are not
            // hidden and whose label is not the empty string are kept, ordered by SortOrder.
            var MyPropertiesList =
                ((AMLDocumentDefinition)
                Application.Current.Properties["DocumentDefinition"])
                    .ItemTypeDefinitionList[CurrentItemType.ItemType].PropertyList.Values
                        .Where(prop => !prop.Hidden && prop.Label != "")
                        .OrderBy(prop => prop.SortOrder);

            // The query is lazy, so it is materialized here once; the same query is enumerated
            // again in BuildDataTable and DataBind.
            DisplayPropertiesList = MyPropertiesList.ToList();

            //Get all item versions
            var MyItemVersionList = new List<AMLItem>();

            // Only the current version of each header item becomes a row, so older versions do not
            // appear in the grid.
            foreach (AMLHeaderItem Source_Item in CurrentItemType.ItemHeaderList.Values)
            {
                MyItemVersionList.Add(Source_Item.CurrentVersion);
            }

            // The table must exist before DataBind, which hands DataGridSource to the grid and the
            // export control.
            BuildDataTable(MyPropertiesList, MyItemVersionList);

            DataBind(MyPropertiesList);            
                
        }

        /// <summary>
        /// Generates item values for current versions in a datatable.
        /// </summary>
        /// <param name="MyPropertiesList">Properties to include on the grid</param>
        /// <param name="MyItemVersionList">The current item version list</param>
        private void BuildDataTable(IOrderedEnumerable<ItemTypeProperty> MyPropertiesList, List<AMLItem> MyItemVersionList)
        {
            AMLDataTable MyDataTable = new AMLDataTable();

            foreach (var MyProperty in DisplayPropertiesList)
            {
                // Column names join parent item type and property name with no separator; for
                // example, parent "Part" and name "item_number" give "Partitem_number".
                MyDataTable.Columns.Add(MyProperty.ParentItemType + MyProperty.Name);
            }

            foreach (AMLItem MyItem in MyItemVersionList)
            {
                // The cast relies on AMLDataTable creating AMLDataRow rows, which can carry the
                // item they came from.
                AMLDataRow MyDataRow = (AMLDataRow)MyDataTable.NewRow();

                foreach (var MyItemTypeProperty in MyPropertiesList)
                {
                    string Key = MyItemTypeProperty.ParentItemType + MyItemTypeProperty.Name;
                    // A property the item lacks is stored as an empty string, so every column of
                    // the row is set.
                    MyDataRow[Key] = MyItem.AMLPropertiesList.ContainsKey(MyItemTypeProperty.Name) ?
                                         MyItem.AMLPropertiesList[MyItemTypeProperty.Name] : "";
                }
                // Keeping the source item on the row lets code that receives the row reach the
                // full item; ApplyFilter copies it onto filtered rows.
                MyDataRow.ReferenceItemObject = MyItem;
                MyDataTable.Rows.Add(MyDataRow);
            }

            // Setting DataGridSource does not refresh the grid by itself; DataBind assigns it as
            // ItemsSource.
            DataGridSource = MyDataTable;  
        }

        /// <summary>
        /// Creates a DataGrid item template for each item type property to 
        /// be displayed in the Grid.
        /// </summary>
        /// <param name="MyPropertiesList">Properties to include on the grid</param>
        private void DataBind(IOrderedEnumerable<ItemTypeProperty> MyPropertiesList)
        {
            // Each property gets a template column whose header holds a bordered label and a
            // filter text box and whose cells show the bound column as wrapping text. New columns
            // are appended after any columns the grid already has.
            var TheDataGrid = ItemTypeDataGrid;

            foreach (var MyProperty in MyPropertiesList)
            {
                DataGridTemplateColumn MyDataGridTemplateColumn = new DataGridTemplateColumn();
                // Must match the column name made in BuildDataTable, because it serves as the cell
                // binding path and the sort member.
                string BindingKey = MyProperty.ParentItemType + MyProperty.Name;

                //Header Template
                FrameworkElementFactory MyBorderElementFactory
                    = new FrameworkElementFactory(typeof(Border));
                FrameworkElementFactory MyStackPanel
                    = new FrameworkElementFactory(typeof(StackPanel));
                FrameworkElementFactory MyLabelContents
                    = new FrameworkElementFactory(typeof(Label));

                MyBorderElementFactory.SetValue(
                    Border.BorderBrushProperty,
                    (SolidColorBrush)FindResource("DataGridHeaderForeground"));
                MyBorderElementFactory.SetValue(
                    Border.BorderThicknessProperty,
                    new Thickness(1, 1, 1, 1));
                MyStackPanel.SetValue(
                    StackPanel.HorizontalAlignmentProperty,
                    HorizontalAlignment.Stretch);
                MyLabelContents.SetValue(ContentProperty, MyProperty.Label);
                MyLabelContents.SetValue(BackgroundProperty,
                    (SolidColorBrush)FindResource("DataGridHeaderColumnBackground"));
                MyLabelContents.SetValue(PaddingProperty, new Thickness(5, 0, 5, 0));
                MyLabelContents.SetValue(ForegroundProperty, Common.DataGridHighlightedFont);

                FrameworkElementFactory MyFilterElementFactory
                    = new FrameworkElementFactory(typeof(TextBox));

                // Seeding the key lets ApplyFilter and the clear button find every column, and
                // gives the text box an empty string to show at first.
                FilterList[BindingKey] = "";
                MyFilterElementFactory.SetValue(
                    StackPanel.HorizontalAlignmentProperty,
                    HorizontalAlignment.Stretch);
                // The text box is named after the key with spaces replaced by underscores, the
                // same form the clear button searches for with FindChild.
                MyFilterElementFactory.SetValue(
                    StackPanel.NameProperty,
                    BindingKey.Replace(" ", "_"));

                // The binding takes this control as source and indexes FilterList by key, so typed
                // text is written back into FilterList when the binding updates its source.
                Binding MyFilterBinding = new Binding("FilterList[" + BindingKey + "]");
                MyFilterBinding.Source = this;
                MyFilterBinding.Mode = BindingMode.TwoWay;
                MyFilterElementFactory.SetBinding(TextBox.TextProperty, MyFilterBinding);
                MyFilterElementFactory.SetValue(DataContextProperty, FilterList.Dic);

                // Each filter box gets the key handler, so pressing Enter applies the filter
                // without the Apply button.
                MyFilterElementFactory.AddHandler(UIElement.KeyDownEvent,
                                new KeyEventHandler(OnKeyDownHandler));

                MyStackPanel.AppendChild(MyLabelContents);
                MyStackPanel.AppendChild(MyFilterElementFactory);
                MyBorderElementFactory.AppendChild(MyStackPanel);

                var MyDataTemplate = new DataTemplate();
                MyDataTemplate.VisualTree = MyBorderElementFactory;

                // The Header value holds the property name, while the header template shows the
                // property label instead.
                MyDataGridTemplateColumn.Header = MyProperty.Name;
                MyDataGridTemplateColumn.HeaderTemplate = MyDataTemplate;

                //Cell Template
                FrameworkElementFactory MyDataGridTextBox
                    = new FrameworkElementFactory(typeof(TextBlock));

                // Each cell binds to the row's column with the same key, read through the
                // DataRowView items of the view.
                MyDataGridTextBox.SetBinding(TextBlock.TextProperty,
                    new Binding(BindingKey));
                MyDataGridTextBox.SetValue(TextBlock.TextWrappingProperty,
                                            TextWrapping.Wrap);

                var DataTemplate1 = new DataTemplate();
                DataTemplate1.VisualTree = MyDataGridTextBox;

                MyDataGridTemplateColumn.CellTemplate = DataTemplate1;

                MyDataGridTemplateColumn.CanUserSort = true;
                // Sorting uses the underlying column, since a template column has no binding of
                // its own to sort by.
                MyDataGridTemplateColumn.SortMemberPath = BindingKey;
                MyDataGridTemplateColumn.Width = new DataGridLength(
                                                    1, DataGridLengthUnitType.Auto);
                MyDataGridTemplateColumn.HeaderStyle =
                    (Style)FindResource("AMLVColumnHeaderStyleNoPadding");

                MyDataGridTemplateColumn.MaxWidth = Common.DataGridColumnWidth;

                //Add DataGridTemplateColumn to the DataGrid.
                TheDataGrid.Columns.Add(MyDataGridTemplateColumn);
            }

            // Set after all columns exist; the export control receives the same full table and
            // column list.
            TheDataGrid.ItemsSource = DataGridSource.AsDataView();
            expExportToFile.DataGridSource = DataGridSource;
            expExportToFile.DisplayPropertiesList = DisplayPropertiesList;
        }

        #endregion

        #region Event Handlers

        /// <summary>
        /// Empties every filter entry, refreshes each header text box from its binding, and shows
        /// the full table again.
        /// </summary>
        private void btnClearFilter_Click(object sender, RoutedEventArgs e)
        {
            foreach (string MyKey in FilterList.GetKeys())
            {
                // FindChild searches the grid's visual tree for the header text box whose name is
                // the key with underscores for spaces, as set in DataBind.
                FilterList[MyKey] = "";

                //This update is necessary to clear the textbox.
                BindingOperations.GetBindingExpressionBase(
                    FindChild<TextBox>(ItemTypeDataGrid, MyKey.Replace(" ", "_")),
                                                TextBox.TextProperty)
                    .UpdateTarget();
            }

            //This update is necessary to clear the Filter
            ItemTypeDataGrid.ItemsSource = DataGridSource.AsDataView();
            // The export control goes back to the full table too, since ApplyFilter had pointed it
            // at a filtered copy.
            expExportToFile.DataGridSource = DataGridSource;
        }

        /// <summary>
        /// Finds a child control by type and name.
        /// </summary>
        /// <param name="parent">The control's parent.</param>
        /// <param name="childName">Name of the child control.</param>
        public static T FindChild<T>(
            DependencyObject parent, string childName)
               where T : DependencyObject
        {
            // Confirm parent is valid.
            if (parent == null) return null;

            // Walks the visual tree depth first and returns the first element of type T whose Name
            // equals childName. With a null or empty childName, it returns the first element of
            // type T. It returns null when nothing matches.
            T foundChild = null;

            int childrenCount = VisualTreeHelper.GetChildrenCount(parent);

            for (int i = 0; i < childrenCount; i++)
            {
                var child = VisualTreeHelper.GetChild(parent, i);
                // If the child is not of the Correct type, search it's children 
                if (!(child is T))
                {
                    // A child of another type is not a match, but its descendants may be.
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break.
                    if (foundChild != null) break;
                }
                else if (!string.IsNullOrEmpty(childName))
                {
                    var frameworkElement = child as FrameworkElement;
                    // If the child's name is set for the search
                    if (frameworkElement != null && frameworkElement.Name == childName)
                    {
                        // if the child's name is of the request name
                        foundChild = (T)child;
                        break;
                    }

                    // A T with a different name is skipped, yet its own descendants are still
                    // searched.
                    foundChild = FindChild<T>(child, childName);

                    // If the child is found, break.
                    if (foundChild != null) break;
                }
                else
                {
                    // child element found.
                    foundChild = (T)child;
                    break;
                }
            }

            return foundChild;
        }

        private void btnApplyFilter_Click(object sender, RoutedEventArgs e)
        {
            ApplyFilter();
        }

        /// <summary>
        /// A text box binding by default updates its source only when the box loses focus. Enter
        /// therefore pushes the current text into FilterList before filtering; otherwise the filter
        /// would use the old text.
        /// </summary>
        private void OnKeyDownHandler(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                ((TextBox)sender).GetBindingExpression(TextBox.TextProperty).UpdateSource();
                ApplyFilter();
            }
        }

        /// <summary>
        /// Filters the full table by every non-blank filter entry, then shows a new table holding
        /// only the matching rows.
        /// </summary>
        private void ApplyFilter()
        {
            var MyDataTable = DataGridSource.AsEnumerable().Select(row => row as AMLDataRow);


            foreach (string MyKey in FilterList.GetKeys())
            {
                if (!String.IsNullOrWhiteSpace(FilterList[MyKey]))
                {
                    string PropertyName = MyKey;
                    // A row matches when the cell's text contains the filter text, ignoring case
                    // by comparing upper-cased forms; for example, filter "ab" matches "Cab"
                    // because "CAB" contains "AB". Conditions are chained, so a row must match
                    // every non-blank filter.
                    MyDataTable = MyDataTable.Where(x => x[PropertyName].ToString().ToUpper()
                                    .Contains(FilterList[PropertyName].ToUpper()));
                }
            }

            // The chained query runs only here, and FilterList is read at this point.
            var MyList = MyDataTable.ToList();

            // Clone copies the columns but no rows, giving an empty table of the same shape.
            var NewDatatable = (AMLDataTable)DataGridSource.Clone();

            foreach (AMLDataRow myRow in MyList)
            {
                // ImportRow copies the column values, not ReferenceItemObject, so the source item
                // is set on the imported row, which is the last row in the table.
                NewDatatable.ImportRow(myRow);
                ((AMLDataRow)NewDatatable.Rows[NewDatatable.Rows.Count - 1])
                    .ReferenceItemObject = myRow.ReferenceItemObject;
            }

            // The grid and the export control both switch to the filtered copy; DataGridSource
            // keeps all rows for the next filter or clear.
            ItemTypeDataGrid.ItemsSource = NewDatatable.AsDataView();
            expExportToFile.DataGridSource = NewDatatable;
        }

        private void ItemTypeDataGrid_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            Common.DataGrid_MouseDoubleClick(sender);
        }

        private void ItemTypeDataGrid_MouseRightButtonDown(object sender, MouseButtonEventArgs e)
        {
            Common.DataGrid_MouseRightButtonDown(sender);
        }
        #endregion
    }
}

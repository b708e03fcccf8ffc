/*
 * Opens an .mdv archive with the zip library and extracts it into a folder named after the file
 * under AppData\Evretix. It loads the definition and document structure from AmlExport.xml in that
 * folder and publishes the definition and folder in App.Current.Properties for Common and
 * DataViewBuilder. It then shows a grid for the first item type and builds the navigation tree.
 * Double-clicking a tree node opens an item tab or an item-type grid. Right-clicking a File node
 * offers Save As and Open through trMnCurrentItem. A path given as the first command-line argument
 * is opened at startup.
 */
using FirstFloor.ModernUI.Windows.Controls;
using Ionic.Zip;
using System;
using System.IO;
using System.Linq;

using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;


namespace AMLViewer
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : ModernWindow
    {
        /// <summary>
        /// Set only by the Open menu; the command-line path is passed straight to OpenAMLFile.
        /// </summary>
        string filename;
        string appDataEvretixPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Evretix");

        /// <summary>
        /// Supplies the plural labels for tab titles and tree nodes; the tree and grids read the
        /// static members AMLDocument.ItemTypeList and ItemTypeListHeader rather than NewDocument.
        /// </summary>
        AMLDocumentDefinition NewDocumentDefinition;
        AMLDocument NewDocument;

        public MainWindow()
        {
            try
            {
                InitializeComponent();
                ShowLogo();

                // Element 0 is the executable path, so s[1] is the first real argument and any
                // further ones are ignored; failures while loading it are caught below.
                string[] s = Environment.GetCommandLineArgs();

                if (s.Count() > 1)
                {
                    OpenAMLFile(s[1]);
                }
            }
            catch (Exception ex)
            {
                Common.ShowError("Error while intializing the application.", ex);
            }
        }

        /// <summary>
        /// Tabs are named "tb_" plus the item type with spaces replaced, so "Part BOM" becomes
        /// "tb_Part_BOM" and a second request selects that tab instead of adding a duplicate. Item
        /// tabs from AddItemTab carry no Name and never match.
        /// </summary>
        private void loadGridData(AMLItemType CurrentItemType)
        {
            var tabName = "tb_" + CurrentItemType.ItemType.Replace(" ", "_");
            var existing = tabAMLViews.Items.Cast<ClosableTab>().Where(item => (item).Name == tabName).FirstOrDefault();
            if (existing != null)
            {
                tabAMLViews.SelectedItem = existing;
                return;
            }
            ItemTypeGrid NewItemTypeGrid = DataViewBuilder.BuildGrid(CurrentItemType);
            tabAMLViews.Visibility = System.Windows.Visibility.Visible;
            ClosableTab NewTab = new ClosableTab();
            NewTab.Title = NewDocumentDefinition.ItemTypeDefinitionList[CurrentItemType.ItemType].PluralLabel;
            NewTab.Name = tabName;
            NewTab.Content = NewItemTypeGrid;
            tabAMLViews.Items.Insert(tabAMLViews.Items.Count, NewTab);
            tabAMLViews.SelectedIndex = tabAMLViews.Items.Count - 1;
        }

        /// <summary>
        /// Distinct gives each item type one node, which carries the AMLItemType so a double-click
        /// opens its grid. Top-level items from all types are gathered under a single "Top Level
        /// Items" node, added after the type nodes.
        /// </summary>
        private void LoadTOCTreeData()
        {
            AMLTreeViewItem trTopLevel = new AMLTreeViewItem();
            trTopLevel.Header = "Top Level Items";

            foreach (string ItemType in AMLDocument.ItemTypeList.Distinct())
            {
                AMLItemType CurrentItemType = AMLDocument.ItemTypeListHeader[ItemType];
                AMLTreeViewItem trAML = new AMLTreeViewItem();
                trAML.IsExpanded = true;
                trAML.Header = NewDocumentDefinition.ItemTypeDefinitionList[ItemType].PluralLabel;
                foreach (AMLHeaderItem CurrentAMLHeaderItem in CurrentItemType.ItemHeaderList.Values.Where(headerItem => headerItem.IsTopLevelItem))
                {
                    PopulateTopLevelTOC(trTopLevel, CurrentAMLHeaderItem.CurrentVersion);
                }
                trAML.ReferenceItemObject = CurrentItemType;
                trAMLView.Items.Add(trAML);
            }
            trAMLView.Items.Add(trTopLevel);
        }
        /// <summary>
        /// Recursive: each item gets a node, then one child per relationship type labelled with its
        /// plural label, and each non-null related item is expanded the same way beneath it.
        /// Relationship-type nodes carry no object, so double-clicking them does nothing.
        /// </summary>
        private void PopulateTopLevelTOC(AMLTreeViewItem trParent, AMLItem CurrentAMLItem)
        {
            AMLTreeViewItem tr = new AMLTreeViewItem();
            tr.Header = CurrentAMLItem.KeyedName;
            tr.ReferenceItemObject = CurrentAMLItem;
            trParent.Items.Add(tr);
            foreach (AMLRelationshipType CurrentRelationshipType in CurrentAMLItem.RelationshipTypeList.Values)
            {
                AMLTreeViewItem trRelationship = new AMLTreeViewItem();
                trRelationship.Header = NewDocumentDefinition.ItemTypeDefinitionList[CurrentRelationshipType.RelationshipType].PluralLabel;
                tr.Items.Add(trRelationship);
                foreach (AMLRelationShipItem CurrentAMLRelationshipItem in CurrentRelationshipType.RelationshipItemList)
                {
                    if (CurrentAMLRelationshipItem.RelatedItem != null)
                        PopulateTopLevelTOC(trRelationship, CurrentAMLRelationshipItem.RelatedItem);
                }
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {


        }
        private void MenuItem_Click_Open(object sender, RoutedEventArgs e)
        {
            try
            {
                Microsoft.Win32.OpenFileDialog openFileDialog = new Microsoft.Win32.OpenFileDialog();
                // Set Defaults
                openFileDialog.DefaultExt = ".mdv";
                openFileDialog.Filter = "Evretix Data Viewer Files (*.mdv)|*.mdv";

                bool? result = openFileDialog.ShowDialog();

                if (result == true)
                {
                    // The previous tabs and tree are removed before loading, so a load that then
                    // fails leaves the window empty.
                    ClearAll();
                    filename = openFileDialog.FileName;
                    OpenAMLFile(filename);
                }
            }
            catch (Exception ex)
            {
                Common.ShowError("An error occurred while loading the MDV file.", ex);
            }
        }

        private void trAMLView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            try
            {
                var tr = (sender as TreeView);
                // The referenced object decides the action: an AMLItem opens as a tab (or launches
                // if it is a File), and an AMLItemType opens or reselects its grid.
                if ((tr.SelectedItem) is AMLTreeViewItem)
                {
                    var itemObj = (tr.SelectedItem as AMLTreeViewItem).ReferenceItemObject;
                    if (itemObj is AMLItem)
                        DataViewBuilder.AddItemTab(itemObj as AMLItem);
                    else if (itemObj is AMLItemType)
                        loadGridData(itemObj as AMLItemType);
                }
            }
            catch (Exception ex)
            {
                Common.ShowError("An error occurred while loading the selected item.", ex);
            }
        }

        private void ClearAll()
        {
            tabAMLViews.Items.Clear();
            trAMLView.Items.Clear();
        }

        private void MenuItem_Click_Close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void MenuItem_Click_About(object sender, RoutedEventArgs e)
        {
            About NewAbout = new About();
            NewAbout.ShowDialog();
        }

        public void ShowLogo()
        {
            // Pack URIs resolve against resources compiled into the application assembly.
            Uri iconUri = new Uri("pack://application:,,,/Resources/MinSquare.ico", UriKind.RelativeOrAbsolute);
            this.Icon = BitmapFrame.Create(iconUri);
            BitmapImage LogoSrc = new BitmapImage();
            LogoSrc.BeginInit();
            LogoSrc.UriSource = new Uri("pack://application:,,,/Resources/Evretix.png");
            LogoSrc.EndInit();
            Logo.Source = LogoSrc;
        }

        /// <summary>
        /// The steps run in a fixed order. The definition and TempPath must be in
        /// App.Current.Properties, and MainTab and ServingWindow must be set, before grids are
        /// built or items are opened. First() throws if the document has no item types. Two
        /// archives with the same file name share one extraction folder.
        /// </summary>
        private void OpenAMLFile(string filename)
        {
            string TempPath = Path.Combine(appDataEvretixPath, Path.GetFileName(filename));
            string TocPath = TempPath + @"\" + "AmlExport.xml";
            // Anything left at the target path from an earlier open is removed first, so no stale
            // entries mix with the new extraction.
            if (File.Exists(TempPath))
                File.Delete(TempPath);
            if (Directory.Exists(TempPath))
                Directory.Delete(TempPath, true);
            using (ZipFile zip = ZipFile.Read(filename))
            {
                zip.ExtractAll(TempPath, ExtractExistingFileAction.OverwriteSilently);
            }
            NewDocumentDefinition = AMLDocumentDefinition.LoadAMLDocumentDefinition(TocPath);
            App.Current.Properties["DocumentDefinition"] = NewDocumentDefinition;
            App.Current.Properties["TempPath"] = TempPath;
            NewDocument = AMLDocument.LoadAMLDocumentStructure(TocPath);

            DataViewBuilder.MainTab = tabAMLViews;
            DataViewBuilder.ServingWindow = this;
            loadGridData(AMLDocument.ItemTypeListHeader[AMLDocument.ItemTypeList.First()]);
            LoadTOCTreeData();
        }

        /// <summary>
        /// Cleared on each tree right-click and set only when the node holds a File item.
        /// </summary>
        private AMLItem trMnCurrentItem;
        private void trAMLView_MouseRightButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            trMnCurrentItem = null;
            var tr = (sender as TreeView);
            // The click lands on an inner visual, so the loop climbs to the enclosing TreeViewItem
            // and selects it; otherwise SelectedItem would still be the previous node.
            DependencyObject ClickedNode = e.OriginalSource as DependencyObject;
            while (ClickedNode != null && !(ClickedNode is TreeViewItem))
                ClickedNode = System.Windows.Media.VisualTreeHelper.GetParent(ClickedNode);
            if (ClickedNode != null)
                (ClickedNode as TreeViewItem).IsSelected = true;
            if ((tr.SelectedItem) is AMLTreeViewItem)
            {
                var itemObj = (tr.SelectedItem as AMLTreeViewItem).ReferenceItemObject;
                if (itemObj is AMLItem && (itemObj as AMLItem).ItemType.Equals("File"))
                {
                    trMnCurrentItem = itemObj as AMLItem;
                    var contextMenu = new System.Windows.Controls.ContextMenu();
                    var item = new MenuItem();
                    item.Header = "Save As";
                    item.Click += new RoutedEventHandler(mnSaveAs_Click);
                    contextMenu.Items.Add(item);
                    var itemOpen = new MenuItem();
                    itemOpen.Header = "Open";
                    itemOpen.Click += new RoutedEventHandler(mnOpen_Click);
                    contextMenu.Items.Add(itemOpen);
                    contextMenu.IsOpen = true;
                }
            }
        }

        /// <summary>
        /// trMnCurrentItem is always a File item here, so AddItemTab launches the extracted file
        /// rather than adding a tab.
        /// </summary>
        private void mnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                DataViewBuilder.AddItemTab(trMnCurrentItem);
            }
            catch (Exception ex)
            {
                Common.ShowError("An error occurred while loading the selected item.", ex);
            }
        }
        private void mnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Common.AttachedFileSaveAs(trMnCurrentItem);
            }
            catch (Exception ex)
            {
                Common.ShowError("An error occurred while saving the selected file.", ex);
            }
        }
    }
}

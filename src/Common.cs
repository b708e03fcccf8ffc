/*
 * Provides the shared helpers for the grids and tree. On first use it reads display brushes and
 * column width from application resources. It maps change status to a colour, deep-copies objects
 * by binary serialization, and shows errors in a modal dialog. A row action turns a grid row into
 * the referenced item version, looked up in AMLDocument.GlobalItemHeaderList by its ROOTID and
 * VersionId, then opens it through DataViewBuilder.AddItemTab or copies its extracted file. A
 * right-click stores the selected row in CurrentMenuRowView, and the menu click handlers read it
 * later, so those handlers rely on the right-click having run first.
 */
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace AMLViewer
{
    public class Common
    {

        /// <summary>
        /// These static initializers run when Common is first touched, so Application.Current and
        /// its resources must already exist; the as-cast yields null if the resource is not a
        /// SolidColorBrush.
        /// </summary>
        static SolidColorBrush dataGridStandardFont = Application.Current.Resources["DataGridForeground"] as SolidColorBrush;
        static SolidColorBrush dataGridHighlightedFont = Brushes.White;
        public static SolidColorBrush DataGridStandardFont { get { return dataGridStandardFont; } }
        public static SolidColorBrush DataGridHighlightedFont { get { return dataGridHighlightedFont; } }
        /// <summary>
        /// The resource is turned into text and parsed with the current culture; a non-numeric
        /// value throws during type initialization, which then fails every use of Common.
        /// </summary>
        static double dataGridColumnWidth = double.Parse(Application.Current.Resources["ColumnMaxWidth"].ToString());
        public static double DataGridColumnWidth { get { return dataGridColumnWidth; } }


        /// <summary>
        /// Matching is exact and case-sensitive, so "added" or null falls through to the standard
        /// foreground brush.
        /// </summary>
        public static SolidColorBrush GetColor(string Status)
        {
            switch (Status)
            {
                case "Added": return Brushes.Green;
                case "Removed": return Brushes.Red;
                case "Modified": return Brushes.Blue;
                default: return DataGridStandardFont;
            }
        }
        /// <summary>
        /// Written only by DataGrid_MouseRightButtonDown and read by the three menu handlers below;
        /// it is reset on every right-click, so a click that builds no menu leaves nothing to act
        /// on.
        /// </summary>
        private static DataRowView CurrentMenuRowView = null;

        /// <summary>
        /// Produces a deep copy by writing source to a memory stream and reading it back; the
        /// serializable check runs before the null check, so even a null of a non-serializable type
        /// throws.
        /// </summary>
        public static T Clone<T>(T source)
        {
            if (!typeof(T).IsSerializable)
            {
                throw new ArgumentException("The type must be serializable.", nameof(source));
            }

            if (ReferenceEquals(source, null)) return default(T);

            var formatter = new System.Runtime.Serialization.Formatters.Binary.BinaryFormatter();
            using (Stream stream = new MemoryStream())
            {
                formatter.Serialize(stream, source);
                // Serialize leaves the position at the end of the stream, so Deserialize would
                // find no data without rewinding to 0.
                stream.Seek(0, SeekOrigin.Begin);
                return (T)formatter.Deserialize(stream);
            }
          
        }

        /// <summary>
        /// Only ex.Message reaches the dialog, and ex must not be null; the call blocks until the
        /// dialog closes.
        /// </summary>
        public static void ShowError(string FriendlyMessage, Exception ex)
        {
            ErrorDisplay errWindow = new ErrorDisplay(FriendlyMessage, ex.Message);
            errWindow.ShowDialog();
        }

        /// <summary>
        /// The sender is expected to be a DataGridRow; anything else yields null, and the resulting
        /// exception is caught and shown as a load error.
        /// </summary>
        public static void DataGrid_MouseDoubleClick(object sender)
        {
            try
            {
                OpenItem((sender as DataGridRow).Item as DataRowView);
            }
            catch (Exception ex)
            {
                ShowError("An error occurred while loading the selected item.", ex);
            }
        }

        /// <summary>
        /// A null row view does nothing, and the row must be an AMLDataRow or the cast throws; the
        /// version opened is the one resolved from the global header list, keyed first by ROOTID
        /// and then by VersionId.
        /// </summary>
        public static void OpenItem(DataRowView rowView)
        {
            if (rowView != null)
            {
                AMLDataRow CurrentAMLRow = (AMLDataRow)rowView.Row;
                if (CurrentAMLRow.ReferenceItemObject != null)
                {
                    DataViewBuilder.AddItemTab(AMLDocument.GlobalItemHeaderList[CurrentAMLRow.ReferenceItemObject.AMLPropertiesList["ROOTID"]].VersionList[CurrentAMLRow.ReferenceItemObject.VersionId]);
                }
            }
        }
        /// <summary>
        /// Unlike OpenItem, this assumes ReferenceItemObject is set; the context menu that leads
        /// here is only built for rows whose reference is a File item.
        /// </summary>
        public static void FileSaveAs(DataRowView rowView)
        {
            if (rowView != null)
            {
                AMLDataRow CurrentAMLRow = (AMLDataRow)rowView.Row;
                AMLItem CurrentAMLItem = AMLDocument.GlobalItemHeaderList[CurrentAMLRow.ReferenceItemObject.AMLPropertiesList["ROOTID"]].VersionList[CurrentAMLRow.ReferenceItemObject.VersionId];
                AttachedFileSaveAs(CurrentAMLItem);
            }
        }

        /// <summary>
        /// The source path is resolved before the dialog opens, so a name leading outside the temp
        /// folder throws before the user is asked; cancelling copies nothing, and an existing
        /// target is overwritten and stamped with the current time.
        /// </summary>
        public static void AttachedFileSaveAs(AMLItem Item)
        {
            string SourcePath = AttachedFilePath(Item);
            Microsoft.Win32.SaveFileDialog sd = new Microsoft.Win32.SaveFileDialog();
            sd.FileName = Item.AMLPropertiesList["filename"];
            bool? ds = sd.ShowDialog();
            if (ds == true)
            {
                File.Copy(SourcePath, sd.FileName, true);
                File.SetLastWriteTime(sd.FileName, DateTime.Now);
            }
        }

        /// <summary>
        /// Builds TempPath\&lt;Object_GUID&gt;_&lt;filename&gt; and normalizes it; the trailing
        /// backslash on basePath keeps a sibling folder such as TempPath + "2" from passing the
        /// prefix test. For example, with TempPath C:\t\a.mdv, GUID G and filename
        /// x\..\..\..\b.txt, the full path resolves to C:\b.txt and is rejected.
        /// </summary>
        public static string AttachedFilePath(AMLItem Item)
        {
            string basePath = Path.GetFullPath(App.Current.Properties["TempPath"] + @"\");
            string filePath = Path.GetFullPath(App.Current.Properties["TempPath"] + @"\" + Item.Object_GUID + "_" + Item.AMLPropertiesList["filename"]);
            if (!filePath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase))
                throw new InvalidDataException("The attached file name points outside the extracted archive.");
            return filePath;
        }

        /// <summary>
        /// Same lookup as OpenItem, but through RelationshipItemObject, so it opens the related
        /// item rather than the referenced one.
        /// </summary>
        public static void OpenRelationshipItem(DataRowView rowView)
        {
            if (rowView != null)
            {
                AMLDataRow CurrentAMLRow = (AMLDataRow)rowView.Row;
                if (CurrentAMLRow.RelationshipItemObject != null)
                {
                    DataViewBuilder.AddItemTab(AMLDocument.GlobalItemHeaderList[CurrentAMLRow.RelationshipItemObject.AMLPropertiesList["ROOTID"]].VersionList[CurrentAMLRow.RelationshipItemObject.VersionId]);
                }
            }
        }
        /// <summary>
        /// Acts on the current selection, which must be exactly one DataRowView, rather than on the
        /// row under the pointer. File references take precedence and get Save As and Open.
        /// Otherwise, a row with both a reference and a relationship gets a single "View
        /// &lt;label&gt;" entry, with the label taken from the DocumentDefinition stored by
        /// MainWindow.OpenAMLFile.
        /// </summary>
        public static void DataGrid_MouseRightButtonDown(object sender)
        {
            CurrentMenuRowView = null;
            if ((sender as DataGrid).SelectedItems.Count != 1)
                return;
            var SelectedItem = (sender as DataGrid).SelectedItems.Cast<DataRowView>().ToList()[0];
            if (SelectedItem != null)
            {
                AMLDataRow CurrentAMLRow = (AMLDataRow)SelectedItem.Row;
                if (CurrentAMLRow.ReferenceItemObject != null && CurrentAMLRow.ReferenceItemObject.ItemType.Equals("File"))
                {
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
                    // Stored only once the menu is open, so the handlers wired above see this row
                    // when clicked.
                    CurrentMenuRowView = SelectedItem;
                }
                else if (CurrentAMLRow.ReferenceItemObject != null && CurrentAMLRow.RelationshipItemObject != null)
                {
                    var contextMenu = new System.Windows.Controls.ContextMenu();
                    var RelationshipOpen = new MenuItem();
                    AMLDocumentDefinition DocumentDefinition = (AMLDocumentDefinition)App.Current.Properties["DocumentDefinition"];
                    RelationshipOpen.Header = "View " + DocumentDefinition.ItemTypeDefinitionList[CurrentAMLRow.RelationshipItemObject.ItemType].Label;
                    RelationshipOpen.Click += new RoutedEventHandler(mnOpen_Relationship);
                    contextMenu.Items.Add(RelationshipOpen);
                    contextMenu.IsOpen = true;
                    CurrentMenuRowView = SelectedItem;
                }
            }
        }

        /// <summary>
        /// For a File item, OpenItem ends in AddItemTab, which launches the extracted file instead
        /// of adding a tab.
        /// </summary>
        private static void mnOpen_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                OpenItem(CurrentMenuRowView);
            }
            catch (Exception ex)
            {
                ShowError("An error occurred while loading the selected item.", ex);
            }
        }
        private static void mnSaveAs_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                FileSaveAs(CurrentMenuRowView);
            }
            catch (Exception ex)
            {
                ShowError("An error occurred while saving the selected file.", ex);
            }
        }
        private static void mnOpen_Relationship(object sender, RoutedEventArgs e)
        {
            OpenRelationshipItem(CurrentMenuRowView);
        }
    }
}

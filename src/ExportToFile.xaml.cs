/*
 * Exports a hierarchical AML data table to a delimited text file. The user picks a file and a
 * delimiter, a header line is written, and then each row is written with its nesting level. One
 * counter field is a shared cursor into the rows. Recursion over each row's child count walks the
 * rows as a depth-first listing.
 */
using System.Windows;
using System.Windows.Controls;
using System.IO;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System;
using FirstFloor.ModernUI.Windows.Controls;
using Microsoft.Win32;

namespace AMLViewer
{
    /// <summary>
    /// Interaction logic for ExportToFile.xaml
    /// </summary>
    public partial class ExportToFile : UserControl
    {
        int ExportedRowCount;
        public AMLDataTable DataGridSource { get; set; }
        public List<ItemTypeProperty> DisplayPropertiesList { get;  set; }
        public bool ExportOnlyChanges { get; set; }
        string CharacterSeperator { get; set; }

     
        public ExportToFile()
        {
            InitializeComponent();
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            SaveFileDialog sfd1 = new SaveFileDialog();
            string strFilter = "CSV file (*.csv)|*.csv| All Files (*.*)|*.*";
            sfd1.Filter = strFilter;
            StreamWriter writer = null;

            bool? userClickedOK = sfd1.ShowDialog();

            if (userClickedOK == true)
            {
                CharacterSeperator = CSVChoice.getCharacterSeperator();
                ExportedRowCount = 0;
                string strFileName = sfd1.FileName;

                writer = new StreamWriter(strFileName);

                // Every field, the last one included, is followed by the delimiter, so with ","
                // the header reads "Level,Name," and each line ends in a delimiter.
                string HeaderLine = "";

                if (DataGridSource.Columns.Contains("SOURCE_ITEM"))
                    HeaderLine = "Source Item" + CharacterSeperator;


                HeaderLine += "Level" + CharacterSeperator;

                foreach (ItemTypeProperty prop in DisplayPropertiesList)
                    HeaderLine += prop.Label + CharacterSeperator;

                writer.WriteLine(HeaderLine);


                try
                {
                    WriteDataToFile(writer, DataGridSource,1);
                }
                finally
                {
                    writer.Close();
                }

                ModernDialog.ShowMessage(String.Format("CSV File Exported to {0}",strFileName), "CSV Export", MessageBoxButton.OK);

            }
            

        }

        private void WriteDataToFile(StreamWriter writer,AMLDataTable ExportTable,int Level)
        {    

            // WriteData moves the shared cursor itself, through children as well, so this loop
            // only restarts it at each remaining top-level row.
            while (ExportedRowCount < ExportTable.Rows.Count)
            {
                WriteData(writer, ExportTable, Level);
            }
        }

        private void WriteData(StreamWriter writer, AMLDataTable ExportTable, int Level)
        {
    

            AMLDataRow row = (AMLDataRow)ExportTable.Rows[ExportedRowCount];

            // When ExportOnlyChanges is set, a row whose ROW_CHANGED flag is false is passed over,
            // but the cursor still moves past it.
            if ((ExportOnlyChanges == true) && (Convert.ToBoolean(row["ROW_CHANGED"]) == false))
            {
                ExportedRowCount++;
                return;
            }

            string NewRowLine = "";

            if (ExportTable.Columns.Contains("SOURCE_ITEM"))
                    NewRowLine = row["SOURCE_ITEM"] + CharacterSeperator;

                NewRowLine = NewRowLine + Level + CharacterSeperator;

            // Values are read from columns named ParentItemType plus Name. Tabs and line breaks
            // become spaces so each row stays on one line.
            foreach (ItemTypeProperty prop in DisplayPropertiesList)
                NewRowLine = NewRowLine + Regex.Replace(row[prop.ParentItemType + prop.Name].ToString(), @"\t|\n|\r", " ") + CharacterSeperator;
                    
            writer.WriteLine(NewRowLine);
            ExportedRowCount++;

            // Each child call writes the next row at Level + 1 and consumes that row's own
            // descendants, so the next ChildList.Count subtrees become this row's children.
            for (int i = 0; i < row.ChildList.Count; i++)
            {
                WriteData(writer, ExportTable, Level + 1);
            }





        }
            
    }
}

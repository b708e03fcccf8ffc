/*
 * Shows a DataTable in a DataGrid and marks selected rows by switching each row's COLOR_Property
 * value between the standard and highlighted fonts. DataGridSource must be set, with a
 * COLOR_Property column, before BindData is called. On each selection change, the rows selected
 * before are reset first and the newly selected rows are then highlighted, so a row that stays
 * selected ends up highlighted.
 */
using System.Windows.Controls;
using System.Data;
using System.Collections.Generic;
using System.Linq;

namespace AMLViewer
{
    public partial class PropertiesGrid : UserControl
    {
        #region PublicProperties
        public DataTable DataGridSource { get; set; }
        #endregion

        #region Private Properties

        /// <summary>
        /// The rows selected at the previous change, reset on the next one.
        /// </summary>
        private List<DataRowView> PreviousSelectedRowsList { get; set; }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the PropertiesGrid class.
        /// </summary>
        public PropertiesGrid()
        {
            InitializeComponent();
            PreviousSelectedRowsList = new List<DataRowView>();
        }
        #endregion

        #region Methods

        public void BindData()
        {
            PropertyGrid.ItemsSource = DataGridSource.AsDataView();
        }

        #endregion

        #region Event Handlers

        private void PropertyGrid_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            List<DataRowView> NewSelectedRowsList = ((DataGrid)sender).SelectedItems
                                                                    .Cast<DataRowView>()
                                                                    .ToList();

            foreach (DataRowView Row in PreviousSelectedRowsList)
            {
                DataRow MyRow = Row.Row;

                // Values are compared as text, and only rows showing the highlighted font are
                // reset, so rows with any other color keep it.
                if (MyRow["COLOR_Property"].ToString().Equals(
                        Common.DataGridHighlightedFont.ToString()))
                {
                    MyRow["COLOR_Property"] = Common.DataGridStandardFont;
                }
            }

            foreach (DataRowView Row in NewSelectedRowsList)
            {
                DataRow MyRow = Row.Row;

                // Only rows in the standard font are highlighted; rows with another color stay
                // unchanged when selected.
                if (MyRow["COLOR_Property"].ToString().Equals(
                        Common.DataGridStandardFont.ToString()))
                {
                    MyRow["COLOR_Property"] = Common.DataGridHighlightedFont;
                }
            }

            // Stores this selection so the next change can undo its highlight.
            PreviousSelectedRowsList = NewSelectedRowsList;
        }

        #endregion
    }
}

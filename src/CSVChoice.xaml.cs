/*
 * Asks the user for a CSV field delimiter through a modal dialog. The radio buttons record the
 * chosen option's label, and the OK click maps that label to a delimiter. Closing is refused while
 * an OK leaves the delimiter empty. Callers use the static helper, which shows the dialog and
 * returns the delimiter field once it closes.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;

namespace AMLViewer
{
    /// <summary>
    /// Interaction logic for CSVChoice.xaml
    /// </summary>
    public partial class CSVChoice : ModernDialog
    {
        public string CharacterSeperator;
        private string SelectedChoice;
        public CSVChoice()
        {
            InitializeComponent();

            // define the dialog buttons
            this.Buttons = new Button[] { this.OkButton };
            this.OkButton.Click += new RoutedEventHandler(btnOK_Click);

            // Checking Tab here gives a default choice before the user touches anything.
            rdTab.IsChecked = true;

      
        }
        public static string getCharacterSeperator()
        {
            CSVChoice export = new CSVChoice();
            export.ShowDialog();

            return export.CharacterSeperator;
        }

        private void RadioButton_Checked(object sender, RoutedEventArgs e)
        {
            RadioButton rdbtn = sender as RadioButton;
            // The button's text is the key, so the labels have to match the switch cases in the OK
            // handler.
            SelectedChoice = rdbtn.Content.ToString();
            
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            switch (SelectedChoice)
            {
                case "SemiColon":
                    CharacterSeperator = ";";
                    break;
                case "Comma":
                    CharacterSeperator = ",";
                    break;
                case "Other":
                    CharacterSeperator = txtDelimiter.Text;
                    break;
                // Tab, or any label not matched above, falls through to the tab delimiter.
                default:
                    CharacterSeperator = "\t";
                    break;
            }
            if (String.IsNullOrEmpty(CharacterSeperator))
            {
                MessageBox.Show("Please specify a delimiter.","Evretix AML Viewer", MessageBoxButton.OK, MessageBoxImage.Stop);
            }

        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // an OK with no delimiter keeps the dialog open
            e.Cancel = DialogResult == true && String.IsNullOrEmpty(CharacterSeperator);
            base.OnClosing(e);
        }
       
    }
}

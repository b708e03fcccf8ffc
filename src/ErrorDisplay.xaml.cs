/*
 * Shows a short and a detailed error message in a window that closes from its button.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System.Windows;

namespace AMLViewer
{
    /// <summary>
    /// Interaction logic for ErrorDisplay.xaml
    /// </summary>
    public partial class ErrorDisplay : ModernWindow
    {
        public ErrorDisplay()
        {
            InitializeComponent();
        }
        /// <summary>
        /// Chaining to the parameterless constructor runs InitializeComponent before the text boxes
        /// are filled.
        /// </summary>
        public ErrorDisplay(string ErrorMessage, string DetailedErrorMessage)
            :this()
        {
            this.TxtErrorMessage.Text = ErrorMessage;
            this.TxtDetailedErrorMessage.Text = DetailedErrorMessage;
        }
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}

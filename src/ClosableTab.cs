using System.Windows;
using System.Windows.Controls;

namespace AMLViewer
{
    /// <summary>
    /// Tab item whose header shows a title and a button that closes the tab.
    /// </summary>
    public class ClosableTab : TabItem
    {
        private CloseableHeader closableTabHeader;

        public ClosableTab()
        {
            closableTabHeader = new CloseableHeader();
            closableTabHeader.button_close.Click += new RoutedEventHandler(button_close_Click);
            this.Header = closableTabHeader;
        }

        public string Title
        {
            set { closableTabHeader.label_TabTitle.Content = value; }
        }

        private void button_close_Click(object sender, RoutedEventArgs e)
        {
            ((TabControl)this.Parent).Items.Remove(this);
        }
    }
}

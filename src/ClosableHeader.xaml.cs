using System.Windows;
using System.Windows.Controls;

namespace AMLViewer
{
    /// <summary>
    /// Interaction logic for ClosableHeader.xaml
    /// </summary>
    public partial class CloseableHeader : UserControl
    {
        public CloseableHeader()
        {
            InitializeComponent();
        }
    }
}

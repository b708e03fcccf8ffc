/*
 * Loads the expand control's layout from its markup, then in code subscribes button_expand_Click
 * to the Click event of button_expand.
 */
using System.Windows;
using System.Windows.Controls;

namespace AMLViewer
{
    /// <summary>
    /// Interaction logic for ExpandControl.xaml
    /// </summary>
    public partial class ExpandControl : UserControl
    {
        public ExpandControl()
        {
            InitializeComponent();

            button_expand.Click += new RoutedEventHandler(button_expand_Click);
        }

        private void button_expand_Click(object sender, RoutedEventArgs e)
        {
        }

  

      
    }
}

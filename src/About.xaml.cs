/*
 * Shows an About dialog with a single OK button, fills the Version text from the running
 * assembly's file version, and opens clicked hyperlinks through the shell.
 */
using FirstFloor.ModernUI.Windows.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Navigation;
using System.Diagnostics;
using System.Reflection;


namespace AMLViewer
{
    public partial class About : ModernDialog
    {
        public About()
        {
            InitializeComponent();


            // define the dialog buttons
            this.Buttons = new Button[] { OkButton };

            // FileVersion comes from the file's version resource, which can differ from the
            // assembly version.
            string filepath = Assembly.GetExecutingAssembly().Location;
            FileVersionInfo myFileVersionInfo = FileVersionInfo.GetVersionInfo(filepath);
            var myver = myFileVersionInfo.FileVersion;
            this.Version.Text = "Version " + myver;

            
        }

        private void Hyperlink_RequestNavigate(object sender, RequestNavigateEventArgs e)
        {
            Process.Start(e.Uri.ToString());
        }
    }
}

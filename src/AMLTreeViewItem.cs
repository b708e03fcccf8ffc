namespace AMLViewer
{
    using System.Windows.Controls;

    /// <summary>
    /// AML tree view item control
    /// </summary>
    internal class AMLTreeViewItem : TreeViewItem
    {
        /// <summary>
        /// Gets or sets a value indicating whether ReferenceItemObject.
        /// </summary>
        public object ReferenceItemObject { get; set; }
    }
}

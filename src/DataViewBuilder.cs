/*
 * Holds the main tab control and window as static state, which MainWindow.OpenAMLFile assigns
 * before any tab can be added. Item types become ItemTypeGrid controls. Items of type File are
 * launched from their extracted path instead of getting a tab. Every other item gets a ClosableTab
 * appended at the end, and that tab is then selected.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;

namespace AMLViewer
{
    class DataViewBuilder
    {
        public static TabControl MainTab { get; set; }
        public static Window ServingWindow { get; set; }

        public static ItemTypeGrid BuildGrid(AMLItemType CurrentItemType)
        {
            ItemTypeGrid NewItemTypeGrid = new ItemTypeGrid();
            NewItemTypeGrid.BuildGrid(CurrentItemType);
            return NewItemTypeGrid;
        }

        public static void AddItemTab(AMLItem Item)
        {
            if (Item.ItemType == "File")
            {
                System.Diagnostics.Process.Start(Common.AttachedFilePath(Item));
                return;
            }
            ItemTabControl Ictl = new ItemTabControl();
            ClosableTab NewTab = new ClosableTab();
            Ictl.RenderControl(Item);

            //Set header
            NewTab.Title = Item.KeyedName;

            //set tab's content to the item control
            NewTab.Content = Ictl;
            //add the new tab
            MainTab.Items.Insert(MainTab.Items.Count, NewTab);
            //set the current tab for user
            ServingWindow.Dispatcher.BeginInvoke((Action)(() => MainTab.SelectedIndex = MainTab.Items.Count - 1));
        }
    }
}

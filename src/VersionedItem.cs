/*
 * Groups loaded items by item type. Each type maps keys to an AMLHeaderItem, which keeps every
 * version of an item by key, the current version, and a top-level flag that starts false.
 */
using System;
using System.Collections.Generic;

namespace AMLViewer
{
    public class AMLItemType
    {

        public Dictionary<string, AMLHeaderItem> ItemHeaderList { get; set; }

        public string ItemType { get; set; }

        public AMLItemType()
        {
            ItemHeaderList = new Dictionary<string, AMLHeaderItem>();
        }
    }
    [Serializable]
    public class AMLHeaderItem
    {
        public Dictionary<string, AMLItem> VersionList { get; set; }
        public AMLItem CurrentVersion { get; set; }
        public bool IsTopLevelItem { get; set; }

        public AMLHeaderItem()
        {
            VersionList = new Dictionary<string, AMLItem>();
            IsTopLevelItem = false;
        }


    }

}

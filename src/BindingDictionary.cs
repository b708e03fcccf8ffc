/*
 * Wraps a string-to-string dictionary so WPF bindings can address entries by key. Writes through
 * the indexer raise PropertyChanged with the entry's path as the name, so bindings on that entry
 * refresh.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace AMLViewer
{
    public class BindingDictionary : INotifyPropertyChanged
    {
        public Dictionary<string, string> Dic { get; set; }
        public event PropertyChangedEventHandler PropertyChanged;
        public BindingDictionary()
        {
            Dic = new Dictionary<string, string>();
        }
        public string this[string key]
        {
            get
            {
                // A missing key throws KeyNotFoundException from the dictionary rather than
                // returning a default.
                return this.Dic[key];
            }
            set
            {
                // Add/Update into Dictionary and raise PropertyChanged event
                if (Dic.ContainsKey(key))
                {
                    //existing key, change value
                    Dic[key] = value;
                    // Both branches raise the same name, for example "Dic[Color]" for key "Color",
                    // so listeners cannot tell an add from an update.
                    NotifyPropertyChanged("Dic[" + key +"]");

                }
                else
                {
                    //non existent key add item
                    Dic.Add(key, value);
                    NotifyPropertyChanged("Dic[" + key + "]");
                }
            }
        }

        public void NotifyPropertyChanged(string PropertyName)
        {
            if (PropertyChanged != null)
            {
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(PropertyName));


            }

        }

        public List<string> GetKeys()
        {
            // Returns a new list, so callers can iterate over it while the dictionary changes.
            return Dic.Keys.ToList();
        }

    }
}

/*
 * Holds a titled group of checkable entries; Items starts empty, is observable for binding, and is
 * only replaced inside the class.
 */
using System.Collections.ObjectModel;

namespace WpfApplication1
{
    public class CheckedCountryList
    {
        public string Title{ get; set; }
        public ObservableCollection<CheckedCountry> Items { get; private set; }

        public CheckedCountryList()
        {
            Items = new ObservableCollection<CheckedCountry>();
        }
    }
}

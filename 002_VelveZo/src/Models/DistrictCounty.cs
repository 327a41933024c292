/*
 * Holds a district name and its county names for binding. district starts as an empty string,
 * while counties stays null until a collection is assigned.
 */
using System.Collections.ObjectModel;

namespace VelveZo.Models
{
    public class DistrictCounty
    {
        private ObservableCollection<string> _counties;
        private string _district = "";

        public DistrictCounty() { }

        public string district
        {
            get
            {
                return _district;
            }

            set
            {
                _district = value;
            }
        }

        public ObservableCollection<string> counties
        {
            get
            {
                return _counties;
            }

            set
            {
                _counties = value;
            }
        }
    }
}

using System.ComponentModel;

namespace VelveZo.Models
{
    /// <summary>
    /// A bridge, culvert or wall folder under an engineering folder's Structures, named prefix +
    /// number + suffix: "SFN_" for a bridge, "CFN_" for a culvert, "WALL_" for a wall, for example
    /// "SFN_1234A". selStructurTypeIndex is the type's index; choosing another index changes the
    /// type and the prefix with it.
    /// </summary>
    public class Structure : INotifyPropertyChanged
    {
        private static readonly string[] prefixes = { "SFN_", "CFN_", "WALL_" };

        private string _folderprefix = "";
        private string _foldersuffix = "";
        private string _strnumber = "";
        private structureTypes _structType;
        private int _selStructurTypeIndex;

        public int PWFolderID { get; set; } = -1;
        public bool allowdelete { get; set; }
        public int structnum { get; set; }

        public structureTypes structType
        {
            get { return _structType; }
            set { _structType = value; OnPropertyChanged("structType"); }
        }

        public int selStructurTypeIndex
        {
            get { return _selStructurTypeIndex; }
            set
            {
                if (value >= 0 && value != (int)structType)
                {
                    structType = (structureTypes)value;
                    folderprefix = prefixes[value];
                }
                _selStructurTypeIndex = value;
                OnPropertyChanged("selStructurTypeIndex");
            }
        }

        public string folderprefix
        {
            get { return _folderprefix; }
            set { _folderprefix = value; OnPropertyChanged("folderprefix"); OnPropertyChanged("folderName"); }
        }

        /// <summary>
        /// The number as typed; structnum holds it parsed, or 0 when it is not a number.
        /// </summary>
        public string strnumber
        {
            get { return _strnumber; }
            set
            {
                _strnumber = value;
                int number;
                structnum = int.TryParse(value, out number) ? number : 0;
                OnPropertyChanged("strnumber");
                OnPropertyChanged("folderName");
            }
        }

        public string foldersuffix
        {
            get { return _foldersuffix; }
            set { _foldersuffix = value; OnPropertyChanged("foldersuffix"); OnPropertyChanged("folderName"); }
        }

        public string folderName
        {
            get { return folderprefix + strnumber + foldersuffix; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}

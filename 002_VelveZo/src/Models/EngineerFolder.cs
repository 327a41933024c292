using System.Collections.ObjectModel;

namespace VelveZo.Models
{
    /// <summary>
    /// An engineering folder, named like a survey folder ("401" + "-Engineering" + suffix), with
    /// the structures of its Structures subfolder.
    /// </summary>
    public class EngineerFolder : SurveyFolder
    {
        public ObservableCollection<Structure> subfolders { get; set; } = new ObservableCollection<Structure>();
    }
}

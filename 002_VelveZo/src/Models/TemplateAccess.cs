/*
 * Pairs a path with integer access masks for folders and for documents.
 */
namespace VelveZo.Models
{
    public class TemplateAccess
    {
        public string path { get; set; }
        public int folderAccessMask { get; set; }
        public int docAccessMask{ get; set; }
    }
}

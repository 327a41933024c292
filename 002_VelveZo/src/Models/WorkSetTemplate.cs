/*
 * Describes a workset template's folder, configuration and source. IDs default to -1, strings to
 * empty and isvalid to false, and sourcefolderFullPath is a public field rather than a property.
 */
namespace VelveZo.Models
{
    public class WorkSetTemplate
    {
        public string displaystring { get; set; } = "";
        public string folderName { get; set; } = "";
        public int folderID { get; set; } = -1;
        public string cfgName { get; set; } = "";
        public int cfgID { get; set; } = -1;
        public int sourcefolderID { get; set; } = -1;
        public string sourcefolderFullPath = "";
        public worksetTemplateSources worksetTemplateSource { get; set; } = worksetTemplateSources.StandardTemplate;
        public bool isvalid { get; set; } = false;
    }
}

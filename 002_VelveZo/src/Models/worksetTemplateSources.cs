namespace VelveZo.Models
{
    /// <summary>
    /// Where a workset template comes from; Unknown covers any other source.
    /// </summary>
    public enum worksetTemplateSources
    {
        StandardTemplate,
        WorkAreaTemplate,
        LocalTemplate,
        Unknown,
    }
}

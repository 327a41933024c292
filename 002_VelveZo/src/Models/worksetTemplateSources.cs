namespace VelveZo.Models
{
    /// <summary>
    /// Where a workset template comes from; Unknown covers any other source, and NotSpecified a
    /// .cfg that names none.
    /// </summary>
    public enum worksetTemplateSources
    {
        StandardTemplate,
        WorkAreaTemplate,
        LocalTemplate,
        Unknown,
        NotSpecified,
    }
}

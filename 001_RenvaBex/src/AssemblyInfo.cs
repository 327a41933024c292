using System.Reflection;

/// <summary>
/// The running program's version; both programs compile this one file.
/// </summary>
public class AssemblyInfo
{
    public string AssemblyVersion
    {
        get { return Assembly.GetExecutingAssembly().GetName().Version.ToString(); }
    }
}

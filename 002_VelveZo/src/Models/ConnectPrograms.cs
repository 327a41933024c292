namespace VelveZo.Models
{
    /// <summary>
    /// An installed CONNECT product: its name, version, executable and configuration folder. An
    /// empty ConfigPath marks the "No valid Programs Installed" entry.
    /// </summary>
    public class ConnectPrograms
    {
        public string Name { get; set; } = "";
        public string versionNum { get; set; } = "";
        public string apppath { get; set; } = "";
        public string ConfigPath { get; set; } = "";
    }
}

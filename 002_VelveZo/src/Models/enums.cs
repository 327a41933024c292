/*
 * Fixed value sets for structure kinds, connected-project roles with display descriptions, an
 * add/remove/current status, and log message severities.
 */
using System.ComponentModel;

namespace VelveZo.Models
{
    public enum structureTypes
    {
        Bridge,
        Culvert,
        Wall
    }

    public enum connectedRoles
    {
        [Description("Project Manager")]
        ProjectManager,
        [Description("Contributor")]
        Contributor
    }

    public enum externStatus
    {
        Add,
        Remove,
        Current
    }

    public enum LogTypes
    {
        Message,
        Success,
        Warning,
        Error
    }
}

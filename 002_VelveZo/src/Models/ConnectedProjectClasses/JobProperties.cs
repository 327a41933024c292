using System.Collections.Generic;

namespace VelveZo.Models.ConnectedProjectClasses
{
    /// <summary>
    /// An RBAC job: the connected project (context) and the role assignments to make in it.
    /// RbacClient sends it as JSON.
    /// </summary>
    public class JobProperties
    {
        public string ContextId { get; set; }
        public List<Action> Actions { get; set; } = new List<Action>();

        public void AddAction(Action action)
        {
            Actions.Add(action);
        }
    }

    /// <summary>
    /// One role assignment of an RBAC job: the user's email and the role to give.
    /// </summary>
    public class Action
    {
        public string Email { get; set; }
        public string RoleName { get; set; }
    }
}

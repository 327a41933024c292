/*
 * Both lookups ignore the PID and return empty results: an empty email string or a new empty list.
 */
using System.Collections.Generic;

namespace VelveZo.Models
{
    public class EllisData
    {
        public string getPMEmail(string PID)
        {
            return "";
        }

        public List<string> getContributors(string PID)
        {
            return new List<string>();
        }
    }
}

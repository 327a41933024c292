// Stand-in for the CONNECT sign-in and project services (ConnectedProjectAdapter, GetPWConnectURL,
// OIDCToken), which can't be had here: no token is issued and nothing is created. Tokens and
// addresses are empty, the project id is Guid.Empty, the lists are empty, and each message says
// that the service is not available.
using System;
using System.Collections.Generic;

namespace VelveZo.Models.ConnectedProjectClasses
{
    public static class ConnectedProjectAdapter
    {
        private const string NotAvailable = "The CONNECT services are not available here";

        public enum AssetTypes { Roads }

        public enum Industries { RoadsAndHighways }

        public class WorkAreaConnection
        {
            public string Url { get; set; }
            public string instanceId { get; set; }
            public string Description { get; set; }
            public string Name { get; set; }
        }

        public class WorkAreaConnectionNew
        {
            public string id { get; set; }
        }

        public static string GetNonFederatedIMSToken(string url, string credential, string scope, bool nonFederated, out string message)
        {
            message = NotAvailable;
            return "";
        }

        public static Guid AddPWConnectedProject(int folderId, string projectName, string projectNumber, string location,
            AssetTypes assetType, Industries industry, string country, string dataCenter, string a, string b,
            string wsgUrl, string wsgVersion, string c, string token, bool d, bool e, bool f, out string message)
        {
            message = NotAvailable;
            return Guid.Empty;
        }

        public static void AddUsersToProject(Guid projectId, List<string> emails, string roleName, bool a, bool b, bool c, bool d,
            string e, string f, List<string> roleNames, string token, out string message)
        {
            message = NotAvailable;
        }

        public static List<WorkAreaConnection> GetWorkAreaConnections(Guid projectId, string token, string apiVersion)
        {
            return new List<WorkAreaConnection>();
        }

        public static List<WorkAreaConnectionNew> GetWorkAreaConnectionsOIDC(Guid projectId, string accessToken, string a)
        {
            return new List<WorkAreaConnectionNew>();
        }
    }

    public static class GetPWConnectURL
    {
        public static string GetConnectURL2(string key, string environment) { return ""; }
    }

    public class OIDCAuthToken
    {
        public string access_token { get; set; }
    }

    public static class OIDCToken
    {
        public static OIDCAuthToken GetOIDCToken() { return new OIDCAuthToken { access_token = "" }; }
    }
}

/*
 * Imports a project's existing work-area connections into a context service, then runs follow-up
 * calls for each imported connection. Connections are listed with the caller's token and posted
 * one by one as JSON to the import endpoint, using an OIDC token that is fetched once. The
 * imported list is then read again, because only that list carries the ids that the user-sync,
 * drive-sync backfill and primary-connection URLs need. Every HTTP call blocks on .Result, so the
 * steps run strictly in order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace VelveZo.Models.ConnectedProjectClasses
{
    public static class SetPWWorkAreaConnectionUserSync
    {
        public static void SetPWWorkAreaConnectionUserSync2(Guid projGuid, string token, bool boolSync)
        {
            // Fixed to true, so each user-sync call goes out as an HTTP DELETE; false would send a
            // POST to the same URL instead.
            bool Delete = true;
            bool setPrimaryImport = true; //this is also done automatically if there is no primary set yet set primary when I import connection
            // Passed only to GetWorkAreaConnections as its third argument; it plays no part in
            // building the endpoint URLs below.
            string LocalURL = "v2.8";//e.g. "v2.8"; // This URL is different from the context importer link
            string ConnectURL = GetPWConnectURL.GetConnectURL2("ProjectWiseWebConnections.URL", "PROD");

            // Its access_token authorizes every import and follow-up request and the second
            // listing, while the token parameter is used only for the first listing.
            OIDCAuthToken TokenObj = OIDCToken.GetOIDCToken();

            List<ConnectedProjectAdapter.WorkAreaConnection> existingWACs = ConnectedProjectAdapter.GetWorkAreaConnections(projGuid, token, LocalURL);
            // One URL is shared by every import: ConnectURL + "/api/v1/context/" + the project
            // GUID + "/connections/import".
            string ConnectionWebLinkImportURL = ConnectURL + "/api/v1/context/" + projGuid.ToString() + "/connections/import";
            foreach (ConnectedProjectAdapter.WorkAreaConnection wACItem in existingWACs)
            {
                // The property names become the JSON keys, and the connection name is sent under
                // both display_name and name.
                var Content = new
                {
                    connectionUrl = wACItem.Url,
                    instanceId = wACItem.instanceId,
                    description = wACItem.Description,
                    display_name = wACItem.Name,
                    name = wACItem.Name
                };
                string BearerJson = Newtonsoft.Json.JsonConvert.SerializeObject(Content);
                var request = new HttpRequestMessage(HttpMethod.Post, ConnectionWebLinkImportURL);
                var httpClient = new HttpClient();

                httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", TokenObj.access_token);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                //Only included json if authenticating with body
                request.Content = new StringContent(BearerJson, Encoding.UTF8, "application/json");

                // This call is not awaited; reading .Result on the next line blocks until the
                // response arrives, and an error status code does not throw.
                var response = httpClient.SendAsync(request);
                long? responseLength = response.Result.Content.Headers.ContentLength;
                //get response length if bigger, do something
                if (responseLength > 0 && responseLength != null)
                {
                    string BearerTokenPost = response.Result.Content.ReadAsStringAsync().Result;
                }
                httpClient.Dispose();

            }
            // after I import all the connections, the get connection list shows up as List Items with ids
            List<ConnectedProjectAdapter.WorkAreaConnectionNew> ConnectionsList = ConnectedProjectAdapter.GetWorkAreaConnectionsOIDC(projGuid, TokenObj.access_token, "");


            // When the second listing is null, none of the user-sync, backfill or
            // primary-connection calls run.
            if (ConnectionsList != null)
            {
                foreach (ConnectedProjectAdapter.WorkAreaConnectionNew ConnectionItem in ConnectionsList)
                {
                    string ConnectionWebLinkSyncURL = ConnectURL + "/api/v1/context/" + projGuid.ToString() + "/user-sync/" + ConnectionItem.id;
                    var request = new HttpRequestMessage(Delete ?HttpMethod.Delete:HttpMethod.Post, ConnectionWebLinkSyncURL);
                    var httpClient = new HttpClient();
                    httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Bearer", TokenObj.access_token);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                    //execute the user sync, whether delete or set
                    var response = httpClient.SendAsync(request).Result;

                    // This call reuses the same client and headers but goes to the v2 path, and it
                    // is sent whatever status the user-sync call returned.
                    ConnectionWebLinkSyncURL = ConnectURL + "/api/v2/context/" + projGuid.ToString() + "/drive-sync/backfill/" + ConnectionItem.id;
                    request = new HttpRequestMessage(HttpMethod.Post, ConnectionWebLinkSyncURL);
                    response = httpClient.SendAsync(request).Result;

                    // Always true here, so every connection is posted as primary, one after
                    // another in list order.
                    if (setPrimaryImport)
                    { 
                        string ConnectionWebLinkPrimaryURL = ConnectURL + "/api/v1/context/" + projGuid.ToString() + "/primary-connection/" + ConnectionItem.id;
                        request = new HttpRequestMessage(HttpMethod.Post, ConnectionWebLinkPrimaryURL);
                        response = httpClient.SendAsync(request).Result;
                    }
                    httpClient.Dispose();
                }
            }
        }
    }
}

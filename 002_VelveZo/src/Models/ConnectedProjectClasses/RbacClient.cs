/*
 * Sends user-role assignments for a connected project to an RBAC web service as jobs. RbacSupport
 * pairs every distinct role with every distinct email, packs the pairs into jobs of up to 30,
 * posts each job through RbacClient.CreateJob, and then reads it back with GetJob. All requests
 * share one static HttpClient and block until each response arrives.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Linq;
using System.Net.Http;
using System.Threading;

namespace VelveZo.Models.ConnectedProjectClasses
{
    public static class RbacClient
    {
        /// <summary>
        /// Base address shared by both requests; each call appends the version and repository path.
        /// </summary>
        private static string _url = "https://api.bentley.com/rbac";
        private static HttpClient _client = new HttpClient();

        /// <summary>
        /// Filters the Job class on the given id and deserializes the properties of the first
        /// returned instance; a response with no instances fails on the index.
        /// </summary>
        public static JobProperties GetJob(long jobId, string token)
        {
            string queryUrl = $"{_url}/v2.4/Repositories/BentleyCONNECT--Main/RBAC/Job?$filter=$id+in+['{jobId}']";

            string responseString;
            using (HttpResponseMessage response = _client.Get(queryUrl, token))
            {
                responseString = response.Content.ReadAsStringAsync().Result;
            }
            JObject responseObjects = JObject.Parse(responseString);
            return JsonConvert.DeserializeObject<JobProperties>(responseObjects["instances"][0]["properties"].ToString());
        }

        /// <summary>
        /// Wraps the job as a new RBAC Job instance and returns the id the service assigns, read
        /// from changedInstance.instanceAfterChange.instanceId.
        /// </summary>
        public static long CreateJob(JobProperties job, string token)
        {
            string url = _url + "/v2.4/Repositories/BentleyCONNECT--Main/RBAC/Job";
            var root = new Root() { instance = new Instance() { properties = job } };
            var json = JsonConvert.SerializeObject(root);

            using (HttpResponseMessage response = _client.Post(url, json, token))
            {
                string responseString = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                JObject responseObjects = JObject.Parse(responseString);
                return (long)responseObjects["changedInstance"]["instanceAfterChange"]["instanceId"];
            }
        }

        /// <summary>
        /// These properties serialize under their lowercase names as written, and instanceId stays
        /// null for a new instance.
        /// </summary>
        class Instance
        {
            public string instanceId { get; set; }
            public string className { get; set; } = "Job";
            public string schemaName { get; set; } = "RBAC";
            public string changeState { get; set; } = "New";
            public JobProperties properties { get; set; }
        }

        class Root
        {
            public Instance instance { get; set; }
        }

    }

    public class RbacSupport
    {
        /// <summary>
        /// error stays empty when every batch succeeds; otherwise it holds the message of the last
        /// batch that threw, and later batches still run.
        /// </summary>
        public static void AddPWConnectedProjectUsersToRoles(string sConnectedProjectId, System.Collections.Generic.List<string> listUserEmails, System.Collections.Generic.List<string> listRoles, string token, out string error)
        {
            {
                error = "";

                System.Collections.Generic.List<UserRole> listParams = new System.Collections.Generic.List<UserRole>();

                // Distinct drops duplicate roles and emails, so each role–email pair appears once;
                // for example, 2 roles and 20 emails give 40 pairs.
                foreach (string sRoleName in listRoles.Distinct())
                {
                    foreach (string sEmail in listUserEmails.Distinct())
                    {
                        listParams.Add(new UserRole { Email = sEmail, RoleName = sRoleName });
                    }
                }

                int maxUpdatingUsersCount = 30;
                // With 40 pairs, the first job takes indices 0–29 and the second takes 30–39,
                // because Math.Min stops the last batch at the list's end.
                for (int i = 0; i < listParams.Count; i += maxUpdatingUsersCount)
                {
                    JobProperties job = new JobProperties();

                    job.ContextId = sConnectedProjectId;

                    for (int j = i; j < Math.Min(i + maxUpdatingUsersCount, listParams.Count); j++)
                    {
                        UserRole param = listParams[j];

                        job.AddAction(new Action { Email = param.Email, RoleName = param.RoleName });
                    }

                    try
                    {
                        long jobId = RbacClient.CreateJob(job, token);

                        // Pauses five seconds after creating each job before reading it back.
                        Thread.Sleep(5 * 1000);

                        job = RbacClient.GetJob(jobId, token);
                    }
                    catch (Exception ex)
                    {
                        error = "Failed. Exception: " + ex.Message;
                    }
                }
            }
        }

        class UserRole
        {
            public string Email { get; set; }

            public string RoleName { get; set; }
        }
    }
}

/*
 * Fetches a pair of service credentials from a document store, uses them to run SQL Server lookups
 * under an impersonated Windows identity, and formats a few location and configuration strings.
 * Every database method here calls getIxletecScriptCredentials before querying, and continues only
 * if it returns true. It then builds UserCredentials for a fixed domain and runs its queries
 * inside Impersonation.RunAsUser with a NewCredentials logon, against GlobalVars.connectionString.
 * A credentials file holds a plain user-name line and a password line produced by scramble, which
 * unscramble reverses using the same seed and suffix. GetConnectedUsersFromPID chains three email
 * lookups and deduplicates the result, and the remaining methods read a configuration file or the
 * registry.
 */
using Newtonsoft.Json;
using VelveZo.Models;
using SimpleImpersonation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows.Media;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Net.NetworkInformation;
using ODOTPWWrappers;
using System.Windows.Media.Media3D;
using System.Data.SqlClient;
using Microsoft.Win32;

namespace VelveZo.Globals
{
    /// <summary>
    /// Stateless helper class; every shared setting it uses, such as paths, GUIDs, the admin flag
    /// and the connection string, is read from GlobalVars.
    /// </summary>
    public static class GlobalMethods
    {
        /// <summary>
        /// Sends nothing and always returns false. It hands back a message-level log entry saying
        /// the named event was not sent, so callers can still write the outcome to their log.
        /// </summary>
        public static bool sendGA(string eventName, out Logger resultLog)
        {
            string gaLogMessg = "User Opted Out of Google Analytics, " + eventName + " event NOT sent to IxletecDOT's Google Anayltics";
            resultLog = new Logger() { Type = LogTypes.Message, message = gaLogMessg, BrushColor = Brushes.White };
            return false;
        }
        /// <summary>
        /// Appends a fixed suffix and then permutes the characters with a Random seeded at 259, so
        /// a given input always gives the same output for a given Random implementation. Each
        /// position i is swapped with a random index drawn from the whole array. unscramble can
        /// only undo this if the suffix, the seed and this swap order stay exactly as they are.
        /// </summary>
        public static string scramble(string unscrambledinput)
        {
            string ranD = @"dFj34ZdferKjdasDfjko6P7";
            // Because of the suffix, even an empty input is shuffled to a string as long as the
            // suffix; unscramble removes the suffix after it restores the order.
            unscrambledinput = unscrambledinput + ranD;

            char[] letters = unscrambledinput.ToCharArray();
            Random r = new Random(259); // seed 259 for user name and user password scripting;
            string scramblednow;
            for (int i = 0; i < letters.Length; i++)
            {
                // The upper bound of Next is exclusive, so randomIndex lies in 0..Length-1. It may
                // equal i, and then that swap leaves the array unchanged.
                int randomIndex = r.Next(0, letters.Length);
                char temp = letters[randomIndex];
                letters[randomIndex] = letters[i];
                letters[i] = temp;
            }
            scramblednow = new string(letters);
            return scramblednow;
        }
        /// <summary>
        /// Replays scramble's seeded index sequence and applies the swaps in reverse. This works
        /// because the scrambled text has the same length as the suffixed input, so Next(0, length)
        /// yields the same indexes. For example, with length 3 and indexes [2,0,1], scramble swaps
        /// (0,2), (1,0), (2,1); this method swaps (2,1), (1,0), (0,2), and each swap undoes itself.
        /// </summary>
        public static string unscramble(string scrambledinput)
        {
            string ranD = @"dFj34ZdferKjdasDfjko6P7";
            Random r = new Random(259); // seed 259 for user name and user password scripting;
            char[] letters = scrambledinput.ToCharArray();

            List<int> scrambleIndexes = new List<int>();
            string returnStr;
            for (int i = 0; i < letters.Length; i++)
            {
                // All indexes are drawn first because Random yields them in forward order, while
                // the swaps have to be undone from last to first.
                scrambleIndexes.Add(r.Next(0, letters.Length));
            }

            // Walking i downward undoes the last swap first, which brings every character back to
            // the place it held before scrambling.
            for (int i = letters.Length - 1; i >= 0; i--)
            {

                char temp = letters[scrambleIndexes[i]];
                letters[scrambleIndexes[i]] = letters[i];
                letters[i] = temp;
            }

            returnStr = new string(letters);
            // Replace removes every occurrence of the suffix in the restored text, not only the
            // trailing one.
            returnStr = returnStr.Replace(ranD, "");
            return returnStr;
        }


        /// <summary>
        /// Locates the credentials document, copies it out to a local file, and reads that file.
        /// Admins search the configured folder for a document whose file name matches
        /// GlobalVars.NorleLorCredentialScriptFileName; all other users copy out the document by
        /// its stored GUID. Returns true only when a local path was obtained and the file has
        /// exactly two lines. In every other case, including an exception, both outputs are empty
        /// strings and resultLog holds an error entry.
        /// </summary>
        public static bool getIxletecScriptCredentials(out string Username, out string Password, out Logger resultLog)
        {
            try
            {
                string credFile = "";
                
                // The admin flag decides which lookup runs. Both branches leave credFile empty
                // when they fail, so they share the same failure handling below.
                if (GlobalVars.isNORVERIOAdmin)
                {
                    // A folder ID of zero or less counts as not found; credFile then stays empty
                    // and the method returns false.
                    int folderID = PWWrappers.aaApi_GetProjectIdByNamePath(GlobalVars.NorleLorPWCredentialsLocation);
                    if (folderID > 0)
                    {
                        // The returned count bounds the indexes 0..docCount-1 that are passed to
                        // the property getters in the loop.
                        int docCount = PWWrappers.aaApi_SelectDocumentsByProjectId(folderID);
                        if (docCount > 0)
                        {
                            for (int i = 0; i <= docCount - 1; i++)
                            {
                                string currentDocFileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i); // 21 being the filename of doc;
                                // Upper-casing both names makes the match case-insensitive.
                                if (currentDocFileName.ToUpper() == GlobalVars.NorleLorCredentialScriptFileName.ToUpper())
                                {
                                    int IxletecDOTCredentialScriptDocNum = PWWrappers.aaApi_GetDocumentNumericProperty(1, i); //1 being its document id
                                    // The capacity of 1024 is also passed as the buffer size, and
                                    // the copied-out file path is read back from the builder.
                                    StringBuilder sb = new StringBuilder(1024);
                                    bool result = PWWrappers.aaApi_CopyOutDocument(folderID, IxletecDOTCredentialScriptDocNum, null, sb, 1024);
                                    if (result)
                                    {
                                        credFile = sb.ToString();
                                    }
                                    // The loop stops at the first matching name, whether or not
                                    // the copy-out succeeded, so a failed copy is not retried with
                                    // a later document.
                                    break;
                                }
                            }

                        }
                    }
                }
                else
                {
                    StringBuilder sb2 = new StringBuilder(1024);
                    // The GUID field is passed by ref, so this call works directly on the shared
                    // GlobalVars field rather than a local copy.
                    bool result = PWWrappers.aaApi_GUIDCopyOutDocument(ref GlobalVars.NorleLorPWDefaultCredentialScriptGUID, null, sb2, 1024);
                    if (result)
                    {
                        credFile = sb2.ToString();
                    }
                }

                // An empty credFile means neither branch produced a local path.
                if (credFile != "")
                {

                    string[] content = File.ReadAllLines(credFile);
                    // The file must have exactly two lines: the user name, then the scrambled
                    // password. A third line, even a blank one, fails this check.
                    if (content.Length == 2)
                    {
                        Username = content[0];
                        Password = unscramble(content[1]);
                        string gaLogMessg = "Obtained IxletecDOT's Default Script Credentials successfully";
                        resultLog = new Logger() { Type = LogTypes.Message, message = gaLogMessg, BrushColor = Brushes.White };
                        return true;
                    }
                    else
                    {
                        Username = "";
                        Password = "";
                        string gaLogMessg = "Failed to obtain IxletecDOT's Default Script Credentials, invalid file content!";
                        resultLog = new Logger() { Type = LogTypes.Error, message = gaLogMessg, BrushColor = Brushes.Red };
                        return false;
                    }


                }
                else
                {
                    Username = "";
                    Password = "";
                    string gaLogMessg = "Failed to obtain IxletecDOT's Default Script Credentials";
                    resultLog = new Logger() { Type = LogTypes.Error, message = gaLogMessg, BrushColor = Brushes.Red };
                    return false;
                }

            }
            catch (Exception err)
            {
                Username = "";
                Password = "";
                // Catches failures from the wrapper calls and from File.ReadAllLines, such as a
                // copied-out path that no longer exists, and appends the exception text to the
                // logged message.
                string gaLogMessg = "Failed to obtain IxletecDOT's Default Script Credentials\n" + err.Message.ToString();
                resultLog = new Logger() { Type = LogTypes.Error, message = gaLogMessg, BrushColor = Brushes.Red };
                return false;
            }
        }

        /// <summary>
        /// Follows the same steps and return rules as getIxletecScriptCredentials, but for the IMS
        /// credentials document. It matches GlobalVars.NorleLorCredentialIMSFileName in the admin
        /// path and copies out by NorleLorPWDefaultCredentialIMSGUID otherwise.
        /// </summary>
        public static bool getIxletecIMSTokenCredentials(out string Username, out string Password, out Logger resultLog)
        {
            try
            {
                string credFile = "";

                if (GlobalVars.isNORVERIOAdmin)
                {
                    int folderID = PWWrappers.aaApi_GetProjectIdByNamePath(GlobalVars.NorleLorPWCredentialsLocation);
                    if (folderID > 0)
                    {
                        int docCount = PWWrappers.aaApi_SelectDocumentsByProjectId(folderID);
                        if (docCount > 0)
                        {
                            for (int i = 0; i <= docCount - 1; i++)
                            {
                                string currentDocFileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i); // 21 being the filename of doc;
                                if (currentDocFileName.ToUpper() == GlobalVars.NorleLorCredentialIMSFileName.ToUpper())
                                {
                                    int IxletecDOTCredentialIMSDocNum = PWWrappers.aaApi_GetDocumentNumericProperty(1, i); //1 being its document id
                                    StringBuilder sb = new StringBuilder(1024);
                                    bool result = PWWrappers.aaApi_CopyOutDocument(folderID, IxletecDOTCredentialIMSDocNum, null, sb, 1024);
                                    if (result)
                                    {
                                        credFile = sb.ToString();
                                    }
                                    break;
                                }
                            }

                        }
                    }
                }
                else
                {
                    StringBuilder sb2 = new StringBuilder(1024);
                    bool result = PWWrappers.aaApi_GUIDCopyOutDocument(ref GlobalVars.NorleLorPWDefaultCredentialIMSGUID, null, sb2, 1024);
                    if (result)
                    {
                        credFile = sb2.ToString();
                    }
                }

                if (credFile != "")
                {

                    string[] content = File.ReadAllLines(credFile);
                    // The same two-line rule applies: the user name, then a password that
                    // unscramble reverses with the shared seed and suffix.
                    if (content.Length == 2)
                    {
                        Username = content[0];
                        Password = unscramble(content[1]);
                        string gaLogMessg = "Obtained IxletecDOT's Default IMS Credentials successfully";
                        resultLog = new Logger() { Type = LogTypes.Message, message = gaLogMessg, BrushColor = Brushes.White };
                        return true;
                    }
                    else
                    {
                        Username = "";
                        Password = "";
                        string gaLogMessg = "Failed to obtain IxletecDOT's Default IMS Credentials, invalid file content!";
                        resultLog = new Logger() { Type = LogTypes.Error, message = gaLogMessg, BrushColor = Brushes.Red };
                        return false;
                    }


                }
                else
                {
                    Username = "";
                    Password = "";
                    string gaLogMessg = "Failed to obtain IxletecDOT's Default IMS Credentials";
                    resultLog = new Logger() { Type = LogTypes.Error, message = gaLogMessg, BrushColor = Brushes.Red };
                    return false;
                }

            }
            catch (Exception err)
            {
                Username = "";
                Password = "";
                string gaLogMessg = "Failed to obtain IxletecDOT's Default IMS Credentials\n" + err.Message.ToString();
                resultLog = new Logger() { Type = LogTypes.Error, message = gaLogMessg, BrushColor = Brushes.Red };
                return false;
            }
        }
        /// <summary>
        /// Reads every PID_NBR from PROJECTWISE_PROJECT_PROPERTIES into a sorted set. Each value is
        /// read with GetInt32 and stored as its decimal text, so the set sorts as text: "100" comes
        /// before "25". Returns false with an empty set if credentials are unavailable or anything
        /// throws, including a NULL or non-integer value in the column.
        /// </summary>
        public static bool getELLISPIDS(out SortedSet<string> allfoundPIDS)
        {
            
            try
            {
                bool userCredentialsConfirmed = getIxletecScriptCredentials(out string Username, out string Password, out Logger resultLog);

                if (userCredentialsConfirmed)
                {
                    // The NewCredentials logon keeps the local identity and uses these credentials
                    // for outbound access, so the connection opened inside the delegate
                    // authenticates with them.
                    var credentials = new UserCredentials("agency.example", Username, Password);

                    // RunAsUser returns the delegate's result, so the set is built under
                    // impersonation and handed back to the caller.
                    SortedSet <string> result = Impersonation.RunAsUser(credentials, LogonType.NewCredentials, () =>
                    {

                        // Being a set, it drops duplicate PIDs.
                        SortedSet <string> currentListofPIDS = new SortedSet<string>();

                        using (var conn = new SqlConnection(GlobalVars.connectionString))
                        {
                            // Open the SqlConnection.
                            conn.Open();
                            using (var command = conn.CreateCommand())
                            {
                                command.CommandText = "SELECT PID_NBR FROM PROJECTWISE_PROJECT_PROPERTIES;";

                                using (var reader = command.ExecuteReader())
                                {
                                    // When there are no rows, the empty set is returned and the
                                    // method still reports true.
                                    if (reader.HasRows)
                                    {
                                        while (reader.Read())
                                        {
                                            currentListofPIDS.Add(reader.GetInt32(0).ToString());
                                            
                                        }
                                    }
                                }
                            }
                        }
                        return currentListofPIDS;
                    });
                    allfoundPIDS = result;
                    return true;

                }
                else
                {
                    allfoundPIDS = new SortedSet<string>();
                    return false;
                }
            }
            catch (Exception err1)
            {
                allfoundPIDS = new SortedSet<string>();
                return false;
            }


            
        }

        /// <summary>
        /// Returns, as text, the named column of the first PROJECTWISE_PROJECT_PROPERTIES row whose
        /// PID_NBR equals PID. It returns an empty string if credentials fail, no row matches, the
        /// column name is unknown, or any error occurs. A NULL value also comes back empty, because
        /// DBNull converts to an empty string.
        /// </summary>
        public static string GetPropertyFromEllis(string columnName, string PID)
        {
            try
            {
                bool userCredentialsConfirmed = getIxletecScriptCredentials(out string Username, out string Password, out Logger resultLog);

                if (userCredentialsConfirmed)
                {
                    var credentials = new UserCredentials("agency.example", Username, Password);

                    string result = Impersonation.RunAsUser(credentials, LogonType.NewCredentials, () =>
                    {
                        using (var conn = new SqlConnection(GlobalVars.connectionString))
                        {
                            // Open the SqlConnection.
                            conn.Open();
                            using (var command = conn.CreateCommand())
                            {
                                try
                                {
                                    command.CommandText = @"SELECT * FROM PROJECTWISE_PROJECT_PROPERTIES WHERE PID_NBR = @pid;";
                                    command.Parameters.AddWithValue("@pid", PID);

                                    using (var reader = command.ExecuteReader())
                                    {
                                        if (reader.HasRows)
                                        {
                                            // GetOrdinal throws for an unknown column name; the
                                            // inner catch swallows that, and the delegate falls
                                            // through to string.Empty.
                                            int ordinal = reader.GetOrdinal(columnName);
                                            while (reader.Read())
                                            {
                                                
                                                // Returning inside the loop means only the first
                                                // matching row is used.
                                                return reader.GetValue(ordinal).ToString();
                                            }
                                        }
                                    }
                                }
                                catch
                                {

                                }

                            }
                        }
                        // Reached when no row matched or the inner catch swallowed an error.
                        // Failures while impersonating or opening the connection go to the outer
                        // catch instead.
                        return string.Empty;
                    });
                    return result;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception error)
            {
                return "";
            }
        }

        /// <summary>
        /// Finds the EMAIL of the labor-inventory worker whose WORKER_SSN equals the given column
        /// of the ELLIS_PROJECT row for PID. Returns an empty string for every failure or when
        /// nothing matches, just as GetPropertyFromEllis does.
        /// </summary>
        public static string GetEmailFromPID(string columnName, string PID)
        {
            try
            {
                bool userCredentialsConfirmed = getIxletecScriptCredentials(out string Username, out string Password, out Logger resultLog);

                if (userCredentialsConfirmed)
                {
                    var credentials = new UserCredentials("agency.example", Username, Password);

                    string result = Impersonation.RunAsUser(credentials, LogonType.NewCredentials, () =>
                    {
                        using (var conn = new SqlConnection(GlobalVars.connectionString))
                        {
                            // Open the SqlConnection.
                            conn.Open();
                            using (var command = conn.CreateCommand())
                            {
                                try
                                {
                                    // columnName is written into the SQL text twice, in the select
                                    // list and in the join condition, so it has to name a column
                                    // of ELLIS_PROJECT. Only the PID is passed as a parameter.
                                    command.CommandText = $@"SELECT PID_NBR, {columnName}, Two.WORKER_SSN, Two.EMAIL FROM ELLIS_PROJECT as One inner join EIMS_LABOR_INVENTORY as Two on One.{columnName} = Two.WORKER_SSN WHERE One.PID_NBR = @pid;";
                                    command.Parameters.AddWithValue("@pid", PID);

                                    using (var reader = command.ExecuteReader())
                                    {
                                        if (reader.HasRows)
                                        {
                                            int ordinal = reader.GetOrdinal("EMAIL");
                                            while (reader.Read())
                                            {

                                                // Only the first joined row's email is returned.
                                                return reader.GetValue(ordinal).ToString();
                                            }
                                        }
                                    }
                                }
                                catch (Exception error)
                                {

                                }
                            }
                        }
                        return string.Empty;
                    });
                    return result;
                }
                else
                {
                    return "";
                }
            }
            catch (Exception error)
            {
                return "";
            }
        }

        /// <summary>
        /// Collects the emails of up to four role holders on a project. A first query reads four
        /// role-code columns from the ELLIS_PROJECT row for PID. Each non-empty code then becomes a
        /// numbered parameter in an OR filter for a second query against EIMS_LABOR_INVENTORY.
        /// Errors in either query are swallowed, and whatever emails were found so far are
        /// returned, possibly none.
        /// </summary>
        public static List<string> GetEmailsFromPID(string PID)
        {
            List<string> listEmails = new List<string>();

            try
            {
                bool userCredentialsConfirmed = getIxletecScriptCredentials(out string Username, out string Password, out Logger resultLog);

                if (userCredentialsConfirmed)
                {
                    var credentials = new UserCredentials("agency.example", Username, Password);

                    List<string> result = Impersonation.RunAsUser(credentials, LogonType.NewCredentials, () =>
                    {
                        using (var conn = new SqlConnection(GlobalVars.connectionString))
                        {

                            // An empty string means that role has no code; such roles are left out
                            // of the second query.
                            string projMgrCode = "";
                            string rightofwayEngCode = "";
                            string ProjEngCode = "";
                            string AreaEngCode = "";
                            string multiSearch = "";
                            List<string> workerCodes = new List<string>();
                            // Open the SqlConnection.
                            conn.Open();
                            using (var command = conn.CreateCommand())
                            {
                                try
                                {
                                    command.CommandText = @"SELECT PID_NBR, ENV_PROJ_MANAGER, RIGHT_OF_WAY_ENGINEER, PROJECT_ENGINEER, AREA_ENGINEER FROM ELLIS_PROJECT WHERE PID_NBR = @pid;";
                                    command.Parameters.AddWithValue("@pid", PID);

                                    using (var reader = command.ExecuteReader())
                                    {
                                        if (reader.HasRows)
                                        {
                                            int order1 = reader.GetOrdinal("ENV_PROJ_MANAGER");
                                            int order2 = reader.GetOrdinal("RIGHT_OF_WAY_ENGINEER");
                                            int order3 = reader.GetOrdinal("PROJECT_ENGINEER");
                                            int order4 = reader.GetOrdinal("AREA_ENGINEER");
                                            // Only the first matching project row is read. A NULL
                                            // column turns into an empty string and is skipped
                                            // below.
                                            reader.Read();
                                            projMgrCode = reader.GetValue(order1).ToString();
                                            rightofwayEngCode = reader.GetValue(order2).ToString();
                                            ProjEngCode = reader.GetValue(order3).ToString();
                                            AreaEngCode = reader.GetValue(order4).ToString();
                                        }
                                    }
                                }
                                catch (Exception error)
                                {

                                }
                            }

                            multiSearch = "";

                            // Each placeholder is numbered with workerCodes.Count before its code
                            // is added, so placeholder names and list positions line up. For
                            // example, with only a manager and an area engineer the text becomes
                            // "WORKER_SSN = @ssn0 OR WORKER_SSN = @ssn1 OR " and workerCodes holds
                            // those two codes in that order.
                            if (projMgrCode != "")
                            {
                                multiSearch += "WORKER_SSN = @ssn" + workerCodes.Count + " OR ";
                                workerCodes.Add(projMgrCode);
                            }
                            if (rightofwayEngCode != "")
                            {
                                multiSearch += "WORKER_SSN = @ssn" + workerCodes.Count + " OR ";
                                workerCodes.Add(rightofwayEngCode);
                            }
                            if (ProjEngCode != "")
                            {
                                multiSearch += "WORKER_SSN = @ssn" + workerCodes.Count + " OR ";
                                workerCodes.Add(ProjEngCode);
                            }
                            if (AreaEngCode != "")
                            {
                                multiSearch += "WORKER_SSN = @ssn" + workerCodes.Count + " OR ";
                                workerCodes.Add(AreaEngCode);
                            }
                            // This strips the final " OR ": Trim drops the trailing space,
                            // TrimEnd('R') and then TrimEnd('O') remove the word, and the last
                            // Trim drops the space before it.
                            multiSearch = multiSearch.Trim().TrimEnd('R').TrimEnd('O').Trim();

                            // If no role code was found, the filter is empty and the second query
                            // is skipped, leaving the list empty.
                            if (multiSearch != "")
                            {
                                using (var command = conn.CreateCommand())
                                {
                                    try
                                    {
                                        command.CommandText = $@"SELECT WORKER_SSN, EMAIL FROM EIMS_LABOR_INVENTORY WHERE {multiSearch};";
                                        // Parameter @ssn{i} is bound to workerCodes[i], matching
                                        // the numbering used when the filter was built.
                                        for (int i = 0; i < workerCodes.Count; i++)
                                        {
                                            command.Parameters.AddWithValue("@ssn" + i, workerCodes[i]);
                                        }
 
                                        using (var reader = command.ExecuteReader())
                                        {
                                            if (reader.HasRows)
                                            {
                                                int order1 = reader.GetOrdinal("EMAIL");
                                                while (reader.Read())
                                                {

                                                    listEmails.Add(reader.GetValue(order1).ToString());
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception error)
                                    {

                                    }
                                }
                            }


                        }
                        // listEmails is captured from the enclosing method, so the delegate and
                        // the fallback returns all hand back the same list object.
                        return listEmails;
                    });
                    return result;
                }
                return listEmails;
            }
            catch (Exception error)
            {
                return listEmails;
            }
        }

        /// <summary>
        /// Uses the same two-query pattern as GetEmailsFromPID. Here the codes come from every
        /// ELLIS_INHOUSE_DESIGNERS row for PID, so the number of placeholders equals the number of
        /// designer rows.
        /// </summary>
        public static List<string> GetDeisgnerEmailsFromPID(string PID)
        {

            List<string> listEmails = new List<string>();
            try
            {
                bool userCredentialsConfirmed = getIxletecScriptCredentials(out string Username, out string Password, out Logger resultLog);

                if (userCredentialsConfirmed)
                {
                    var credentials = new UserCredentials("agency.example", Username, Password);

                    List<string> result = Impersonation.RunAsUser(credentials, LogonType.NewCredentials, () =>
                    {
                        using (var conn = new SqlConnection(GlobalVars.connectionString))
                        {
                            List<string> listDesignerCodes = new List<string>();
                            string multiSearch = "";
                            // Open the SqlConnection.
                            conn.Open();
                            using (var command = conn.CreateCommand())
                            {
                                try
                                {
                                    command.CommandText = @"SELECT PID_NBR, INHOUSE_DESIGNERS_CD FROM ELLIS_INHOUSE_DESIGNERS WHERE PID_NBR = @pid;";
                                    command.Parameters.AddWithValue("@pid", PID);

                                    using (var reader = command.ExecuteReader())
                                    {
                                        if (reader.HasRows)
                                        {
                                            int order1 = reader.GetOrdinal("INHOUSE_DESIGNERS_CD");
                                            while (reader.Read())
                                            {
                                                listDesignerCodes.Add(reader.GetValue(order1).ToString());
                                            }
                                        }
                                    }
                                }
                                catch (Exception error)
                                {

                                }
                            }

                            multiSearch = "";

                            int designerIndex = 0;
                            // Unlike GetEmailsFromPID, empty codes are not skipped. Every row gets
                            // a placeholder, numbered from 0 in list order so that it matches the
                            // parameter loop below.
                            foreach (var item in listDesignerCodes)
                            {

                                multiSearch += "WORKER_SSN = @ssn" + designerIndex + " OR ";
                                designerIndex++;
                            }

                            // This removes the trailing " OR " in the same way as in
                            // GetEmailsFromPID.
                            multiSearch = multiSearch.Trim().TrimEnd('R').TrimEnd('O').Trim();

                            // No designer rows means an empty filter, so the email query is
                            // skipped.
                            if (multiSearch != "")
                            {
                                using (var command = conn.CreateCommand())
                                {
                                    try
                                    {
                                        command.CommandText = $@"SELECT WORKER_SSN, EMAIL FROM EIMS_LABOR_INVENTORY WHERE {multiSearch};";
                                        for (int i = 0; i < listDesignerCodes.Count; i++)
                                        {
                                            command.Parameters.AddWithValue("@ssn" + i, listDesignerCodes[i]);
                                        }

                                        using (var reader = command.ExecuteReader())
                                        {
                                            if (reader.HasRows)
                                            {
                                                int order1 = reader.GetOrdinal("EMAIL");
                                                while (reader.Read())
                                                {
                                                    listEmails.Add(reader.GetValue(order1).ToString());
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception error)
                                    {

                                    }
                                }
                            }


                        }
                        return listEmails;
                    });
                    return result;
                }
                return listEmails;
            }
            catch (Exception error)
            {
                return listEmails;
            }

        }

     
        /// <summary>
        /// Looks up the current Windows user name, upper-cased, in the AD_USER_ID column of
        /// EIMS_LABOR_INVENTORY and returns the first EMAIL found. Returns an empty string when the
        /// name is empty, credentials cannot be obtained, nothing matches, or any error occurs.
        /// </summary>
        public static string getActiveUserEmail()
        {
            try
            {
                // gets the current user email based on the Windows user name
                string cur_UserName = Environment.UserName.ToUpper();
                // The user name is read before RunAsUser, so the lookup uses the interactive
                // user's name and not the impersonated account's.
                if (cur_UserName != "")
                {
                    bool userCredentialsConfirmed = getIxletecScriptCredentials(out string Username, out string Password, out Logger resultLog);

                    if (userCredentialsConfirmed)
                    {
                        var credentials = new UserCredentials("agency.example", Username, Password);

                        string result = Impersonation.RunAsUser(credentials, LogonType.NewCredentials, () =>
                        {
                            using (var conn = new SqlConnection(GlobalVars.connectionString))
                            {
                                // Open the SqlConnection.
                                conn.Open();
                                using (var command = conn.CreateCommand())
                                {
                                    try
                                    {
                                        command.CommandText = @"SELECT EMAIL, AD_USER_ID FROM EIMS_LABOR_INVENTORY WHERE AD_USER_ID = @userId";
                                        command.Parameters.AddWithValue("@userId", cur_UserName);

                                        using (var reader = command.ExecuteReader())
                                        {
                                            if (reader.HasRows)
                                            {
                                                int ordinal = reader.GetOrdinal("EMAIL");
                                                while (reader.Read())
                                                {
                                                    return reader.GetValue(ordinal).ToString();
                                                }
                                            }
                                        }
                                    }
                                    catch (Exception error)
                                    {
                                    }
                                }
                            }
                            return string.Empty;
                        });
                        return result;
                    }
                    else
                    {
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception error)
            {
                return "";
            }
        }

        /// <summary>
        /// Builds the user list for a project. The email found through PROJECT_MGR_CD is added as
        /// ProjectManager, then the role-holder and designer emails are added as Contributor. Each
        /// of the three lookups fetches the credentials and opens its own connection, so a failure
        /// in one still lets the others contribute.
        /// </summary>
        public static List<connectedUser> GetConnectedUsersFromPID(string PID)
        {
            List<connectedUser> connectedUsers = new List<connectedUser>();
            string projectManagerEmail = GetEmailFromPID("PROJECT_MGR_CD", PID);
            if (projectManagerEmail != "")
            {
                connectedUsers.Add(new connectedUser() { email = projectManagerEmail, role = connectedRoles.ProjectManager });
            }

            List<string> listEmails = GetEmailsFromPID(PID);
            foreach (var email in listEmails)
            {
                connectedUsers.Add(new connectedUser() { email = email, role = connectedRoles.Contributor });
            }
            List<string> listDesignerEmails = GetDeisgnerEmailsFromPID(PID);
            foreach (var email in listDesignerEmails)
            {
                connectedUsers.Add(new connectedUser() { email = email, role = connectedRoles.Contributor });
            }
            // Deduplication keeps the first occurrence of each email, and the manager was added
            // first. A person who is both manager and contributor therefore stays ProjectManager.
            connectedUsers = RemoveDuplicateUsers(connectedUsers);

            return connectedUsers;
        }
        /// <summary>
        /// Extension method that removes every later entry whose email matches an earlier one,
        /// ignoring case, and keeps the first. It changes the passed list in place and returns that
        /// same list. A null email makes ToUpper throw.
        /// </summary>
        public static List<connectedUser> RemoveDuplicateUsers(this List<connectedUser> users)
        {
            // A list with zero or one entry cannot hold duplicates and is returned untouched.
            if (users.Count > 1)
            {
                List<int> SameIndexes = new List<int>();
                List<string> SameIndexesString = new List<string>();
                for (int i = 0; i < users.Count; i++)
                {
                    if (SameIndexesString.Contains(users[i].email.ToUpper()))
                    {
                        // Inserting at the front stores the indexes in descending order, so each
                        // RemoveAt never shifts an index still to be removed. For emails [a, B, A,
                        // b], index 2 is stored, then 3 goes in front of it, giving [3, 2], and
                        // the result is [a, B].
                        SameIndexes.Insert(0,i);
                    }
                    else
                    {
                        SameIndexesString.Add(users[i].email.ToUpper());
                    }
                }
                foreach (var item in SameIndexes)
                {
                    users.RemoveAt(item);
                }
            }
            return users;
        }

        /// <summary>
        /// Turns a district number string into a label. 13 maps to "_Statewide". One-digit numbers
        /// get a leading zero, so "4" gives "District 04", while others are used as they are, so
        /// "11" gives "District 11".
        /// </summary>
        public static string formatDistrict(string districtNbr)
        {
            string returnStr = "";
            // The TryParse result is ignored: text that does not parse leaves dnbr at 0 and yields
            // "District 00".
            int.TryParse(districtNbr, out int dnbr);
            if (dnbr == 13)
            {
                returnStr = @"_Statewide";
            }
            else
            {
                // The length check is on the digits as text, so "-1" has two characters and yields
                // "District -1".
                if (dnbr.ToString().Length < 2)
                {

                    returnStr = @"District 0" + dnbr.ToString();
                }
                else
                {
                    returnStr = @"District " + dnbr.ToString();
                }
            }
            return returnStr;
        }

        /// <summary>
        /// Maps "District 1" through "District 12" to "_D01" through "_D12". Any other input,
        /// including a county name or null, is returned unchanged. Matching is exact and
        /// case-sensitive, so "District 01" or "district 1" passes through as given.
        /// </summary>
        public static string formatCounty(string countyname)
        {
            string returnstr = countyname;
            if (returnstr == "District 1")
            {
                returnstr = @"_D01";
            }
            else if (returnstr == "District 2")
            {
                returnstr = @"_D02";
            }
            else if (returnstr == "District 3")
            {
                returnstr = @"_D03";
            }
            else if (returnstr == "District 4")
            {
                returnstr = @"_D04";
            }
            else if (returnstr == "District 5")
            {
                returnstr = @"_D05";
            }
            else if (returnstr == "District 6")
            {
                returnstr = @"_D06";
            }
            else if (returnstr == "District 7")
            {
                returnstr = @"_D07";
            }
            else if (returnstr == "District 8")
            {
                returnstr = @"_D08";
            }
            else if (returnstr == "District 9")
            {
                returnstr = @"_D09";
            }
            else if (returnstr == "District 10")
            {
                returnstr = @"_D10";
            }
            else if (returnstr == "District 11")
            {
                returnstr = @"_D11";
            }
            else if (returnstr == "District 12")
            {
                returnstr = @"_D12";
            }
            return returnstr;
        }


        public static void getConfigurations(string installConfigLocation, string workspaceLoc, string worksetLoc)
        {
        }

        /// <summary>
        /// Scans a configuration file for a _USTN_CUSTOM_CONFIGURATION assignment and returns its
        /// directory, adding a trailing backslash when it has no separator. Only values that name
        /// an existing directory count, and a later valid line overwrites an earlier one, so the
        /// last valid line wins. Returns an empty string when the file is missing or no line
        /// qualifies.
        /// </summary>
        public static string getCustomConfigPath(string ConfigSetupFullPath)
        {
            string customConfigPath = "";
            if (File.Exists(ConfigSetupFullPath))
            {
                string[] lines = File.ReadAllLines(ConfigSetupFullPath);
                for (int i = 0; i <= lines.Length - 1; i++)
                {
                    if (lines[i].Contains("_USTN_CUSTOM_CONFIGURATION"))
                    {
                        // Trimming first means indented comment lines are skipped too.
                        if (lines[i].Trim().StartsWith("#")) // commented out line of _USTN_CUSTOM_CONFIGURATION
                        {
                            continue;
                        }
                        else
                        {
                            if (lines[i].Trim().StartsWith("_USTN_CUSTOM_CONFIGURATION"))
                            {
                                // Replace removes every occurrence of the name in the line, not
                                // only the leading one. For example, "_USTN_CUSTOM_CONFIGURATION =
                                // C:\Config" becomes "= C:\Config".
                                string customConfig = lines[i].Trim().Replace("_USTN_CUSTOM_CONFIGURATION", "").Trim();
                                // Only =, < or > is accepted as the operator, and Remove(0, 1)
                                // drops just that first character; continuing the example, this
                                // leaves "C:\Config".
                                if (customConfig.StartsWith("=") || customConfig.StartsWith("<") || customConfig.StartsWith(">"))
                                {
                                    customConfig = customConfig.Remove(0, 1).Trim();
                                    // The value is used literally and must already name an
                                    // existing directory to be accepted.
                                    if (Directory.Exists(customConfig))
                                    {
                                        // A value that already ends in either separator is kept as
                                        // is; otherwise a backslash is added, so "C:\Config"
                                        // becomes "C:\Config\".
                                        if (customConfig.EndsWith(@"\") || customConfig.EndsWith(@"/"))
                                        {

                                        }
                                        else
                                        {
                                            customConfig += @"\";

                                        }
                                        customConfigPath = customConfig;
                                    }
                                }
                                else
                                {

                                }
                            }
                            else
                            {

                            }
                        }

                    }
                }
                return customConfigPath;
            }
            else
            {
                return customConfigPath;
            }
        }

        /// <summary>
        /// Lists installed products from a subkey of HKLM, read through the 64-bit registry view.
        /// Each product subkey with a non-empty ConfigurationPath becomes a ConnectPrograms entry,
        /// except products whose display name contains either of the two excluded names. A failing
        /// subkey is skipped on its own, while a failure at the base key ends the scan. The
        /// returned collection is never empty.
        /// </summary>
        public static ObservableCollection<ConnectPrograms> findConnectInstalls()
        {
            ObservableCollection<ConnectPrograms> connectVersions = new ObservableCollection<ConnectPrograms>();

            try
            {
                RegistryKey baseKey = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Registry64);
                // OpenSubKey returns null when the key is absent. GetSubKeyNames then throws, and
                // the outer catch leaves the list empty.
                RegistryKey installedprograms = baseKey.OpenSubKey(@"SOFTWARE\Bentley\Installed_Products");

                foreach (var item in installedprograms.GetSubKeyNames())
                {

                    try
                    {
                        RegistryKey productsubkey = installedprograms.OpenSubKey(item);
                        if (productsubkey != null)
                        {
                            string defaultvalue = "";
                            // A missing ConfigurationPath yields the empty default, which the next
                            // check skips. A value that is not a string makes the cast throw, and
                            // the inner catch skips that product.
                            if (productsubkey.GetValue("ConfigurationPath", defaultvalue) == null)
                            {
                                continue;
                            }
                            if ((string)productsubkey.GetValue("ConfigurationPath", defaultvalue) == "")
                            {
                                continue;
                            }

                            // The other values default to empty strings, so an entry can carry an
                            // empty application path, name or version.
                            string apppath = (string)productsubkey.GetValue("ApplicationPath", "");
                            string productname = (string)productsubkey.GetValue("DisplayProductName", "");
                            string versionnumber = (string)productsubkey.GetValue("Version", "");
                            string configpath = (string)productsubkey.GetValue("ConfigurationPath", "");
                            // Upper-casing the name makes the exclusion case-insensitive.
                            if (productname.ToUpper().Contains("BENTLEY VIEW") || productname.ToUpper().Contains("MICROSTATION POWERDRAFT"))
                            {
                                continue;
                            }
                            else
                            {
                                connectVersions.Add(new ConnectPrograms() { ConfigPath = configpath, apppath = apppath, Name = productname, versionNum = versionnumber });
                            }
                        }
                    }
                    catch { }

                }
            }
            catch (Exception err)
            {
                
            }
            

            // When nothing qualified, a single placeholder with empty paths is added, so code
            // reading ConfigPath from the first entry has to allow for an empty string.
            if (connectVersions.Count > 0)
            {
            }
            else
            {
                connectVersions.Add(new ConnectPrograms() { ConfigPath = "", apppath = "", Name = "No valid Programs Installed", versionNum = "" });
            }
            return connectVersions;
        }


    }
}

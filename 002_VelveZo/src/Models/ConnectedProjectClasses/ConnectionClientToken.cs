/*
 * Obtains service URLs, a default user name and a serialized delegate security token from a
 * connection client API. GetLoginToken keeps the part of a datasource name before the first colon,
 * passes it to a native call that fills in a relying party identifier, and then asks
 * GetWebOrDIToken for a token scoped to that identifier. Every other public method first stores a
 * new client instance in the shared static field and then queries it. Any failure, including an
 * empty result, is caught, written to debug output and returned as an empty string, so callers
 * must treat an empty string as failure.
 */
using System;
using System.IdentityModel.Tokens;
using System.Text;
using System.IO;
using System.Xml;

namespace VelveZo.Models.ConnectedProjectClasses
{
    public class ConnectionClientToken
    {
        [System.Runtime.InteropServices.DllImport("dmscli.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        private static extern bool aaApi_GetRelyingPartyIdentifier(string serverName, ref string relyingPartyIdentifier);

        public static string GetLoginToken(string _datasourceName)
        {
            string token = "";
            // Split keeps only the text before the first colon, so "server:datasource" becomes
            // "server", and a name with no colon passes through whole; a null name throws here,
            // before any catch.
            string cleanDataSource = _datasourceName.Split(':')[0];
            // The native call receives token as an empty string by reference and is expected to
            // overwrite it with the identifier; a false return stops the method before any token
            // is requested.
            bool success = aaApi_GetRelyingPartyIdentifier(cleanDataSource, ref token);
            if (!success)
            {
                System.Diagnostics.Debug.WriteLine("Can't get relying party identifier");
                return string.Empty;
            }
            // Passing true makes the identifier the token's audience and makes the result the
            // decoded XML text rather than base64.
            return GetWebOrDIToken(true, token);
        }

        /// <summary>
        /// These static fields are shared by all calls. Each public method replaces m_connectClient
        /// with a new instance. The token itself is kept per call.
        /// </summary>
        private static ConnectClientAPI_MSIL m_connectClient;
        /// <summary>
        /// Set only by GetWebOrDIToken on each call, and used there as the audience when no relying
        /// party is requested.
        /// </summary>
        private static string m_btsUrl;
        /// <summary>
        /// An empty lookup result is turned into an exception, so an empty URL and a lookup error
        /// end the same way: messages on both debug and console output and an empty return.
        /// </summary>
        public static string GetCONNECTEDContextServiceURL()
        {
            try
            {
                // Gets the ConnectClient Manager
                m_connectClient = new ConnectClientAPI_MSIL();
            }
            catch (Exception ex)
            {
        
                System.Diagnostics.Debug.WriteLine("Can't construct the the ConnectClientAPI");
                System.Diagnostics.Debug.WriteLine(ex.Message);
                Console.WriteLine("Can't construct the the ConnectClientAPI");
                Console.WriteLine(ex.Message);
                return string.Empty ;

            }

            try
            {
                string url = m_connectClient.GetBuddiUrl("CONNECTEDContextService.URL");
                if (string.IsNullOrEmpty(url))
                {
                    throw new Exception("CONNECTEDContextService.URL");
                }

                return url;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Can't get CONNECTED Context Service URL");
                System.Diagnostics.Debug.WriteLine(ex.Message);
                Console.WriteLine("Can't get CONNECTED Context Service URL");
                Console.WriteLine(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Same steps as GetCONNECTEDContextServiceURL but with the RepositoryFederationService.URL
        /// key.
        /// </summary>
        public static string GetProjectShareURL()
        {
            try
            {
                // Gets the ConnectClient Manager
                m_connectClient = new ConnectClientAPI_MSIL();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Can't construct the the ConnectClientAPI");
                System.Diagnostics.Debug.WriteLine(ex.Message);
                Console.WriteLine("Can't construct the the ConnectClientAPI");
                Console.WriteLine(ex.Message);
                return string.Empty;
            }

            try
            {
                string url = m_connectClient.GetBuddiUrl("RepositoryFederationService.URL");
                if (string.IsNullOrEmpty(url))
                {
                    throw new Exception("RepositoryFederationService.URL");
                }

                return url;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Can't get PWDM URL");
                System.Diagnostics.Debug.WriteLine(ex.Message);
                Console.WriteLine("Can't get PWDM URL");
                Console.WriteLine(ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Unlike the two URL getters, this writes its failure messages only to debug output, not
        /// to the console.
        /// </summary>
        public static string GetDefaultConnectionClientUser()
        {
            
            try
            {
                // Gets the ConnectClient Manager
                m_connectClient = new ConnectClientAPI_MSIL();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Can't construct the the ConnectClientAPI");
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return string.Empty;

            }

            try
            {
                string userName = m_connectClient.GetDefaultUsername();
                if (string.IsNullOrEmpty(userName))
                {
                    throw new Exception("Get Default User Name");
                }

                return userName;
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Can't get Default User Name");
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return string.Empty;

            }

        }

        /// <summary>
        /// Runs four stages in order: build the client, fetch BTSSvc.URL, request the token, and
        /// parse it. A failure at any stage returns an empty string. The BTSSvc.URL lookup runs
        /// even when sRelyingParty is used, so if it fails, no token is returned for either choice.
        /// </summary>
        public static string GetWebOrDIToken(bool bUseRelyingParty, string sRelyingParty)
        {
            string serializedToken;
            try
            {
                // Gets the ConnectClient Manager
                m_connectClient = new ConnectClientAPI_MSIL();
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Can't construct the the ConnectClientAPI");
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return string.Empty;

            }
            
            try
            {
                // Overwrites the shared field on every call, so its value always comes from the
                // client built in this call.
                m_btsUrl = m_connectClient.GetBuddiUrl("BTSSvc.URL");
                if (string.IsNullOrEmpty(m_btsUrl))
                {
                    throw new Exception ("Could not retrieve BTSSvc.URL");
                }

            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Can't get PWDM URL");
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return string.Empty;

            }
            try
            {
                
                // When the client is not logged in, no token is requested and the call fails.
                if (m_connectClient.IsLoggedIn())
                {
                    if(bUseRelyingParty)
                    {
                        // sRelyingParty is used here only when bUseRelyingParty is true; otherwise
                        // it is ignored.
                        serializedToken = m_connectClient.GetSerializedDelegateSecurityToken(sRelyingParty);
                        
                    } else
                    {
                        // The BTSSvc.URL fetched above serves as the audience in this branch.
                        serializedToken = m_connectClient.GetSerializedDelegateSecurityToken(m_btsUrl);
                    }
                    
                    if (string.IsNullOrEmpty(serializedToken))
                    {
                        throw new Exception("Could not retrieve token");
                    }
                }
                else
                {
                    throw new Exception("Not logged in");
                }
               
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Can't get token");
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return string.Empty;
            }

            try
            {
                SecurityToken _securityToken = null;


                SecurityTokenHandlerCollection athCollection = SecurityTokenHandlerCollection.CreateDefaultSecurityTokenHandlerCollection();
                // The token arrives as base64: it is decoded to bytes, read as UTF-8 text and
                // wrapped in an XmlReader. Invalid base64 throws a FormatException, which the
                // catch below turns into an empty return.
                using (XmlReader reader = XmlReader.Create(new StringReader(Encoding.UTF8.GetString(Convert.FromBase64String(serializedToken)))))
                {
                    // When no default handler can read the XML, _securityToken stays null and the
                    // check below rejects it.
                    if (athCollection.CanReadToken(reader))
                    {
                        _securityToken = athCollection.ReadToken(reader);
                    }
                }

                // The parsed token is used only as a check that the XML is readable and is not
                // returned, so a token that fails to parse is never handed to the caller.
                if (_securityToken == null)
                {
                    throw new Exception("Could not read SAML");
                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.Debug.WriteLine("Can't read token");
                System.Diagnostics.Debug.WriteLine(ex.Message);
                return string.Empty;
            }

            // With true, for example on the GetLoginToken path, the caller gets the XML text. With
            // false, it gets the base64 string exactly as the client returned it.
            if (bUseRelyingParty)
            {
                return Encoding.UTF8.GetString(Convert.FromBase64String(serializedToken));
            }

            return serializedToken;


        }

        private class SerializedToken
        {
            public string TokenString { get; set; }
            public DateTimeOffset TokenValidTime { get; set; }
        }
    }
}

// Stand-in for the CONNECT sign-in client (ConnectClientAPI_MSIL), a sign-in service that can't be
// had here: nobody is signed in, and every answer is empty.
public class ConnectClientAPI_MSIL
{
    public string GetBuddiUrl(string serviceName) { return ""; }

    public string GetDefaultUsername() { return ""; }

    public bool IsLoggedIn() { return false; }

    public string GetSerializedDelegateSecurityToken(string relyingParty) { return ""; }
}

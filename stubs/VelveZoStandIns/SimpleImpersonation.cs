// Stand-in for the SimpleImpersonation library: a Windows logon under other credentials can't
// happen here, so RunAsUser runs the function as the current user and returns its result.
using System;

namespace SimpleImpersonation
{
    public enum LogonType
    {
        NewCredentials = 9
    }

    public sealed class UserCredentials
    {
        public UserCredentials(string domain, string username, string password)
        {
            Domain = domain;
            Username = username;
            Password = password;
        }

        public string Domain { get; private set; }
        public string Username { get; private set; }
        public string Password { get; private set; }
    }

    public static class Impersonation
    {
        public static T RunAsUser<T>(UserCredentials credentials, LogonType logonType, Func<T> function)
        {
            return function();
        }
    }
}

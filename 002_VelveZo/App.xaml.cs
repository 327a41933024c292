using System;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Windows;

using VelveZo.Globals;

namespace VelveZo
{
    public partial class App : Application
    {
        /// <summary>
        /// Before the window opens: who the user is and the program's version. A user of the
        /// agency's domain is internal, and an internal user named in the admins folder is an
        /// admin.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            string domain = IPGlobalProperties.GetIPGlobalProperties().DomainName;
            GlobalVars.isNORVERIOInteral = domain.Equals(GlobalVars.NorleLorDomainName, StringComparison.OrdinalIgnoreCase);
            GlobalVars.isNORVERIOAdmin = GlobalVars.isNORVERIOInteral && isListedAdmin(Environment.UserName);
            GlobalVars.UserType = !GlobalVars.isNORVERIOInteral ? UserTypes.ExternaltoNorleLor
                : GlobalVars.isNORVERIOAdmin ? UserTypes.NorleLorInternalAdmin : UserTypes.NorleLorInternal;
            GlobalVars.AppVersion = GlobalVars.AppName + "." + new AssemblyInfo().AssemblyVersion;

            base.OnStartup(e);
        }

        private static bool isListedAdmin(string userName)
        {
            try
            {
                return Directory.Exists(GlobalVars.NorleLorAdminsLocation)
                    && Directory.EnumerateFileSystemEntries(GlobalVars.NorleLorAdminsLocation)
                        .Any(x => Path.GetFileNameWithoutExtension(x).Equals(userName, StringComparison.OrdinalIgnoreCase));
            }
            catch (IOException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }
    }
}

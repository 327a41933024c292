using System.Linq;
using System.Windows.Media;
using ODOTPWWrappers;
using VelveZo.Models;

namespace VelveZo.ViewModels
{
    /// <summary>
    /// The Create External dialog: makes a ProjectWise user list for an external member and adds
    /// it to the WorkSet's external members, to be given access when the WorkSet is created or
    /// modified. selMember is the member made.
    /// </summary>
    public class CreateExternalViewModel
    {
        private MainWindowViewModel main;

        /// <summary>
        /// External members are user lists, the only member type the access code handles.
        /// </summary>
        public string[] memberTypes { get; } = { "User List" };
        public string memberName { get; set; } = "";
        public string description { get; set; } = "";
        public External selMember { get; private set; }

        public void setMainWindowViewModel(MainWindowViewModel cur_mainWindowViewModel)
        {
            main = cur_mainWindowViewModel;
        }

        public bool createMember()
        {
            string name = memberName.Trim();
            string failure = null;
            int userListId = -1;
            if (name == "")
            {
                failure = "External member needs a name";
            }
            else if (main.externalList.Any(x => x.memberName.ToUpper() == name.ToUpper()))
            {
                failure = "External member " + name + " is already on the WorkSet";
            }
            else if (!main.isProjectWise || !main.isPWLogedIn)
            {
                failure = "External members are ProjectWise user lists; log into ProjectWise first";
            }
            else if (!PWWrappers.aaApi_CreateUserList(ref userListId, 1, 0, name, description))
            {
                failure = "Failed to create user list " + name + "\n" + PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
            }

            if (failure != null)
            {
                main._log.Add(new Logger { Type = LogTypes.Error, message = failure, BrushColor = Brushes.Red });
                return false;
            }

            selMember = new External
            {
                memberID = userListId,
                memberType = (int)PWConstants.MemberType.UserList,
                memberName = name,
                displayName = name,
                status = externStatus.Add,
                canEditAccess = true
            };
            main.externalList.Add(selMember);
            main._log.Add(new Logger { Type = LogTypes.Message, message = "Created external member " + name, BrushColor = Brushes.White });
            return true;
        }
    }
}

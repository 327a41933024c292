/*
 * Registers a connected project for a work area folder and fills its Project Manager and
 * Contributor roles, and gives an external member a 010-ProjAdmin folder copied from a
 * sub-template under the template work area. Both paths read view-model state: the create/edit
 * mode flag, the connected-project checkbox, the connectedProjectExists flag and the
 * connectedUsers collection. They report each outcome through updateProgressBar rather than a
 * return value. The connected-project path must get an IMS token first, because the creation call
 * and every role assignment carry that token. The admin-folder path either reuses an existing
 * 010-ProjAdmin or copies, renames and secures a new one, and ends in
 * applyexternalAdminFolderPermissions.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows.Media;
using ODOTPWWrappers;
using VelveZo.Globals;
using VelveZo.Models;
using VelveZo.Models.ConnectedProjectClasses;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        //===========================================================================
        //ISSUE 34 - ADD CONNECTED SUPPORT

        void createConnectedProject(int FolderID, string ProjName, string ProjNum)
        {
            // docreate collects the decision made by the nested checks below, and only a true
            // value leads to any remote call.
            bool docreate = false;
            // Creation is attempted only for users who are not external to NorleLor and only when
            // isOHDOTDS is set; in every other case docreate stays false and the method does
            // nothing.
            if (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && GlobalVars.isOHDOTDS)
            {
                //we should create the project
                if (isModeCreate)
                {
                    // In create mode the connectedProjectExists flag is not consulted, so the
                    // checkbox alone decides.
                    if(boolcreateConnectedProject == true)
                    {
                        docreate = true;
                    }
                    else
                    {
                        docreate = false;
                    }
                }
                else
                {
                    // In edit mode a project is made only when connectedProjectExists is false and
                    // the checkbox is ticked, so an existing connected project blocks a second
                    // creation.
                    if(connectedProjectExists == false)
                    {
                        if (boolcreateConnectedProject == true)
                        {
                            docreate = true;
                        }
                        else
                        {
                            docreate = false;
                        }
                    }
                    else
                    {
                        docreate = false;
                    }

                }
            }
            else
            {
                docreate = false;
            }
            // Even with docreate true, an empty connectedUsers collection skips the whole step
            // without any progress message.
            if(docreate == true)
            {
                //Try catch for the whole thing incase we do not have internet connection
                if (connectedUsers.Count > 0)
                {
                    // The try block covers credential lookup, token retrieval, project creation
                    // and both role passes, so an exception in any of them ends the step with a
                    // single error entry.
                    try
                    {
                        //Get Ohio imstoken
                        string url;
                        string credentialValue;
                        Logger newlog;
                        // The url and credential come back through out parameters. On false they
                        // are not used and only a credential error is logged.
                        if (GlobalMethods.getIxletecIMSTokenCredentials(out url, out credentialValue, out newlog))
                        {
                            string ohiotoken;
                            string Message;
                            // Message receives the adapter's explanation and is reused as the out
                            // argument of every later adapter call, so it always holds the text of
                            // the most recent call.
                            ohiotoken = Models.ConnectedProjectClasses.ConnectedProjectAdapter.GetNonFederatedIMSToken(url, credentialValue, "", true, out Message);

                            // A token equal to "" takes the error branch, which appends the
                            // Message from the token request.
                            if(ohiotoken != "")
                            {
                                updateProgressBar(0, "", LogTypes.Message, "Successfully obtained NorleLor IMS Token ", Colors.White);
                                //================1. Create Connected Project

                                Guid newConnectedProjectGuid =  ConnectedProjectAdapter.AddPWConnectedProject(FolderID, ProjName, ProjNum, "East US", ConnectedProjectAdapter.AssetTypes.Roads, ConnectedProjectAdapter.Industries.RoadsAndHighways,
                                            "United States", "East US", "", "", @"https://agency-pw-ws.example/ws", "2.8", "", ohiotoken, true, false, false, out Message);

                                // Guid.Empty is treated as failure, and any other value is the new
                                // project's id that keys both role passes. Region, asset type,
                                // industry, country and endpoint are literals in the call above,
                                // so FolderID, ProjName and ProjNum are the only inputs that
                                // change from call to call.
                                if(newConnectedProjectGuid != Guid.Empty)
                                {
                                    updateProgressBar(0, "", LogTypes.Message, "Created Connected Project  \n  " + Message , Colors.White);

                                    //===============2 Add users to connected project roles
                                    List<connectedUser> usersin = connectedUsers.ToList().RemoveDuplicateUsers();

                                    //Add Project Manager /////////
                                    List<string> emailsforprojectmanager = new List<string>();
                                    // These two lists are cleared and refilled for the Contributor
                                    // pass, so despite their names they hold whichever role is
                                    // being processed. The role name reaches AddUsersToProject
                                    // twice: as a plain string and inside this list.
                                    List<string> projectmanagerrole = new List<string>();
                                    projectmanagerrole.Add("Project Manager");
                                    // usersin is a deduplicated copy made from
                                    // connectedUsers.ToList(). An email is collected only when the
                                    // role is ProjectManager and valid is true, and invalid
                                    // entries are dropped without a message.
                                    foreach(var curUser in usersin)
                                    {
                                        if(curUser.role == connectedRoles.ProjectManager)
                                        {
                                            if(curUser.valid)
                                            {
                                                emailsforprojectmanager.Add(curUser.email);
                                            }
                                        }
                                    }
                                    // With no valid Project Manager a warning is logged, but the
                                    // Contributor pass still runs because the project already
                                    // exists.
                                    if(emailsforprojectmanager.Count > 0)
                                    {
                                        // Success is not tested here, and the outcome shows only
                                        // through Message in the log line that follows.
                                        ConnectedProjectAdapter.AddUsersToProject(newConnectedProjectGuid, emailsforprojectmanager, "Project Manager",
                                            false, false, false, false, "", "", projectmanagerrole, ohiotoken, out Message);
                                        updateProgressBar(0, "", LogTypes.Message, "Adding Project Managers to CONNECTED Project  \n  " + Message, Colors.White);
                                    }
                                    else
                                    {
                                        updateProgressBar(0, "", LogTypes.Warning, "No Users for CONNECTED project have Project Manager Role", Colors.DarkOrange);
                                    }

                                    //Add Contributors /////////////
                                    emailsforprojectmanager.Clear();
                                    // Clearing both lists first keeps Project Manager emails and
                                    // the Project Manager role name out of the Contributor call.
                                    projectmanagerrole.Clear();
                                    projectmanagerrole.Add("Contributor");
                                    // A user whose role is neither ProjectManager nor Contributor
                                    // matches neither loop and is never added to the project.
                                    foreach (var curUser in usersin)
                                    {
                                        if (curUser.role == connectedRoles.Contributor)
                                        {
                                            if (curUser.valid)
                                            {
                                                emailsforprojectmanager.Add(curUser.email);
                                            }
                                        }
                                    }
                                    // Unlike the Project Manager pass, an empty Contributor list
                                    // logs nothing.
                                    if (emailsforprojectmanager.Count > 0)
                                    {
                                        ConnectedProjectAdapter.AddUsersToProject(newConnectedProjectGuid, emailsforprojectmanager, "Contributor",
                                            false, false, false, false, "", "", projectmanagerrole, ohiotoken, out Message);
                                        updateProgressBar(0, "", LogTypes.Message, "Adding Contributors to CONNECTED Project  \n  " + Message, Colors.White);
                                    }

                                }
                                else
                                {
                                    // Message here is the text returned by AddPWConnectedProject,
                                    // and no role assignment is attempted.
                                    updateProgressBar(0, "", LogTypes.Error, " Failed to Create Connected Project  \n  " + Message , Colors.Red);
                                }

                            }
                            else
                            {
                                updateProgressBar(0, "", LogTypes.Error, " Failed to SOLRIMEX IMS token  \n  " + Message , Colors.Red);
                            }
                        }
                        else
                        {
                            // Without credentials no token request is made.
                            updateProgressBar(0, "", LogTypes.Error, " Failed to SOLRIMEX IMS Credentials", Colors.Red);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only ex.Message is logged, and the exception does not propagate to the
                        // caller.
                        updateProgressBar(0,"", LogTypes.Error, "Unknown error accured when creating Connected Project \n" + ex.Message, Colors.Red);
                    }

                }
            }

        }
        private void SetPWWorkAreaConnectionUserSync()
        {
        }


        //Reused for Connected project
        private void addexternalAdminFolder(VelveZo.Models.External curMember, string ProjPath)
        {
            //External ProjAdmin
            int foundFolderID = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(ProjPath);
            // Every lookup in this method treats -1 as not found. The WorkSet folder at ProjPath
            // must exist before anything is created beneath it.
            if (foundFolderID != -1)
            {
                // When 010-ProjAdmin already exists, the else branch at the end only applies
                // permissions, so repeated calls for different members share one folder.
                int projadminID = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(ProjPath + @"\010-ProjAdmin");

                if (projadminID == -1)
                {
                    // The template work area id is read from a numeric setting, and -1 is taken to
                    // mean that no template work area is set.
                    int templateWorkAreaID = ODOTPWWrappers.PWWrappers.aaApi_GetNumericSetting((int)PWConstants.PWNumericSettings.ePWNumericSetting_TemplateWorkArea);
                    if (templateWorkAreaID != -1)
                    {
                        char toChar = '\\';
                        int areSuccessCode;
                        System.Text.StringBuilder locationpath = new System.Text.StringBuilder(1024);

                        // Resolves the template work area id to its name path with '\\' as
                        // separator, writing into a 1024-character buffer whose capacity is passed
                        // alongside it.
                        if (ODOTPWWrappers.PWWrappers.aaApi_GetProjectNamePath2(templateWorkAreaID, false, toChar,
                                locationpath, 1024))
                        {
                            // The sub-template folder is expected directly under the template work
                            // area, for example a template path of Templates\WA gives
                            // Templates\WA\SOLRIMEX_SubTemplate_ProjAdmin.
                            string ProjAdminSubTemplatePath = locationpath.ToString() + @"\SOLRIMEX_SubTemplate_ProjAdmin";

                            int projadminSubTempID = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(
                                ProjAdminSubTemplatePath);

                            // If the sub-template is missing, nothing is copied and the member
                            // gets no permissions either.
                            if (projadminSubTempID != -1)
                            {
                                //Create temp ProjAdmin

                                areSuccessCode = 0;
                                // The copy places the sub-template, under its own name, inside the
                                // WorkSet folder. The same flags (copy folders, copy ACL, force
                                // folder copy) go in both flag arguments, and areSuccessCode is
                                // set to 0 before being passed by reference.
                                if (ODOTPWWrappers.PWWrappers.aaApi_CopyProjectWithHierarchy(
                                        projadminSubTempID,
                                        foundFolderID,
                                        (ODOTPWWrappers.PWConstants.ProjectCopyFlags)(
                                            (uint)ODOTPWWrappers.PWConstants.ProjectCopyFlags.ePWCopyFlag_CopyFolders |
                                            (uint)ODOTPWWrappers.PWConstants.ProjectCopyFlags.ePWCopyFlag_CopyACL |
                                            (uint)
                                            ODOTPWWrappers.PWConstants.ProjectCopyFlags.ePWCopyFlag_ForceFolderCopy),
                                        (ODOTPWWrappers.PWConstants.ProjectCopyFlags)(
                                            (uint)ODOTPWWrappers.PWConstants.ProjectCopyFlags.ePWCopyFlag_CopyFolders |
                                            (uint)ODOTPWWrappers.PWConstants.ProjectCopyFlags.ePWCopyFlag_CopyACL |
                                            (uint)
                                            ODOTPWWrappers.PWConstants.ProjectCopyFlags.ePWCopyFlag_ForceFolderCopy),
                                        (IntPtr)0, (IntPtr)0, ref areSuccessCode))
                                {
                                    updateProgressBar(0, "", LogTypes.Message, "Copied 010-ProjAdmin Template",
                                        Colors.White);

                                    //Rename new folder to 010-ProjAdmin
                                    int newprojamin = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(ProjPath + @"\SOLRIMEX_SubTemplate_ProjAdmin");
                                    // The copy keeps the template's name, so the new folder is
                                    // found under ProjPath by that name before it is renamed.
                                    if (newprojamin != -1)
                                    {
                                        // Only the name argument carries a new value: the three
                                        // numeric fields are -1 and the last argument is null.
                                        if (ODOTPWWrappers.PWWrappers.aaApi_ModifyProject(newprojamin, -1, -1, -1,
                                                "010-ProjAdmin", //change project name
                                                null))
                                        {
                                            // Permissions are applied only after a successful
                                            // rename, using the same newprojamin id that was
                                            // renamed.
                                            updateProgressBar(0, "", LogTypes.Message,
                                                "Renamed copied ProjAdmin Template to 010-ProjAdmin", Colors.White);

                                            //We succesfully renamed the folder to 010-ProjAdmin| Time to apply permissions for 3rd party users
                                            applyexternalAdminFolderPermissions(newprojamin, curMember);


                                        }
                                        else
                                        {
                                            // The last error message and detail are read right
                                            // after the failed rename, before the delete call
                                            // below runs.
                                            string errorcode = ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorMessage() +
                                                               "; " + ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorDetail();
                                            updateProgressBar(0, "", LogTypes.Error,
                                                "Failed to rename SOLRIMEX_SubTemplate_ProjAdmin folder to 010 - ProjAdmin. \n" + errorcode,
                                                Colors.Red);

                                            //Delete SOLRIMEX_SubTemplate_ProjAdmin folder since the name for project clash
                                            if (newprojamin == -1)
                                            {
                                                //nothing to delete
                                            }
                                            else
                                            {
                                                // After a failed rename the copied folder is
                                                // deleted, and the member gets no permissions in
                                                // this case.
                                                if (ODOTPWWrappers.PWWrappers.aaApi_DeleteProjectById(newprojamin) ==
                                                    false)
                                                {
                                                    updateProgressBar(0, "", LogTypes.Error,
                                                        "Failed to delete temp ProjAdem template folder, Please contact your ProjectWise Admin",
                                                        Colors.Red);
                                                }
                                                else
                                                {
                                                    updateProgressBar(0, "", LogTypes.Error,
                                                        "Deleted temp ProjAdmin template folder",
                                                        Colors.White);
                                                }
                                            }
                                        }

                                    }
                                    else
                                    {
                                        //SOLRIMEX_SubTemplate_ProjAdmin Folder not found
                                        updateProgressBar(0, "", LogTypes.Error,
                                            "Failed to find newly created SOLRIMEX_SubTemplate_ProjAdmin folder",
                                            Colors.Red);

                                    }
                                }
                                else
                                {
                                    // The error text is read directly after the failed copy, and
                                    // no rename or permission step follows.
                                    string errorcode = ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorMessage() + "; " +
                                                       ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorDetail();
                                    updateProgressBar(0, "", LogTypes.Error,
                                        "Failed to copy SOLRIMEX_SubTemplate_ProjAdmin folder to " + workSetLocation +
                                        "\n " + errorcode,
                                        Colors.Red);
                                }


                            }
                            else
                            {
                                // Like every failure branch here, this one logs and leaves the
                                // member without an admin folder or permissions.
                                updateProgressBar(0, "", LogTypes.Error,
                                    "Failed to find template for 010-ProjAdmin folder (SOLRIMEX_SubTemplate_ProjAdmin), 010 - ProjAdmin not created",
                                    Colors.Red);
                            }
                        }
                        else
                        {
                            // The path lookup failed, so the sub-template location cannot be built
                            // and no copy is attempted.
                            updateProgressBar(0, "", LogTypes.Error,
                                "Failed to find template WorkArea location, external ProjAdmin folder not created!!",
                                Colors.Red);
                        }




                    }
                    else
                    {
                        // With no template work area set, the method stops here without creating
                        // 010-ProjAdmin.
                        updateProgressBar(0, "", LogTypes.Error,
                            "Template WorkArea location not specified, external ProjAdmin folder not created!!!!",
                            Colors.Red);
                    }
                }
                else
                {
                    //External ProjAdmin already exists, we will just add permissions
                    applyexternalAdminFolderPermissions(projadminID, curMember);
                }


            }
            else
            {
                // A missing WorkSet ends the method with only this error entry.
                updateProgressBar(0, "", LogTypes.Error, "Failed to find workset folder, " + ProjPath + ", external ProjAdmin folder not created!!!!",
                    Colors.Red);
            }

        }


        /// <summary>
        /// Grants curMember access to the given folder through addAccessList, and a null member is
        /// ignored. The folder id is not checked here, and both callers pass only an id they have
        /// already compared with -1.
        /// </summary>
        private void applyexternalAdminFolderPermissions(int adminFolderID, VelveZo.Models.External curMember)
        {
            // The member's list gets the rights the WorkSet's own list gets (assignedAccessList):
            // 4 on the folder, 22 on its documents. An entry it already holds is kept as it is.
            if (curMember != null)
            {
                // memberID identifies the member whose entry addAccessList adds, and
                // SubItemAccessFlags.None passes no sub-item flags.
                addAccessList(adminFolderID, curMember.memberID, 4, 22, PWConstants.SubItemAccessFlags.None);
            }
        }



    }
}

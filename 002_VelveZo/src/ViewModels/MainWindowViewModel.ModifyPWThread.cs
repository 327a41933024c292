/*
 * Adds folders to an existing workset through PWWrappers. It can add extra survey folders and
 * extra engineering folders, and it adds bridge, culvert and wall folders under an engineering
 * folder's Structures folder. ModifyPWThread first makes a PW session current, then picks a
 * template work area and finds the five SOLRIMEX_SubTemplate child folders in it by name. Each
 * folder entry with allowdelete set is copied from its sub-template, found again by the
 * sub-template's name, and renamed to its folderName, so each rename must finish before the next
 * copy of that template. Survey folders also get a copied survey master workbook. For non-external
 * users with isOHDOTDS set, external permissions are applied afterwards and a connected project
 * may be created. Failures inside the folder loops are logged through updateProgressBar and the
 * loop moves on to the next entry.
 */
using ODOTPWWrappers;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Does the whole workset update in one call and reports only through updateProgressBar,
        /// catching every exception itself. It reads view-model state set elsewhere: SurveyFolders
        /// and EngFolders hold the entries, and TemplateSources with
        /// selectedworkSetTemplateSourceIndex names the template source. modPIDLocation and
        /// workSpaceLocation must end with a backslash, because folder names are appended to them
        /// directly. For example, modPIDLocation "P\" and folder "S1" give "P\S1".
        /// </summary>
        internal void ModifyPWThread(string e)
        {
            // Filled through ref by every aaApi_CopyProjectWithHierarchy call in the method. The
            // same variable is shared by all copies, so after any copy it holds only the result of
            // that copy.
            int newCopyProjectID = 0;
            try
            {
                // Built from aaApi_GetLastErrorMessage and aaApi_GetLastErrorDetail joined with ";
                // ". It is read right after the failing call, so it describes that call. Each
                // failure branch overwrites it, so no text carries over from an earlier failure.
                string errormessage = "";
                // Stays false unless a PW session is made current. While it is false, nothing is
                // copied, renamed or permissioned, and only the session error at the end is
                // logged.
                bool passwordLogin = false;
                // There are two session paths. Users whose UserType is not ExternaltoNorleLor and
                // who have isOHDOTDS set work under the session opened by silentAdminPWLogin, so
                // every copy, rename and permission call below runs in that session. All other
                // users keep currentSesion. The same two-part condition is tested again before
                // each permission step further down.
                if (Globals.GlobalVars.UserType != Globals.UserTypes.ExternaltoNorleLor && Globals.GlobalVars.isOHDOTDS)//Int user and DS
                {
                    // The stored admin session pointer is read and made current only when this
                    // returns true. A false result leaves passwordLogin false, and the whole
                    // update is skipped.
                    bool returnValue = silentAdminPWLogin();
                    if (returnValue)
                    {

                        // Convert.ToUInt32 throws if the stored pointer value does not fit an
                        // unsigned 32-bit integer. The catch at the bottom logs that as an unknown
                        // error, and nothing is created.
                        passwordLogin = PWWrappers.aaApi_SetCurrentSession(Convert.ToUInt32(Globals.GlobalVars.SOLRIMEXAdminSessionPointer));//Set the current PW session as the one we just use to log in to our admin account.
                    }
                    else
                    {
                        // A failed admin login cannot fall back to currentSesion. For this user
                        // type the run stops at the session check below.
                        passwordLogin = false;
                    }
                }
                else
                {
                    // Non-admin path. Only the result of making currentSesion current decides
                    // whether the rest runs.
                    passwordLogin = PWWrappers.aaApi_SetCurrentSession(currentSesion);
                }

                // Everything below needs a current session. On failure, the matching else branch
                // at the end logs a session error, and no folder has been touched at that point.
                if(passwordLogin)
                {
                    // Calls in this method come in two shapes. One is a status text between 0 and
                    // 0 with an empty last string. The other is an empty status with a LogTypes
                    // value, a message and a color: white for progress, red for errors.
                    updateProgressBar(0, "Updating WorkSet...",0, "");

                    //See if there are any folders in workspace\standards\worksettemplates, if so use that as template for all other projects
                    string activeFolder = "";
                    // activeFolder is used only to name the survey master copy and, at the end,
                    // the connected project. It is WorkSetName when isNonPID is set, and PID
                    // otherwise. For example, activeFolder "ABC" gives a master named
                    // "ABC_SurveyMaster.xlsm".
                    if (isNonPID)
                    {
                        activeFolder = WorkSetName;
                    }
                    else
                    {
                        activeFolder = PID;
                    }
                    // The code treats -1 as "not found" throughout. Every ID here starts at -1 and
                    // is tested against -1 before use, so a missing folder or template only skips
                    // the work that needs it.
                    int templateWorkAreaID = -1;
                    // Looked up before the source choice because every source can fall back to it.
                    // With workSpaceLocation "W\" the path is "W\Standards\WorksetTemplates".
                    int standardTemplateID = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Standards\\WorksetTemplates");
                    // The selected TemplateSources entry is compared with each enum name by
                    // upper-casing both sides, so "localtemplate" matches LocalTemplate. A value
                    // that matches none of the three leaves templateWorkAreaID at -1, which the
                    // check below replaces with the standard template. An index outside
                    // TemplateSources throws and is logged by the catch.
                    if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == Models.worksetTemplateSources.LocalTemplate.ToString().ToUpper())
                    {
                        // Optional folder under the Local part of workSpaceLocation. If the lookup
                        // gives -1, the standard template is used instead.
                        templateWorkAreaID = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Local\\WorkSetTemplates");
                        if (templateWorkAreaID == -1)//Local templates are optional so if none then use the standard templates
                        {
                            templateWorkAreaID = standardTemplateID;
                        }
                    }
                    else if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == Models.worksetTemplateSources.WorkAreaTemplate.ToString().ToUpper())
                    {
                        // The numeric PJP_TemplateUrl setting is taken directly as the template
                        // folder ID. A -1 result falls back to standardTemplateID, just as for the
                        // local source.
                        templateWorkAreaID = PWWrappers.aaApi_GetNumericSetting(PWConstants.ProjectProperties.PJP_TemplateUrl);
                        if (templateWorkAreaID == -1){
                            templateWorkAreaID = standardTemplateID;
                        }

                    }
                    else if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == Models.worksetTemplateSources.StandardTemplate.ToString().ToUpper())
                    {
                        // The Standard source needs no lookup of its own, because the standard
                        // folder ID was already fetched above.
                        templateWorkAreaID = standardTemplateID;
                    }
                    // Covers a source string that matched no branch. After this step
                    // templateWorkAreaID is -1 only if standardTemplateID is -1 too. For example,
                    // Local chosen, local folder missing and standard folder missing gives -1, and
                    // the update stops with a "not specified" log.
                    if (templateWorkAreaID == -1)
                    {
                        templateWorkAreaID = standardTemplateID;
                    }
                    // With no template folder at all, no sub-template IDs are looked up and
                    // nothing is created.
                    if (templateWorkAreaID != -1)
                    {
                        //Find the ids of the template subfolders
                        int workSetFolderID = -1;
                        // Each sub-template ID stays -1 unless the template folder has a child
                        // with the matching name. A -1 later skips only the folders of that kind,
                        // with one error log per skipped entry.
                        int bridgeTemplateID = -1;
                        int cvtTemplateID = -1;
                        int wallTemplateID = -1;
                        int engTemplateID = -1;
                        int surveyTemplateID = -1;
                        // workSetFolderID and rootPIDID both come from modPIDLocation.
                        // workSetFolderID is only tested against -1, while rootPIDID is the parent
                        // of each new survey and engineering folder.
                        workSetFolderID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation);
                        // Returns how many child folders were selected, and the loop reads them by
                        // index 0 to count-1. The reads happen before any other select call in
                        // this method, so the indexes refer to these children. A count of 0 or
                        // less skips all creation and logs a template-location error.
                        int childProjectsCount = PWWrappers.aaApi_SelectChildProjects(templateWorkAreaID);
                        if (childProjectsCount > 0) //if there were any projects they should have been loaded into global variable 
                        {
                            for (int i = 0; i <= childProjectsCount - 1; i++)
                            {
                                // Template child folders are matched by name without regard to
                                // case. For example, "solrimex_subtemplate_bridge" matches the
                                // bridge template. If two children match the same name, the later
                                // one wins.
                                string templateProjectName = PWWrappers.aaApi_GetProjectStringProperty(PWConstants.ProjectProperties.PJP_Name, i);
                                // The child's project ID is what the copy calls below take as
                                // their source.
                                int globalProjectID = PWWrappers.aaApi_GetProjectNumericProperty(PWConstants.ProjectProperties.PJP_ProjectID, i);
                                if (templateProjectName.ToUpper()== "SOLRIMEX_SubTemplate_Bridge".ToUpper())
                                {
                                    // Children whose names match none of the five sub-template
                                    // names are ignored, so the template folder may hold other
                                    // folders.
                                    bridgeTemplateID = globalProjectID;
                                }
                                else if (templateProjectName.ToUpper() == "SOLRIMEX_SubTemplate_Culvert".ToUpper())
                                {
                                    cvtTemplateID = globalProjectID;
                                }
                                else if (templateProjectName.ToUpper() == "SOLRIMEX_SubTemplate_Wall".ToUpper())
                                {
                                    wallTemplateID = globalProjectID;
                                }
                                else if (templateProjectName.ToUpper() == "SOLRIMEX_SubTemplate_Engineering".ToUpper())
                                {
                                    engTemplateID = globalProjectID;
                                }
                                else if (templateProjectName.ToUpper() == "SOLRIMEX_SubTemplate_Survey".ToUpper())
                                {
                                    surveyTemplateID = globalProjectID;
                                }
                                
                            }
                            // If the workset folder itself cannot be found, nothing is created and
                            // a template-location error is logged.
                            if (workSetFolderID != -1)
                            {

                                // Parent for every survey and engineering folder copy. A -1 here
                                // stops creation with a "workset folder" error, before any folder
                                // loop runs.
                                int rootPIDID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation);
                                if (rootPIDID != -1)
                                {
                                    // Shared result flag. Each copy, rename, document copy and
                                    // permission call overwrites it, and each branch tests it
                                    // right after the call that set it.
                                    bool opstatus = false;
                                    // Survey entries are all handled before any engineering entry.
                                    // An entry with allowdelete set goes through copy, look-up,
                                    // rename and then the survey master step, and each step runs
                                    // only if the one before it succeeded. An entry without
                                    // allowdelete is treated as already existing and is left
                                    // alone.
                                    foreach (var surveyfolder in SurveyFolders)
                                    {
                                        if (surveyfolder.allowdelete)
                                        {
                                            // Without a Survey sub-template, this entry only gets
                                            // an error log and the loop moves to the next entry.
                                            if (surveyTemplateID != -1)
                                            {
                                                // Status line shown while this entry is processed.
                                                updateProgressBar(0, "Creating additional survey folder, " + surveyfolder.folderName, 0, "");
                                                // The copy lands under the workset with the
                                                // template's own name, SOLRIMEX_SubTemplate_Survey.
                                                // It is renamed just below. The rename has to finish
                                                // before the next copy, because the next one is
                                                // found by that same name. If an earlier rename
                                                // failed, the folder still carrying that name would
                                                // be the one found.
                                                opstatus = PWWrappers.aaApi_CopyProjectWithHierarchy(surveyTemplateID, rootPIDID, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, IntPtr.Zero, IntPtr.Zero, ref newCopyProjectID);
                                                // A failed copy logs the PW error, and there is
                                                // nothing to look up or rename.
                                                if (opstatus)
                                                {
                                                    // For example, with modPIDLocation "P\" the copy is
                                                    // looked up at "P\SOLRIMEX_SubTemplate_Survey".
                                                    int newSurveyTemplateID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + "SOLRIMEX_SubTemplate_Survey");
                                                    if (newSurveyTemplateID != -1)
                                                    {
                                                        // Logged before the rename, so the log shows the
                                                        // copy succeeded even if the rename then fails.
                                                        updateProgressBar(0, "", Models.LogTypes.Message, "Finished copying additional survey folder for " + surveyfolder.folderName, Colors.White);
                                                        // The new ID is recorded and the survey master step
                                                        // runs only after this rename succeeds. If it fails,
                                                        // the folder keeps the template name and the log
                                                        // asks for a manual rename and master file.
                                                        opstatus = PWWrappers.aaApi_ModifyProject(newSurveyTemplateID, -1, -1, -1, surveyfolder.folderName, null);
                                                        if (opstatus)
                                                        {
                                                            updateProgressBar(0, "", Models.LogTypes.Message, "Renamed additional survey folder to " + surveyfolder.folderName, Colors.White);
                                                            // PWFolderID is set only on entries created in this
                                                            // run, and only after a successful rename.
                                                            surveyfolder.PWFolderID = newSurveyTemplateID;

                                                            // The master goes into SurveyData\Reports inside the
                                                            // renamed folder, so this path uses folderName, for
                                                            // example "P\S1\SurveyData\Reports". If that folder
                                                            // is missing, the master step is skipped. Because
                                                            // the permission calls sit inside this branch, this
                                                            // survey folder then gets no external permissions
                                                            // either.
                                                            int surveyDataPID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + surveyfolder.folderName + "\\SurveyData\\Reports");
                                                            if (surveyDataPID != -1)
                                                            {
                                                                // This status update happens before the template
                                                                // file is searched for, so it shows even when the
                                                                // master is later not found.
                                                                updateProgressBar(0, "Adding Survey master to " + surveyfolder.folderName, 0, "");

                                                                //find the temmplate surveyfile in the Standards\Survey Files folder
                                                                int surveyTemplateFilesPID = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Standards\\Survey Files");
                                                                // Stays -1 unless the search finds the master.
                                                                // foundFile decides whether the copy runs.
                                                                int fileTemplateId = -1;
                                                                if (surveyTemplateFilesPID != -1)
                                                                {
                                                                    // Selects the documents of Standards\Survey Files,
                                                                    // which the loop then reads by index. The comparison
                                                                    // upper-cases both sides, so
                                                                    // "xxxxxx_surveymaster.xlsm" matches too. The loop
                                                                    // stops at the first match, so if several documents
                                                                    // share that description the earliest one is used.
                                                                    int SurveyFilesCount = PWWrappers.aaApi_SelectDocumentsByProjectId(surveyTemplateFilesPID);
                                                                    // Set only by a match. With zero documents it stays
                                                                    // false, and a "failed to find template" error is
                                                                    // logged.
                                                                    bool foundFile = false;
                                                                    if (SurveyFilesCount > 0) //if there were any files in the project they should have been loaded into global variable 
                                                                    {

                                                                        for (int j = 0; j <= SurveyFilesCount - 1; j++)//look for the survey master by its description
                                                                        {
                                                                            String tempFileName = PWWrappers.aaApi_GetDocumentStringProperty(PWConstants.DocumentProperties.PWP_Description, j);
                                                                            int tempFileId = PWWrappers.aaApi_GetDocumentNumericProperty(PWConstants.ProjectProperties.PJP_ProjectID, j);
                                                                            if (tempFileName.ToUpper() == "XXXXXX_SurveyMaster.xlsm".ToUpper())
                                                                            {
                                                                                foundFile = true;
                                                                                fileTemplateId = tempFileId;
                                                                                break;//found what we need
                                                                            }
                                                                        }
                                                                    }
                                                                    // A missing master only skips the document copy. The
                                                                    // permission step below still runs for this folder.
                                                                    if (foundFile)
                                                                    {
                                                                        int newDESID = -1;
                                                                        // Copies the master from Standards\Survey Files into
                                                                        // the Reports folder with AADCP_REGENERATE_NUMBERS
                                                                        // as the only flag. The same activeFolder-based
                                                                        // string is passed twice, so with activeFolder "ABC"
                                                                        // both are "ABC_SurveyMaster.xlsm".
                                                                        opstatus = PWWrappers.aaApi_CopyDocument(surveyTemplateFilesPID, fileTemplateId, surveyDataPID,
                                                                      ref (newDESID), null, activeFolder + "_SurveyMaster.xlsm", activeFolder + "_SurveyMaster.xlsm", null,
                                                                      PWConstants.DocumentCopyFlags.AADCP_REGENERATE_NUMBERS);
                                                                        // A failed document copy is logged with the PW error
                                                                        // text, and the folder stays without a master.
                                                                        if (opstatus)
                                                                        {
                                                                            updateProgressBar(0, "", Models.LogTypes.Message, "Added Survey Master to " + surveyfolder.folderName, Colors.White);
                                                                        }
                                                                        else
                                                                        {
                                                                            // Read right after the failed document copy, so the
                                                                            // error text describes it.
                                                                            errormessage= PWWrappers.aaApi_GetLastErrorMessage() +"; " +PWWrappers.aaApi_GetLastErrorDetail();
                                                                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to copy survey master file!!!. Survey Master not added to " + surveyfolder.folderName + "\n" + errormessage, Colors.Red);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template Survey Master File!!!. Survey Master not added to " + surveyfolder.folderName, Colors.Red);
                                                                    }
                                                                    // Runs whether or not the master copy succeeded, but
                                                                    // only when both the Survey Files folder and the
                                                                    // Reports folder were found. It uses the new
                                                                    // folder's ID and the entry's selMember.
                                                                    // addexternalAdminFolder follows once per created
                                                                    // survey folder, so a member on several folders is
                                                                    // passed several times.
                                                                    if (Globals.GlobalVars.UserType != Globals.UserTypes.ExternaltoNorleLor && Globals.GlobalVars.isOHDOTDS)//Int user and DS
                                                                    {
                                                                        opstatus = applyexternalSurvPermissions(newSurveyTemplateID, surveyfolder.folderName,surveyfolder.selMember);
                                                                        // Called even if applyexternalSurvPermissions
                                                                        // returned false, because opstatus is not tested
                                                                        // here.
                                                                        addexternalAdminFolder(surveyfolder.selMember, modPIDLocation);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    // Without the Survey Files folder, neither the
                                                                    // master nor the permissions are added to this
                                                                    // survey folder.
                                                                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template Survey Master File (missing Survey Files folder)!!!. Survey Master not added to " + surveyfolder.folderName, Colors.Red);
                                                                }
                                                                
                                                                
                                                            }
                                                            else
                                                            {
                                                                // Reached when the renamed folder has no
                                                                // SurveyData\Reports child. The folder itself stays
                                                                // created and renamed.
                                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find Reports folder inside newly created " + surveyfolder.folderName +" folder, Survey Master not added to " + surveyfolder.folderName, Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            errormessage= PWWrappers.aaApi_GetLastErrorMessage() +"; " +PWWrappers.aaApi_GetLastErrorDetail();
                                                            // The rename failed, so the copy keeps the name
                                                            // SOLRIMEX_SubTemplate_Survey and no ID is recorded.
                                                            // A later survey entry's look-up by that name would
                                                            // find this folder.
                                                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to rename SOLRIMEX_SubTemplate_Survey folder to "  +surveyfolder.folderName + ", Please name  this manually and add survey master file \n" + errormessage, Colors.Red);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The copy reported success but could not be found
                                                        // under the template name, so nothing is renamed.
                                                        updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find newly created "  + surveyfolder.folderName + " folder, Survey Master not added to " + surveyfolder.folderName, Colors.Red);
                                                    }
                                                }
                                                else
                                                {
                                                    // Read right after the failed folder copy.
                                                    errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to copy SOLRIMEX_SubTemplate_Survey folder to " + surveyfolder.folderName + "\n " + errormessage, Colors.Red);
                                                }
                                            }
                                            else
                                            {
                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template Survey Master File!!!. Survey Master not added to " + surveyfolder.folderName, Colors.Red);
                                            }
                                        }
                                        else
                                        {
                                            //folder already exists, so nothing to do
                                        }
                                    }
                                    // Engineering entries use the same copy, find and rename
                                    // sequence at the workset root, and then add structure folders
                                    // under each one's Structures folder. Unlike survey entries,
                                    // entries without allowdelete are not skipped. The else branch
                                    // further down treats them as existing folders that may still
                                    // need new structure subfolders.
                                    foreach (var engfolder in EngFolders)
                                    {
                                        if (engfolder.allowdelete)
                                        {
                                            // A missing Engineering sub-template skips the whole
                                            // entry, including all of its structure subfolders.
                                            if (engTemplateID != -1)
                                            {
                                                // Status line shown while this entry is processed.
                                                updateProgressBar(0, "Creating additional engineering folder, " + engfolder.folderName, 0, "");
                                                // The copy arrives as
                                                // SOLRIMEX_SubTemplate_Engineering directly under the
                                                // workset, and the rename must finish before the
                                                // next copy.
                                                opstatus = PWWrappers.aaApi_CopyProjectWithHierarchy(engTemplateID, rootPIDID, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, IntPtr.Zero, IntPtr.Zero, ref newCopyProjectID);
                                                if (opstatus)
                                                {
                                                    // Found by the template's name directly under
                                                    // modPIDLocation, the same way as the survey copy.
                                                    int newEngTemplateID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + "SOLRIMEX_SubTemplate_Engineering");
                                                    if (newEngTemplateID != -1)
                                                    {
                                                        // Logged before the rename, so a rename failure
                                                        // appears after this success message.
                                                        updateProgressBar(0, "", Models.LogTypes.Message, "Finished copying additional Engineering folder for " + engfolder.folderName, Colors.White);
                                                        // A failed rename leaves the copy under the template
                                                        // name. It also skips the structure subfolders and
                                                        // the permission calls for this entry.
                                                        opstatus = PWWrappers.aaApi_ModifyProject(newEngTemplateID, -1, -1, -1, engfolder.folderName, null);
                                                        if (opstatus)
                                                        {
                                                            updateProgressBar(0, "", Models.LogTypes.Message, "Renamed additional Engineering folder to " + engfolder.folderName, Colors.White);
                                                            // Recorded before the Structures look-up, so the ID
                                                            // is kept even when no structure subfolder can be
                                                            // added.
                                                            engfolder.PWFolderID = newEngTemplateID;
                                                            // Structure folders go under the renamed folder's
                                                            // Structures child, for example "P\E1\Structures".
                                                            // This path exists under that name only because the
                                                            // rename above has finished.
                                                            int structurePID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + engfolder.folderName + "\\Structures");
                                                            if (structurePID != -1)
                                                            {
                                                                // Each subfolder with allowdelete is created from
                                                                // the bridge, culvert or wall sub-template matching
                                                                // its structType. Any other structType is passed
                                                                // over without a log. All three kinds copy into
                                                                // structurePID, look the copy up by template name
                                                                // inside Structures, and then rename it. Within one
                                                                // Structures folder, each rename must therefore
                                                                // finish before the next copy of the same kind.
                                                                foreach (var sfolder in engfolder.subfolders)
                                                                {
                                                                    if (sfolder.allowdelete)
                                                                    {
                                                                        //copy bridge template to the new structures folder
                                                                        if (sfolder.structType == Models.structureTypes.Bridge)
                                                                        {
                                                                            // Without a Bridge sub-template, each bridge entry
                                                                            // only gets an error log. Culvert and wall entries
                                                                            // are unaffected.
                                                                            if (bridgeTemplateID != -1)
                                                                            {
                                                                                updateProgressBar(0, "Creating bridge folder, " + sfolder.folderName + " in " + engfolder.folderName, 0, "");
                                                                                // Every copy call in this method passes the same
                                                                                // three flags for both flag arguments and zero
                                                                                // pointers for the last two.
                                                                                opstatus = PWWrappers.aaApi_CopyProjectWithHierarchy(bridgeTemplateID, structurePID, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, IntPtr.Zero, IntPtr.Zero, ref newCopyProjectID);
                                                                                if (opstatus)
                                                                                {


                                                                                    updateProgressBar(0, "", Models.LogTypes.Message, "Finished copying Bridge template for " + engfolder.folderName + "\\Structures\\" + sfolder.folderName, Colors.White);
                                                                                    // The path goes through the renamed engineering
                                                                                    // folder. For example, with engineering folder "X"
                                                                                    // and a bridge, the lookup is modPIDLocation +
                                                                                    // "X\Structures\SOLRIMEX_SubTemplate_Bridge".
                                                                                    int newBridgeTemplateID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + engfolder.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Bridge");
                                                                                    // A failed look-up or rename leaves the subfolder
                                                                                    // under the template name. Only the log reports it,
                                                                                    // and the loop carries on with the next subfolder.
                                                                                    if (newBridgeTemplateID != -1)
                                                                                    {
                                                                                        // Renames the bridge copy to the subfolder's own
                                                                                        // folderName, so the next bridge copy into this
                                                                                        // Structures folder can be found by the template
                                                                                        // name.
                                                                                        opstatus = PWWrappers.aaApi_ModifyProject(newBridgeTemplateID, -1, -1, -1, sfolder.folderName, null);
                                                                                        if (opstatus)
                                                                                        {
                                                                                            updateProgressBar(0, "", Models.LogTypes.Message, "Renamed Bridge folder template to" + sfolder.folderName, Colors.White);

                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Read right after the failed rename.
                                                                                            errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to rename SOLRIMEX_SubTemplate_Bridge folder to " + sfolder.folderName + ", Please name this manually \n" + errormessage, Colors.Red);
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find newly created " + sfolder.folderName + " folder", Colors.Red);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Read right after the failed bridge copy. Nothing
                                                                                    // was added to Structures for this subfolder.
                                                                                    errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to copy SOLRIMEX_SubTemplate_Bridge folder to " + engfolder.folderName + "\\Structures\\\n " + errormessage, Colors.Red);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template Bridge folder. Bridge  " + sfolder.folderName + "  not added to " + engfolder.folderName + "\\Structures\\", Colors.Red);
                                                                            }

                                                                        }
                                                                        //copy culvert template to the new structures folder
                                                                        else if (sfolder.structType == Models.structureTypes.Culvert)
                                                                        {
                                                                            // Culvert entries follow the bridge steps with the
                                                                            // Culvert sub-template. A missing sub-template only
                                                                            // logs an error for each culvert entry.
                                                                            if (cvtTemplateID != -1)
                                                                            {
                                                                                updateProgressBar(0, "Creating culvert folder, " + sfolder.folderName + " in " + engfolder.folderName, 0, "");
                                                                                opstatus = PWWrappers.aaApi_CopyProjectWithHierarchy(cvtTemplateID, structurePID, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, IntPtr.Zero, IntPtr.Zero, ref newCopyProjectID);
                                                                                if (opstatus)
                                                                                {


                                                                                    updateProgressBar(0, "", Models.LogTypes.Message, "Finished copying culvert template for " + engfolder.folderName + "\\Structures\\" + sfolder.folderName, Colors.White);
                                                                                    // For example, engineering folder "E1" gives
                                                                                    // "P\E1\Structures\SOLRIMEX_SubTemplate_Culvert".
                                                                                    int newCvtTemplateID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + engfolder.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Culvert");
                                                                                    if (newCvtTemplateID != -1)
                                                                                    {
                                                                                        // This rename must finish before the next culvert
                                                                                        // copy into the same Structures folder, which is
                                                                                        // looked up by the same template name.
                                                                                        opstatus = PWWrappers.aaApi_ModifyProject(newCvtTemplateID, -1, -1, -1, sfolder.folderName, null);
                                                                                        if (opstatus)
                                                                                        {
                                                                                            updateProgressBar(0, "", Models.LogTypes.Message, "Renamed Culvert folder template to" + sfolder.folderName, Colors.White);

                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to rename SOLRIMEX_SubTemplate_Culvert folder to " + sfolder.folderName + ", Please name this manually \n" + errormessage, Colors.Red);
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find newly created " + sfolder.folderName + " folder", Colors.Red);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Read right after the failed culvert copy.
                                                                                    errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to copy SOLRIMEX_SubTemplate_Culvert folder to " + engfolder.folderName + "\\Structures\\\n " + errormessage, Colors.Red);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template Culvert folder. Culvert " + sfolder.folderName + " not added to " + engfolder.folderName + "\\Structures\\", Colors.Red);
                                                                            }

                                                                        }
                                                                        else if (sfolder.structType == Models.structureTypes.Wall)
                                                                        {
                                                                            // Wall entries follow the same steps with the Wall
                                                                            // sub-template.
                                                                            if (wallTemplateID != -1)
                                                                            {
                                                                                updateProgressBar(0, "Creating wall folder, " + sfolder.folderName + " in " + engfolder.folderName, 0, "");
                                                                                opstatus = PWWrappers.aaApi_CopyProjectWithHierarchy(wallTemplateID, structurePID, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, IntPtr.Zero, IntPtr.Zero, ref newCopyProjectID);
                                                                                if (opstatus)
                                                                                {
                                                                                    updateProgressBar(0, "", Models.LogTypes.Message, "Finished copying Wall template for " + engfolder.folderName + "\\Structures\\" + sfolder.folderName, Colors.White);
                                                                                    // For example, engineering folder "E1" gives
                                                                                    // "P\E1\Structures\SOLRIMEX_SubTemplate_Wall".
                                                                                    int newWallTemplateID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + engfolder.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Wall");
                                                                                    if (newWallTemplateID != -1)
                                                                                    {
                                                                                        // This rename must finish before the next wall copy
                                                                                        // into the same Structures folder.
                                                                                        opstatus = PWWrappers.aaApi_ModifyProject(newWallTemplateID, -1, -1, -1, sfolder.folderName, null);
                                                                                        if (opstatus)
                                                                                        {
                                                                                            updateProgressBar(0, "", Models.LogTypes.Message, "Renamed Wall folder template to" + sfolder.folderName, Colors.White);

                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to rename SOLRIMEX_SubTemplate_Wall folder to " + sfolder.folderName + ", Please name this manually \n" + errormessage, Colors.Red);
                                                                                        }
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find newly created " + sfolder.folderName + " folder", Colors.Red);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    // Read right after the failed wall copy.
                                                                                    errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to copy SOLRIMEX_SubTemplate_Wall folder to " + engfolder.folderName + "\\Structures\\\n " + errormessage, Colors.Red);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template Wall folder. Wall " + sfolder.folderName + " not added to " + engfolder.folderName + "\\Structures\\", Colors.Red);
                                                                            }
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        //folder already exists, so nothing to do
                                                                    }
                                                                }


                                                            }
                                                            else
                                                            {
                                                                // Without a Structures child, no bridge, culvert or
                                                                // wall folder is added. The permission step below
                                                                // still runs for the new engineering folder.
                                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find Structures folder, Bridge/Culvert/Wall folders not added to " + engfolder.folderName + "\\Structures\\", Colors.Red);
                                                            }
                                                            // Runs whether or not Structures was found, but only
                                                            // after a successful engineering rename. Unlike the
                                                            // existing-folder branch below, there is no check on
                                                            // the folder name here.
                                                            if (Globals.GlobalVars.UserType != Globals.UserTypes.ExternaltoNorleLor && Globals.GlobalVars.isOHDOTDS)//Int user and DS
                                                            {
                                                                opstatus = applyexternalEngPermissions(newEngTemplateID, engfolder.folderName,engfolder.selMember);
                                                                // Called once per created engineering folder, so a
                                                                // member on several folders is passed several times.
                                                                addexternalAdminFolder(engfolder.selMember, modPIDLocation);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // Read right after the failed engineering rename.
                                                            errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to rename SOLRIMEX_SubTemplate_Engineering folder to " + engfolder.folderName + ", Please name  this manually \n" + errormessage, Colors.Red);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // The copy reported success but nothing was found
                                                        // under the template name, so no rename, subfolders
                                                        // or permissions follow.
                                                        updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find newly created " + engfolder.folderName + " folder", Colors.Red);
                                                    }
                                                }
                                                else
                                                {
                                                    // Read right after the failed engineering copy.
                                                    errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to copy SOLRIMEX_SubTemplate_Engineering folder to " + engfolder.folderName + "\n " + errormessage, Colors.Red);
                                                }
                                            }
                                            else
                                            {
                                                // Logged once per new engineering entry when the
                                                // Engineering sub-template is missing.
                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template for additional Engineering folder, "+ engfolder.folderName + " not created", Colors.Red);
                                            }
                                        }
                                        else
                                        {
                                            // Existing entries are found by their current
                                            // folderName, not by PWFolderID. The ID is used only
                                            // for the permission call at the end of this branch.
                                            int newEngFolderId = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + engfolder.folderName);//Find the id of the root engineering folder, it was already created
                                            // If Structures is missing, this entry only gets an
                                            // error log, with no subfolders and no permission
                                            // calls.
                                            int structurePID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + engfolder.folderName + "\\Structures");//Find the id of the root Structure folder, 
                                            //Folder already exists so just add the subfolders
                                            if (structurePID != -1)
                                            {
                                                // Uses the same per-kind steps as newly created
                                                // folders. Here the Structures path uses the
                                                // existing folder's name from the start, for example
                                                // "P\E1\Structures\SOLRIMEX_SubTemplate_Bridge".
                                                foreach (var sfolder in engfolder.subfolders)
                                                {
                                                    if (sfolder.allowdelete)
                                                    {
                                                        //copy bridge template to the new structures folder
                                                        if (sfolder.structType == Models.structureTypes.Bridge)
                                                        {
                                                            // A missing Bridge sub-template only logs an error
                                                            // for each bridge entry in this existing folder.
                                                            if (bridgeTemplateID != -1)
                                                            {
                                                                updateProgressBar(0, "Creating bridge folder, " + sfolder.folderName + " in " + engfolder.folderName, 0, "");
                                                                opstatus = PWWrappers.aaApi_CopyProjectWithHierarchy(bridgeTemplateID, structurePID, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, IntPtr.Zero, IntPtr.Zero, ref newCopyProjectID);
                                                                if (opstatus)
                                                                {
                                                                    updateProgressBar(0, "", Models.LogTypes.Message, "Finished copying Bridge template for " + engfolder.folderName + "\\Structures\\" + sfolder.folderName, Colors.White);
                                                                    // Looked up by template name, so any earlier bridge
                                                                    // copy in this Structures folder must already be
                                                                    // renamed.
                                                                    int newBridgeTemplateID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + engfolder.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Bridge");
                                                                    if (newBridgeTemplateID != -1)
                                                                    {
                                                                        opstatus = PWWrappers.aaApi_ModifyProject(newBridgeTemplateID, -1, -1, -1, sfolder.folderName, null);
                                                                        if (opstatus)
                                                                        {
                                                                            updateProgressBar(0, "", Models.LogTypes.Message, "Renamed Bridge folder template to" + sfolder.folderName, Colors.White);

                                                                        }
                                                                        else
                                                                        {
                                                                            // Read right after the failed rename, and the copy
                                                                            // keeps the template name.
                                                                            errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to rename SOLRIMEX_SubTemplate_Bridge folder to " + sfolder.folderName + ", Please name this manually \n" + errormessage, Colors.Red);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find newly created " + sfolder.folderName + " folder", Colors.Red);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to copy SOLRIMEX_SubTemplate_Bridge folder to " + engfolder.folderName + "\\Structures\\\n " + errormessage, Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template Bridge folder. Bridge  " + sfolder.folderName + "  not added to " + engfolder.folderName + "\\Structures\\", Colors.Red);
                                                            }

                                                        }
                                                        //copy culvert template to the new structures folder
                                                        else if (sfolder.structType == Models.structureTypes.Culvert)
                                                        {
                                                            // Culvert entries of an existing folder follow the
                                                            // same copy, find and rename steps.
                                                            if (cvtTemplateID != -1)
                                                            {
                                                                updateProgressBar(0, "Creating culvert folder, " + sfolder.folderName + " in " + engfolder.folderName, 0, "");
                                                                opstatus = PWWrappers.aaApi_CopyProjectWithHierarchy(cvtTemplateID, structurePID, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, IntPtr.Zero, IntPtr.Zero, ref newCopyProjectID);
                                                                if (opstatus)
                                                                {
                                                                    updateProgressBar(0, "", Models.LogTypes.Message, "Finished copying culvert template for " + engfolder.folderName + "\\Structures\\" + sfolder.folderName, Colors.White);
                                                                    // Found by the template name inside the existing
                                                                    // folder's Structures child.
                                                                    int newCvtTemplateID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + engfolder.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Culvert");
                                                                    if (newCvtTemplateID != -1)
                                                                    {
                                                                        opstatus = PWWrappers.aaApi_ModifyProject(newCvtTemplateID, -1, -1, -1, sfolder.folderName, null);
                                                                        if (opstatus)
                                                                        {
                                                                            updateProgressBar(0, "", Models.LogTypes.Message, "Renamed Culvert folder template to" + sfolder.folderName, Colors.White);

                                                                        }
                                                                        else
                                                                        {
                                                                            errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to rename SOLRIMEX_SubTemplate_Culvert folder to " + sfolder.folderName + ", Please name this manually \n" + errormessage, Colors.Red);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find newly created " + sfolder.folderName + " folder", Colors.Red);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to copy SOLRIMEX_SubTemplate_Culvert folder to " + engfolder.folderName + "\\Structures\\\n " + errormessage, Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template Culvert folder. Culvert " + sfolder.folderName + " not added to " + engfolder.folderName + "\\Structures\\", Colors.Red);
                                                            }

                                                        }
                                                        else if (sfolder.structType == Models.structureTypes.Wall)
                                                        {
                                                            // Wall entries of an existing folder follow the same
                                                            // steps with the Wall sub-template.
                                                            if (wallTemplateID != -1)
                                                            {
                                                                updateProgressBar(0, "Creating wall folder, " + sfolder.folderName + " in " + engfolder.folderName, 0, "");
                                                                opstatus = PWWrappers.aaApi_CopyProjectWithHierarchy(wallTemplateID, structurePID, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, PWConstants.ProjectCopyFlags.AAPCP_REGENERATE_NUMBERS | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_CLIENT | PWConstants.ProjectCopyFlags.AAPCP_IGNORE_PIN, IntPtr.Zero, IntPtr.Zero, ref newCopyProjectID);
                                                                if (opstatus)
                                                                {
                                                                    updateProgressBar(0, "", Models.LogTypes.Message, "Finished copying Wall template for " + engfolder.folderName + "\\Structures\\" + sfolder.folderName, Colors.White);
                                                                    // Found by the template name inside the existing
                                                                    // folder's Structures child.
                                                                    int newWallTemplateID = PWWrappers.aaApi_GetProjectIdByNamePath(modPIDLocation + engfolder.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Wall");
                                                                    if (newWallTemplateID != -1)
                                                                    {
                                                                        opstatus = PWWrappers.aaApi_ModifyProject(newWallTemplateID, -1, -1, -1, sfolder.folderName, null);
                                                                        if (opstatus)
                                                                        {
                                                                            updateProgressBar(0, "", Models.LogTypes.Message, "Renamed Wall folder template to" + sfolder.folderName, Colors.White);

                                                                        }
                                                                        else
                                                                        {
                                                                            errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to rename SOLRIMEX_SubTemplate_Wall folder to " + sfolder.folderName + ", Please name this manually \n" + errormessage, Colors.Red);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find newly created " + sfolder.folderName + " folder", Colors.Red);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    errormessage = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to copy SOLRIMEX_SubTemplate_Wall folder to " + engfolder.folderName + "\\Structures\\\n " + errormessage, Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template Wall folder. Wall " + sfolder.folderName + " not added to " + engfolder.folderName + "\\Structures\\", Colors.Red);
                                                            }
                                                        }
                                                    }
                                                    else
                                                    {
                                                        //folder already exists, so nothing to do
                                                    }
                                                }
                                                // Runs once per existing engineering entry after its
                                                // subfolders, whether or not any subfolder was
                                                // added. It uses the same user-type and isOHDOTDS
                                                // condition as the session step.
                                                if (Globals.GlobalVars.UserType != Globals.UserTypes.ExternaltoNorleLor && Globals.GlobalVars.isOHDOTDS)//Int user and DS
                                                {
                                                    // A plain substring test, so any name containing
                                                    // "400" anywhere, such as "X400" or "400B", gets no
                                                    // permission calls from this branch.
                                                    if (!engfolder.folderName.Contains("400"))
                                                    {
                                                        opstatus = applyexternalEngPermissions(newEngFolderId, engfolder.folderName, engfolder.selMember);
                                                        // Called only when the permission call above ran.
                                                        // Its result is not tested.
                                                        addexternalAdminFolder(engfolder.selMember, modPIDLocation);
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Existing entry without a Structures child: it gets
                                                // no subfolders and no permission calls.
                                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find Structures folder, Bridge/Culvert/Wall folders not added to " + engfolder.folderName + "\\Structures\\", Colors.Red);
                                            }
                                        }
                                    }
                                    // For ExternaltoNorleLor users nothing more happens after the
                                    // folder loops, so they never get workset permissions or a
                                    // connected project.
                                    if (Globals.GlobalVars.UserType == Globals.UserTypes.ExternaltoNorleLor)//Ext user
                                    {
                                    }
                                    else if (Globals.GlobalVars.isOHDOTDS)//Int user and DS
                                    {
                                        // Workset-level permissions and the combined survey and
                                        // engineering update run only after both loops. Every
                                        // folder created above is in place by then, with
                                        // PWFolderID set on each one that was renamed.
                                        updateProgressBar(0, "Applying/Updating External permissions to workset folder", 0, "");
                                        opstatus = addremoveexternalsatPID(rootPIDID, 0);
                                        updateSurvEngPermissions();
                                        // Checked only on this path, so only non-external users
                                        // with isOHDOTDS set can get a connected project here.
                                        if (boolcreateConnectedProject)
                                        {
                                            updateProgressBar(0, "Creating Connected Project", 0, "");
                                            // The name comes from GetPropertyFromEllis with key
                                            // "PROJECT_NME" and activeFolder as the lookup value.
                                            string oldCName = Globals.GlobalMethods.GetPropertyFromEllis("PROJECT_NME", activeFolder);
                                            //If no project name was found, use the workset folder name instead
                                            if (oldCName == "")
                                            {
                                                oldCName = activeFolder;
                                            }
                                            // Takes the workset folder ID, with the resolved name
                                            // and activeFolder as the last two arguments.
                                            createConnectedProject(rootPIDID, oldCName, activeFolder);
                                        }
                                    }
                                }
                                else
                                {
                                    // No workset folder was found at modPIDLocation, so no survey
                                    // or engineering entry was processed.
                                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find specied workset folder!!, workset not updated", Colors.Red);
                                }
                            }
                            else
                            {
                                // The workset folder lookup gave -1, so no survey or engineering
                                // entry was processed.
                                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template WorkArea location, Workset not updated!!", Colors.Red);
                            }
                        }
                        else
                        {
                            // The template folder has no children, so none of the five
                            // sub-templates exist and nothing is created.
                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to find template WorkArea location, Workset not updated!!", Colors.Red);
                        }

                    }
                    else
                    {
                        // Both the chosen source and the standard template folder were missing.
                        updateProgressBar(0, "", Models.LogTypes.Error, "Template WorkArea location not specified, Workset not updated!!", Colors.Red);
                    }




                }
                else
                {

                    // No session could be made current. Nothing has been created at this point.
                    errormessage= PWWrappers.aaApi_GetLastErrorMessage() +"; " +PWWrappers.aaApi_GetLastErrorDetail();
                    updateProgressBar(0, "", Models.LogTypes.Error, "Failed to get active session of PW, Workset not created!!", Colors.Red);
                }
            }
            catch (Exception e2)
            {

                // Any exception from the steps above ends the run here, for example from the
                // session pointer conversion or an out-of-range TemplateSources index. Folders
                // already copied or renamed stay as they are, and only the exception message is
                // logged as a red error.
                updateProgressBar(0, "", Models.LogTypes.Error, ("Unknown error during WorkSet Creation/Update\n" + (e2.Message.ToString())), Colors.Red);
            }

        }

    }
}

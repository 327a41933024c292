/*
 * Creates a new workset folder by copying a selected template folder under the workset location,
 * then finishes its setup in the document-management API. Control moves through a strict chain: a
 * session is opened, the root office and the template are located, and the new folder is created
 * from the template. The folder is then upgraded and linked to a configuration block, the
 * template's access control is copied to it, and a seed file and the 600-Contracts subfolder are
 * added. Every outcome is reported through updateProgressBar rather than a return value. If a
 * required step fails after the folder exists, the new folder is deleted again.
 */
using System;
using System.ComponentModel;
using System.Runtime.Remoting.Contexts;
using System.Windows;
using System.Windows.Media;
using VelveZo.Globals;
using VelveZo.Models;
using ODOTPWWrappers;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Reads the view model's workSetLocation, workSetTemplates[selectedWorkSetIndex],
        /// isNonPID, WorkSetName and PID, and adds to _existingPIDS. Success and failure are only
        /// visible through updateProgressBar log entries. The nested if/else chain means each later
        /// step runs only when every earlier check passed.
        /// </summary>
        internal void createFileOnlyPWThread(string e)
        {
            try
            {

                // Holds the last API error text, built as "message; detail" at each failure point,
                // so it can be appended to the logged error.
                string mReturnMsg = "";
                // Becomes true only once a usable session is current; every API call below depends
                // on it.
                bool prelogin = false;

                // Users who are not UserTypes.ExternaltoNorleLor, and only when the isOHDOTDS flag
                // is also set, work through a silent admin login and the stored admin session.
                // Everyone else reuses currentSesion.
                if (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && GlobalVars.isOHDOTDS)
                {
                    // Both the silent login and switching to the admin session pointer must
                    // succeed for prelogin to stay true.
                    prelogin = silentAdminPWLogin();
                    if (prelogin)
                    {
                        prelogin = PWWrappers.aaApi_SetCurrentSession(Convert.ToUInt32(GlobalVars.SOLRIMEXAdminSessionPointer));
                    }
                    else
                    {
                        prelogin = false;
                    }
                }
                else
                {
                    // Makes the view model's existing session the current one, so the calls below
                    // act on the user's own connection.
                    prelogin = PWWrappers.aaApi_SetCurrentSession(currentSesion);
                }
                // When no session could be made current, nothing is created, and the error is
                // logged.
                if (prelogin)
                {
                    double Progress = 0;
                    // Every progress call in this method passes 0, so it reports status text and
                    // log lines, not a growing percentage.
                    updateProgressBar(Progress, "Copying Template WorkSet Folder Structure");

                    string PIDFolder = "";
                    // The new folder's name comes from WorkSetName for non-PID worksets and from
                    // PID otherwise. For example, with isNonPID false and PID "123456", the folder
                    // is named "123456".
                    if (isNonPID)
                    {
                        PIDFolder = WorkSetName;
                    }
                    else
                    {
                        PIDFolder = PID;
                    }

                    int RootOffice;
                    // The numeric setting read here is used as the ID of the folder whose children
                    // are searched for the template. A value of -1 stops the process with the "not
                    // specified" error.
                    RootOffice = PWWrappers.aaApi_GetNumericSetting(144);

                    // A result of -1 means the setting is absent, which leads to the "Template
                    // WorkArea location not specified" error.
                    if (RootOffice != -1)
                    {
                        // Both IDs start at -1 so the check below can tell whether each lookup
                        // found anything.
                        int WorkSetID = -1;
                        int WorkSetFolderID = -1;

                        //Locate the the WorkSet folder
                        WorkSetID = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation);

                        //Find Child Projects of the root office
                        int childProjects = PWWrappers.aaApi_SelectChildProjects(RootOffice);
                        // Zero or a negative count ends the process with the "Failed to find
                        // template WorkArea location" error.
                        if (childProjects > 0)
                        {
                            // The Get...Property calls take no buffer argument and read rows by
                            // index from the most recent select. The loop therefore runs i from 0
                            // to childProjects - 1, for example rows 0, 1 and 2 when three
                            // children are returned.
                            for (int i = 0; i <= childProjects - 1; i++)
                            {
                                string testProject = PWWrappers.aaApi_GetProjectStringProperty(12, i);
                                int testProjectID = PWWrappers.aaApi_GetProjectNumericProperty(1, i);
                                // The match ignores case, so a template folderName of "Roadway"
                                // matches a child named "ROADWAY". The loop does not break, so if
                                // several children match, the ID from the highest row index is
                                // kept.
                                if (testProject.ToUpper() == workSetTemplates[selectedWorkSetIndex].folderName.ToUpper())
                                {
                                    WorkSetFolderID = testProjectID;
                                }
                            }
                            // Both the parent workset location and the template folder must have
                            // been found; otherwise nothing is created.
                            if (WorkSetFolderID != -1 && WorkSetID != -1)
                            {
                                int bufferSize = 0;

                                //Check to see if WorkSet name already exists
                                int childProject = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + PIDFolder);
                                // The path is built by plain concatenation with no separator
                                // inserted. A result of -1 means no folder of that name exists
                                // yet. An existing name aborts before anything is created, so no
                                // cleanup is needed on that path.
                                if (childProject == -1)
                                {
                                    #region Copy and rename the WorkSet folder


                                    //Copy the Template WorkSet folder

                                    int workflowID = 0;
                                    int wokflowTemplateID = 0;
                                    int storageID = 0;

                                    // Workflow, environment and storage values are taken from row
                                    // 0 of the template's selection. If the select does not return
                                    // 1, all three stay 0 and are still used below.
                                    bool success = PWWrappers.aaApi_SelectProject(WorkSetFolderID) == 1;
                                    if (success)
                                    {
                                        workflowID = PWWrappers.aaApi_GetProjectNumericProperty(7, 0);
                                        wokflowTemplateID = PWWrappers.aaApi_GetProjectNumericProperty(21, 0);
                                        storageID = PWWrappers.aaApi_GetProjectNumericProperty(28, 0);
                                    }

                                    PWWrappers.aaApi_SelectWorkflowsForProject(WorkSetFolderID);
                                    int originalPID = 0;
                                    // The owner is the session's current user, which is the admin
                                    // account when the silent admin login path was taken.
                                    int profileID = PWWrappers.aaApi_GetWorkspaceProfileId(WorkSetFolderID, 0);
                                    int UserID = PWWrappers.aaApi_GetCurrentUserId();
                                    // The storage is resolved from the workset location path
                                    // first. If that returns -1, the first storage listed for
                                    // WorkSetID is used instead.
                                    int RootStorage = PWWrappers.aaApi_GetStorageIdByProjectNamePath(workSetLocation);
                                    if (RootStorage == -1)
                                    {
                                        bufferSize = PWWrappers.aaApi_SelectStoragesForProject(WorkSetID);
                                        RootStorage = PWWrappers.aaApi_GetStorageId(0);
                                    }

                                    // Describes the new folder: its name is PIDFolder, its parent
                                    // is the workset location, and its environment and workflow
                                    // are copied from the template. The remaining numeric fields
                                    // are set to the literal values shown.
                                    PWWrappers.AADMSPROJITEM itemStruct = new PWWrappers.AADMSPROJITEM();
                                    itemStruct.lptstrName = PIDFolder;
                                    itemStruct.lStorageId = RootStorage;
                                    itemStruct.lTypeId = 2;
                                    itemStruct.lEnvironmentId = wokflowTemplateID;
                                    itemStruct.lManagerId = UserID;
                                    itemStruct.lParentId = WorkSetID;
                                    itemStruct.lProjectId = 1;
                                    itemStruct.lptstrDesc = "";
                                    itemStruct.lWorkflowId = workflowID;
                                    itemStruct.ulFlags = 511u;

                                    // The template folder ID is passed alongside the description,
                                    // and a success is logged as a copy of the template. The
                                    // struct is passed by ref, and its lProjectId is read back
                                    // afterwards as the new folder's ID.
                                    bool createSuccess = PWWrappers.aaApi_CreateProject2(ref itemStruct, WorkSetFolderID);
                                    if (createSuccess)
                                    {
                                        // Collects failures from the later steps. Once set, the
                                        // newly created folder is deleted at the end of this
                                        // block.
                                        bool AbortFlag = false;

                                        updateProgressBar(0, "", LogTypes.Message, "Copied WorkArea/WorkSet Template", System.Windows.Media.Colors.White);
                                        // From here on, originalPID identifies the newly created
                                        // folder that every later step modifies.
                                        originalPID = itemStruct.lProjectId;

                                        int[] TempBufAddr = new int[1];
                                        // Builds an instance buffer from the storageID value read
                                        // from the template. TempBufAddr serves as both array
                                        // argument, with zero counts passed for each.
                                        IntPtr createObjBuf = PWWrappers.aaOApi_NewInstance(storageID, 0, TempBufAddr, 0, TempBufAddr, 0, true);

                                        // Only the ID and flags are filled in, which targets the
                                        // upgrade at the new folder.
                                        PWWrappers.AADMSPROJITEM structProj = new PWWrappers.AADMSPROJITEM();
                                        structProj.lProjectId = originalPID;
                                        structProj.ulFlags = 1;
                                        // Upgrades the new folder using the instance buffer
                                        // created above. Failing this step aborts and removes the
                                        // folder.
                                        bool upgradeSuccess = PWWrappers.aaApi_UpgradeFolderToRichProject(ref structProj, createObjBuf, true);


                                        // A failed upgrade goes straight to the abort branch, so
                                        // block linking, permissions and seed files are all
                                        // skipped.
                                        if (upgradeSuccess)
                                        {
                                            updateProgressBar(0, "", LogTypes.Message, "WorkArea Type was set", System.Windows.Media.Colors.White);
                                            //Set Workspace Type
                                            IntPtr pConfBlockBuffer = PWWrappers.workspace_selectConfBlocksByLevel(PWConstants.eWorkspaceLevelType_t.eLT_Folder);
                                            //Test Workspace type
                                            bool wrkSpcType = true;
                                            // Scans the folder-level configuration blocks for one
                                            // whose name equals the fixed literal, ignoring case.
                                            // If none matches, or the count is 0, linking is
                                            // silently skipped and the process continues.
                                            int blkCount = PWWrappers.workspace_getItemCountInDataBuffer(pConfBlockBuffer);
                                            if (blkCount > 0)
                                            {
                                                // Property 0 of each row is compared as the block
                                                // name, and property 6 of the matching row is used
                                                // as the block ID.
                                                for (int i = 0; i < blkCount; i++)
                                                {
                                                    string mBlkName = PWWrappers.workspace_getDataBufferStringProperty(pConfBlockBuffer, 0, i);
                                                    if (mBlkName.ToUpper() == "OHDOTCEV02".ToUpper())
                                                    {
                                                        int mBlkID = PWWrappers.workspace_getDataBufferNumericProperty(pConfBlockBuffer, 6, i);

                                                        // The new folder is selected again because the
                                                        // selections made since creation have replaced the
                                                        // API's current rows. If this select fails, linking
                                                        // is skipped without a log entry.
                                                        if (PWWrappers.aaApi_SelectProject(originalPID) == 1)
                                                        {
                                                            var guidStr = PWWrappers.aaApi_GetProjectStringProperty(25, 0);

                                                            var dmsGuid = new Guid();
                                                            int queryItemID = originalPID;
                                                            // Looks up any existing association for the new
                                                            // folder's ID, so an association is reused rather
                                                            // than created twice.
                                                            IntPtr pBuffer = PWWrappers.workspace_selectDmsAssocObjectByID(PWConstants.eWorkspaceAssocObjectType_t.eAOT_DmsObject, ref dmsGuid, queryItemID);
                                                            int data = PWWrappers.workspace_getItemCountInDataBuffer(pBuffer);


                                                            int ReferenceID = 0;
                                                            uint associationFlags = 0;

                                                            // When rows exist, the first row's numeric property
                                                            // 0 is taken as the reference ID and nothing is
                                                            // created.
                                                            if (data > 0)
                                                            {
                                                                // Retrieve the existing ReferenceID in the buffer
                                                                ReferenceID = PWWrappers.workspace_getDataBufferNumericProperty(pBuffer, 0, 0);
                                                            }
                                                            else
                                                            {
                                                                // Create a new association between the object GUID and the item ID
                                                                associationFlags = 0;
                                                                // The reference ID is filled in through the ref
                                                                // argument only when creation succeeds.
                                                                bool createAssoc = PWWrappers.workspace_createDmsAssocObject(PWConstants.eWorkspaceAssocObjectType_t.eAOT_DmsObject, ref dmsGuid, queryItemID, associationFlags, ref ReferenceID);
                                                                if (!createAssoc)
                                                                {
                                                                    string errorMsg = PWWrappers.aaApi_GetLastErrorDetail();
                                                                    string errorMsg2 = PWWrappers.aaApi_GetLastErrorMessage();
                                                                    updateProgressBar(0, "", LogTypes.Error, "Failed to create assoc Object for WorkArea, configuration block not linked \n" + errorMsg2 + "; " + errorMsg, System.Windows.Media.Colors.Red);
                                                                }
                                                            }
                                                            // ReferenceID stays 0 when association creation
                                                            // fails. In that case linking is skipped, after the
                                                            // error above is logged.
                                                            if (ReferenceID > 0)
                                                            {
                                                                // The literal -3 is passed through unchanged. A
                                                                // failure here is only a warning and does not set
                                                                // AbortFlag.
                                                                bool bResult = PWWrappers.workspace_linkDmsAssocObjToConfBlock(ReferenceID, mBlkID, -3);
                                                                if (bResult)
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Message, "WorkSpace Block Set", System.Windows.Media.Colors.White);
                                                                }
                                                                else
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Warning, "Failed to set WorkSpace Block", System.Windows.Media.Colors.Orange);
                                                                }
                                                            }
                                                        }


                                                        // Stops after the first block whose name matches,
                                                        // whether or not linking succeeded, so at most one
                                                        // block is linked.
                                                        break;
                                                    }
                                                }
                                            }

                                            // Copies the template folder's access control onto the
                                            // new folder twice, once with each numeric pair (2 and
                                            // 4). Both copies must succeed, or the process aborts
                                            // and the folder is deleted.
                                            bool copyPerms = PWWrappers.aaApi_CopyAccessControl(IntPtr.Zero, 2, WorkSetFolderID, 0, 0, 0, 2, originalPID, 0);
                                            bool copyPerms2 = PWWrappers.aaApi_CopyAccessControl(IntPtr.Zero, 4, WorkSetFolderID, 0, 0, 0, 4, originalPID, 0);
                                            if (copyPerms && copyPerms2)
                                            {
                                                // Project properties are set only for PID worksets
                                                // under the same user-type and flag condition as the
                                                // admin login. The folder name is added to
                                                // _existingPIDS before setPIDProperties runs, so it
                                                // is recorded even when setting the properties
                                                // fails.
                                                if (!isNonPID && GlobalVars.UserType != UserTypes.ExternaltoNorleLor && GlobalVars.isOHDOTDS)
                                                {
                                                    //Set Project properties on the new PID folder
                                                    _existingPIDS.Add(PIDFolder);
                                                    bool properties = setPIDProperties(originalPID, PIDFolder);
                                                    // A property failure is logged but does not set
                                                    // AbortFlag, so the workset is kept.
                                                    if (properties)
                                                    {
                                                        updateProgressBar(0, "", LogTypes.Success, "Successfully set Project properties!", Colors.Green);
                                                    }
                                                    else
                                                    {
                                                        updateProgressBar(0, "", LogTypes.Error, "Failed to set Project properties!", Colors.Orange);
                                                    }
                                                }


                                                #region - Add Extra Files to WorkSet, (Additional Seed files, etc)
                                                //add contractscustomschedule.txt to workset
                                                updateProgressBar(0, "...Adding seed files to WorkSet, ContractsCustomSchedule.txt");
                                                // The seed file's source folder is found by a fixed
                                                // path. A -1 result only logs an error, because a
                                                // missing seed file never aborts the workset.
                                                int templateFolderID = PWWrappers.aaApi_GetProjectIdByNamePath(@"03 Standards\ProjectWise Templates\000000_SOLRIMEX_Template" + @"\");
                                                int customSchDocID = -1;
                                                if (templateFolderID != -1)
                                                {
                                                    // The following Get calls read rows from this
                                                    // document selection by index.
                                                    int docCount = PWWrappers.aaApi_SelectDocumentsByProjectId(templateFolderID);
                                                    customSchDocID = -1;
                                                    if (docCount > 0)
                                                    {
                                                        // Compares each document's file-name property with
                                                        // the target name, ignoring case, and stops at the
                                                        // first match.
                                                        for (int i = 0; i <= docCount - 1; i++)
                                                        {
                                                            string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                                            int docID = PWWrappers.aaApi_GetDocumentNumericProperty(1, i);
                                                            if (fileName.ToUpper() == "ContractsCustomSchedule.txt".ToUpper())
                                                            {
                                                                customSchDocID = docID;
                                                                break;
                                                            }
                                                        }

                                                        // -1 means no document matched, which is logged but
                                                        // does not abort.
                                                        if (customSchDocID != -1)
                                                        {
                                                            int newPWDocID = -1;
                                                            // Copies the template document into the new folder
                                                            // under the given name. The returned document ID
                                                            // lands in newPWDocID.
                                                            bool copyFile = PWWrappers.aaApi_CopyDocument(templateFolderID, customSchDocID, originalPID, ref newPWDocID, null, "ContractsCustomschedule.txt", "ContractsCustomschedule.txt", null, 524288ul);
                                                            if (copyFile)
                                                            {
                                                                updateProgressBar(0, "", LogTypes.Message, "Added ContractsCustomschedule.txt", Colors.White);
                                                            }
                                                            else
                                                            {
                                                                // Captures the API's last error message and detail
                                                                // for the log entry below.
                                                                mReturnMsg = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                updateProgressBar(0, "", LogTypes.Error, "Failed to copy ContractsCustomschedule.txt file, file not added to workset \n" + mReturnMsg, Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateProgressBar(0, "", LogTypes.Error, "Failed to find ContractsCustomschedule.txt file, file not added to workset" , Colors.Red);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        updateProgressBar(0, "", LogTypes.Error, "Failed to find ContractsCustomschedule.txt file, file not added to workset", Colors.Red);
                                                    }
                                                }
                                                else
                                                {
                                                    updateProgressBar(0, "", LogTypes.Error, "Failed to find template ContractsCustomSchedule.txt file (missing Template folder), file not added to workset" , Colors.Red);
                                                }
                                                #endregion
                                                #region -  Copy in 600-Contracts folder - Added 8/03/2020

                                                IntPtr dataBuff = new IntPtr();
                                                // Lists the children of the template folder, not the
                                                // new one, through an explicit data buffer. Unlike
                                                // the selection calls above, this buffer has to be
                                                // freed below.
                                                dataBuff = PWWrappers.aaApi_SelectProjectDataBufferChilds2(WorkSetFolderID, false);

                                                bool bResult = true;
                                                int count = PWWrappers.aaApi_DmsDataBufferGetCount(dataBuff);
                                                // Both 0 and -1 count as "not found" and abort,
                                                // because the 600-Contracts folder is required.
                                                if (count == 0 || count == -1)
                                                {
                                                    AbortFlag = true;
                                                    updateProgressBar(0, "", LogTypes.Error, "Failed to find 600-Contracts folder in Template Folder structure, process aborted!" , Colors.Red);
                                                }
                                                else
                                                {
                                                    bool found = false;
                                                    // Scans the listed children for the name, matching
                                                    // case-insensitively because the name is upper-cased
                                                    // before the comparison.
                                                    for (int i = 0; i <= count - 1; i++)
                                                    {
                                                        string testProject = PWWrappers.aaApi_DmsDataBufferGetStringProperty(dataBuff, 12, i);
                                                        int testProjectID = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dataBuff, 1, i);
                                                        if (testProject.ToUpper() == "600-CONTRACTS")
                                                        {
                                                            found = true;
                                                            int outputId = 0;
                                                            // Copies the matched template child and everything
                                                            // under it into the new folder, using the same
                                                            // copy-flag value for both flag arguments.
                                                            bool copyFolder = PWWrappers.aaApi_CopyProjectWithHierarchy(testProjectID, originalPID, (PWConstants.ProjectCopyFlags)110720, (PWConstants.ProjectCopyFlags)110720, default(IntPtr), default(IntPtr), ref outputId);
                                                            if (copyFolder)
                                                            {
                                                                updateProgressBar(0, "", LogTypes.Message, "Copied 600-Contracts folder to PID folder", Colors.White);
                                                                // Permissions are reapplied only under the same
                                                                // user-type and flag condition as the admin login,
                                                                // so that the newly copied folder is covered.
                                                                if (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && GlobalVars.isOHDOTDS)
                                                                {
                                                                    //Reapply SOLRIMEX PW Permissions to PID folder itself only, including new 600 folder
                                                                    updateProgressBar(0, "Applying Northwind PW Permissions to workset");
                                                                    copyFolder = applyOHDOTPWPermissions(PIDFolder, originalPID, workSetLocation + PIDFolder);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                AbortFlag = true;
                                                                mReturnMsg = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                updateProgressBar(0, "", LogTypes.Error, "Failed to copy 600-Contracts folder, process aborted! \n" + mReturnMsg, Colors.Red);
                                                            }
                                                            // Leaves the loop after the first matching child,
                                                            // whether the copy succeeded or not.
                                                            break;
                                                        }
                                                    }
                                                    // Reached only when no child carried the required
                                                    // name. The process aborts, and the new folder is
                                                    // removed.
                                                    if (!found)
                                                    {
                                                        AbortFlag = true;
                                                        updateProgressBar(0, "", LogTypes.Error, "Failed to find 600-Contracts folder in Template Folder structure, process aborted!", Colors.Red);
                                                    }
                                                }
                                                // Any exception from freeing the buffer is
                                                // swallowed. It never reaches the outer catch, so it
                                                // cannot replace the real outcome with an "Unknown
                                                // error" entry.
                                                try
                                                {
                                                    PWWrappers.aaApi_DmsDataBufferFree(dataBuff);
                                                }
                                                catch
                                                { }

                                                #endregion
                                            }
                                            else
                                            {
                                                // Reached when either access-control copy fails. The
                                                // seed file and 600-Contracts steps are skipped, and
                                                // the folder is deleted below.
                                                AbortFlag = true;
                                                updateProgressBar(0, "", LogTypes.Error, "Failed to copy template access to Project Folder, process aborted!", Colors.Red);
                                            }
                                        }
                                        else
                                        {
                                            // Reached when the folder upgrade fails, with the
                                            // API's last error text appended to the log entry.
                                            AbortFlag = true;
                                            mReturnMsg = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                            updateProgressBar(0, "", LogTypes.Error, "Failed to set WorkArea Type, process aborted! \n" + mReturnMsg, Colors.Red);
                                        }
                                        // Any failure that set AbortFlag removes the newly created
                                        // folder, so a half-built workset is not left behind.
                                        if (AbortFlag)
                                        {
                                            // No deletion is attempted when the read-back folder
                                            // ID is -1.
                                            if (originalPID == -1)
                                            {
                                                //do nothing
                                            }
                                            else
                                            {
                                                // Both outcomes are logged as errors, because
                                                // reaching this point always means the workset was
                                                // not completed.
                                                bool deleted = PWWrappers.aaApi_DeleteProjectById(originalPID);
                                                if (!deleted)
                                                {
                                                    updateProgressBar(0, "", LogTypes.Error, "Failed to delete temp template folder, Please contact your ProjectWise Admin", Colors.Red);
                                                }
                                                else
                                                {
                                                    updateProgressBar(0, "", LogTypes.Error, "Deleted temp template folder", Colors.White);
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // Folder creation failed. The template name and the API's
                                        // error text are logged.
                                        mReturnMsg = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                        updateProgressBar(0, "", LogTypes.Error, "Failed to copy template workset, " + workSetTemplates[selectedWorkSetIndex].folderName + "\n " + mReturnMsg, Colors.Red);

                                        #region - Try to Delete the new created folder
                                        int projectID;
                                        // Looks up a folder under the workset location that
                                        // carries the template's folder name and deletes it if one
                                        // exists. A -1 result leaves everything as it is.
                                        projectID = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + workSetTemplates[selectedWorkSetIndex].folderName);
                                        if (projectID == -1)
                                        {
                                            //do nothing
                                        }
                                        else
                                        {
                                            //delete
                                            bool deleted = PWWrappers.aaApi_DeleteProjectById(projectID);
                                            if (!deleted)
                                            {
                                                updateProgressBar(0, "", LogTypes.Error, "Failed to delete old template folder, Please contact your ProjectWise Admin", Colors.Red);
                                            }
                                            else
                                            {
                                                // A successful delete is still logged as an error
                                                // entry, asking the user to run the creation again.
                                                updateProgressBar(0, "", LogTypes.Error, "    Fixed failed to copy template workset error, Please try creating workset again!", Colors.Red);
                                            }
                                        }
                                        #endregion
                                    }
                                    #endregion
                                }
                                else
                                {
                                    // Nothing has been created at this point, so no cleanup is
                                    // needed.
                                    updateProgressBar(0, "", LogTypes.Error, "Workset folder " + PIDFolder + " already exists, process aborted", Colors.Red);
                                }

                            }
                            else
                            {
                                // Reached when either the template folder or the workset location
                                // folder could not be found.
                                updateProgressBar(0, "", LogTypes.Error, "Failed to find template workset, " + workSetTemplates[selectedWorkSetIndex].folderName + "Workset not created!!", Colors.Red);
                            }
                        }
                        else
                        {
                            // Reached when the root office reported no child folders.
                            updateProgressBar(0, "", LogTypes.Error, "Failed to find template WorkArea location, Workset not created!!" , Colors.Red);
                        }
                    }
                    else
                    {
                        // Reached when the root office setting returned -1.
                        updateProgressBar(0, "", LogTypes.Error, "Template WorkArea location not specified, Workset not created!!" , Colors.Red);
                    }
                }
                else
                {
                    // Reached when no session could be made current. The error text is captured
                    // here, but the logged message does not include it.
                    mReturnMsg = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                    updateProgressBar(0, "", LogTypes.Error, "Failed to get active session of PW, Workset not created!!" , Colors.Red);
                }
            }
            catch (Exception Ex)
            {
                // Any exception thrown anywhere in the steps above, including from the API
                // wrappers, is logged with its message. No folder deletion runs on this path.
                updateProgressBar(0, "", LogTypes.Error, "Unknown error during WorkSet Creation\n" + Ex.Message.ToString(), Colors.Red);
            }
        }
    }
}

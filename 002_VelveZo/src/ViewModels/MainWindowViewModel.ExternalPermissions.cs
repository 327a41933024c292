/*
 * Rewrites folder access control so that external members (user lists) get or lose access, through
 * the PWWrappers API. addremoveexternalsatPID merges the view model's externalList into one
 * folder's existing project-level and blob-level access lists and applies both in a single call.
 * applyexternalSurvPermissions, applyexternalEngPermissions and updateSurvEngPermissions walk a
 * folder subtree breadth-first and call replaceAccessList or UpdateAccessonFolder on each folder;
 * the Eng walk also copies access from template Roadway folders onto resource folders under a
 * STRUCTURES folder. Several API calls select rows into a current selection that the following
 * property reads index into, so each read must come straight after its own select call.
 */
using VelveZo.Globals;
using VelveZo.Models;
using ODOTPWWrappers;
using SimpleImpersonation;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel:System.ComponentModel.INotifyPropertyChanged
    {
        #region Change External Access at PID
        /// <summary>
        /// Returns true whenever no exception is thrown, including when the guard below skips all
        /// work or the apply call reports failure; the apply outcome only goes to the progress log,
        /// and false comes only from the catch block.
        /// </summary>
        public bool addremoveexternalsatPID(int folderID, PWConstants.SubItemAccessFlags subitemAccess)
        {
            try
            {
                // The work runs only when the user type is not ExternaltoNorleLor and
                // GlobalVars.isOHDOTDS is set; otherwise nothing is read or written and the method
                // still returns true.
                if (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && GlobalVars.isOHDOTDS)
                {
                    // Each pass below removes matches from its own update list, so the project
                    // pass and the blob pass each need a separate copy of the same members.
                    List<External> removeexternalList = new List<External>();//list of external to remove
                    List<External> updateexternalList = new List<External>();//list of external to modify
                    List<External> removeexternalListforEngFold = new List<External>();//list of external to remove at EngFolder
                    List<External> updateexternalListforEngFold = new List<External>();//list of external to modify at EngFolder
                    // Add and Current externals go to both update lists and Remove externals to
                    // both remove lists; externals with any other status are in neither, so their
                    // existing entries are kept unchanged and nothing new is added for them.
                    foreach (var ext in externalList)//add items to respective lists for actions to perform later depending on external action
                    {
                        if (ext.status == externStatus.Add || ext.status == externStatus.Current)
                        {
                            updateexternalList.Add(ext);
                            updateexternalListforEngFold.Add(ext);
                        }
                        else if (ext.status == externStatus.Remove)
                        {
                            removeexternalList.Add(ext);
                            removeexternalListforEngFold.Add(ext);
                        }
                    }

                    #region Update Access at FolderID
                    int accessMask = 4;
                    // Reads the folder's current access entries as a Project object; the rebuilt
                    // list starts from these so that entries for members not in externalList
                    // survive the apply.
                    var dmsDataHandle = PWWrappers.aaApi_SelectAccessControlDataBuffer(16u, (int)PWConstants.AcObjectType.Project, folderID, 0, 0, 0, 0u);
                    var dmsCount = PWWrappers.aaApi_DmsDataBufferGetCount(dmsDataHandle);
                    var AccList1 = new ODOTPWWrappers.PWWrappers.ObjectAccessEntry[dmsCount];
                    var AccList2 = new List<ODOTPWWrappers.PWWrappers.ObjectAccessEntry>();
                    for (int i = 0; i < dmsCount; ++i)//lopp through the current access control list and keep those not to be modify - External Users
                    {

                        bool updExt = false;
                        int workflowId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dmsDataHandle, (int)PWConstants.ObjectAccessEntryProperty.WorkflowId, i);
                        int stateId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dmsDataHandle, (int)PWConstants.ObjectAccessEntryProperty.StateId, i);
                        int mask = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dmsDataHandle, (int)PWConstants.ObjectAccessEntryProperty.AccessMask, i);
                        int memberId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dmsDataHandle, (int)PWConstants.ObjectAccessEntryProperty.MemberId, i);
                        var memberType = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dmsDataHandle, (int)PWConstants.ObjectAccessEntryProperty.MemberType, i);
                        // Only user-list entries are matched against externalList; entries of
                        // every other member type fall through with updExt false and are kept with
                        // their original mask.
                        if (memberType == (int)PWConstants.MemberType.UserList)
                        {
                            // The list ID and name below are read at index 0 of the selection this
                            // call makes; if the select returns 0 or less, the entry is kept as it
                            // was.
                            var resinit = PWWrappers.aaApi_SelectUserList(memberId);
                            if (resinit > 0)
                            {
                                var grpname = PWWrappers.aaApi_GetUserListStringProperty(PWConstants.UserListProperty.UserListName, 0);
                                int listID = PWWrappers.aaApi_GetUserListNumericProperty(PWConstants.UserListProperty.UserListId, 0);
                                // A user list matching a Remove external sets updExt, so its entry
                                // is left out of AccList2 and the apply drops its access.
                                if (removeexternalList.Exists(z => z.memberID == listID))//check if external doesn't have to be removed and keep at PID or ignore
                                {
                                    updExt = true;
                                }
                                // An Add or Current external that already has an entry keeps that
                                // entry and its existing mask, and is taken off the update list so
                                // it is not appended a second time. Example: entries exist for
                                // lists 7 and 9, and externalList holds 7 Current, 9 Remove and 12
                                // Add; then 7 is kept as it is, 9 is dropped, and 12 is appended
                                // with mask 4.
                                if (updateexternalList.Exists(z => z.memberID == listID))//check if external has to be added at PID or just ignore becuase web service decided to do so
                                {
                                    var x = updateexternalList.Where(z => z.memberID == listID).FirstOrDefault();
                                    if (x != null)
                                        updateexternalList.Remove(x);
                                }
                            }
                        }
                        if (!updExt)
                        {
                            AccList2.Add(new PWWrappers.ObjectAccessEntry { workflowId = workflowId, stateId = stateId, memberId = memberId, memberType = memberType, accessMask = mask });//keep current external access
                        }
                    }

                    // Whatever is still in the update list had no entry on the folder, so it is
                    // appended with workflow 0, state 0 and the fixed mask above.
                    foreach (var item in updateexternalList)//add the external users coming from webservice and update them all at once with access to the folder
                    {
                        AccList2.Add(new PWWrappers.ObjectAccessEntry { workflowId = 0, stateId = 0, memberId = item.memberID, memberType = (int)PWConstants.MemberType.UserList, accessMask = accessMask });
                    }

                    AccList1 = AccList2.ToArray();
                    //run the update access control for external users at folderID
                    IntPtr lpEntriesP = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(PWWrappers.ObjectAccessEntry)) * AccList1.Length);
                    for (int i = 0; i < AccList1.Length; i++)
                    {
                        System.Runtime.InteropServices.Marshal.StructureToPtr(AccList1[i], lpEntriesP + i * System.Runtime.InteropServices.Marshal.SizeOf(typeof(PWWrappers.ObjectAccessEntry)), true);
                    }
                    // The source data buffer can be freed here because every value was already
                    // copied into managed entries.
                    PWWrappers.aaApi_DmsDataBufferFree(dmsDataHandle);

                    #endregion

                    #region Update access at EngFolder
                    int engAccessMask = 20;
                    // Same folder ID, but read as a Blob object, giving the second access list
                    // that the apply call takes. It is rebuilt by the same keep, drop and append
                    // rules, with mask 20 for new members.
                    var dmsDataHandle2 = PWWrappers.aaApi_SelectAccessControlDataBuffer(16u, (int)PWConstants.AcObjectType.Blob, folderID, 0, 0, 0, 0u);
                    var dmsCount2 = PWWrappers.aaApi_DmsDataBufferGetCount(dmsDataHandle2);
                    var engAccList = new List<ODOTPWWrappers.PWWrappers.ObjectAccessEntry>();
                    for (int i = 0; i < dmsCount2; ++i)//lopp through the current access control list and keep those not to be modify - External Users
                    {

                        bool updExt = false;
                        int workflowId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dmsDataHandle2, (int)PWConstants.ObjectAccessEntryProperty.WorkflowId, i);
                        int stateId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dmsDataHandle2, (int)PWConstants.ObjectAccessEntryProperty.StateId, i);
                        int mask = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dmsDataHandle2, (int)PWConstants.ObjectAccessEntryProperty.AccessMask, i);
                        int memberId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dmsDataHandle2, (int)PWConstants.ObjectAccessEntryProperty.MemberId, i);
                        var memberType = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(dmsDataHandle2, (int)PWConstants.ObjectAccessEntryProperty.MemberType, i);
                        if (memberType == (int)PWConstants.MemberType.UserList)
                        {
                            var resinit = PWWrappers.aaApi_SelectUserList(memberId);
                            if (resinit > 0)
                            {
                                var grpname = PWWrappers.aaApi_GetUserListStringProperty(PWConstants.UserListProperty.UserListName, 0);
                                int listID = PWWrappers.aaApi_GetUserListNumericProperty(PWConstants.UserListProperty.UserListId, 0);
                                if (removeexternalListforEngFold.Exists(z => z.memberID == listID))//check if external doesn't have to be removed
                                {
                                    updExt = true;
                                }
                                if (updateexternalListforEngFold.Exists(z => z.memberID == listID))//check if external has to be added at EngFolder
                                {
                                    var x = updateexternalListforEngFold.Where(z => z.memberID == listID).FirstOrDefault();
                                    if (x != null)
                                        updateexternalListforEngFold.Remove(x);
                                }
                            }
                        }
                        if (!updExt)
                        {
                            engAccList.Add(new PWWrappers.ObjectAccessEntry { workflowId = workflowId, stateId = stateId, memberId = memberId, memberType = memberType, accessMask = mask });
                        }
                    }

                    foreach (var item in updateexternalListforEngFold)//add the external users coming from webservice and update them all at once with access to the folder
                    {
                        engAccList.Add(new PWWrappers.ObjectAccessEntry { workflowId = 0, stateId = 0, memberId = item.memberID, memberType = (int)PWConstants.MemberType.UserList, accessMask = engAccessMask });
                    }

                    // AccList3 fixes the entry count passed as entryCount for the blob set, so the
                    // count and the marshalled buffer stay the same length.
                    var AccList3 = engAccList.ToArray();

                    // Same back-to-back layout as lpEntriesP; this buffer is referenced by the
                    // second access set and freed only after the apply.
                    IntPtr lpEntriesP2 = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(PWWrappers.ObjectAccessEntry)) * AccList3.Length);
                    for (int i = 0; i < AccList3.Length; i++)
                    {
                        System.Runtime.InteropServices.Marshal.StructureToPtr(AccList3[i], lpEntriesP2 + i * System.Runtime.InteropServices.Marshal.SizeOf(typeof(PWWrappers.ObjectAccessEntry)), true);
                    }
                    PWWrappers.aaApi_DmsDataBufferFree(dmsDataHandle2);
                    #endregion

                    #region Update access at FolderID and EngFolder
                    // Set 0 carries the project-level entries and set 1 the blob-level ones; each
                    // holds only a count and a pointer into the buffers above, so those buffers
                    // must outlive the apply call.
                    PWWrappers.ObjectAccessSet[] _objectSet = { new PWWrappers.ObjectAccessSet(), new PWWrappers.ObjectAccessSet() };
                    _objectSet[0].objectType = (int)PWConstants.AcObjectType.Project;
                    _objectSet[0].entryCount = Convert.ToUInt32(AccList1.Length);
                    _objectSet[0].entries = lpEntriesP;
                    _objectSet[1].objectType = (int)PWConstants.AcObjectType.Blob;//blob
                    _objectSet[1].entryCount = Convert.ToUInt32(AccList3.Length);
                    _objectSet[1].entries = lpEntriesP2;
                    // The sets themselves are marshalled into one more unmanaged array, because
                    // the apply call takes a pointer to sets plus a set count (here 2).
                    var lpSets = System.Runtime.InteropServices.Marshal.AllocHGlobal(System.Runtime.InteropServices.Marshal.SizeOf(typeof(PWWrappers.ObjectAccessSet)) * _objectSet.Length);
                    for (int i = 0; i < _objectSet.Length; ++i)
                    {
                        System.Runtime.InteropServices.Marshal.StructureToPtr(_objectSet[i], lpSets + i * System.Runtime.InteropServices.Marshal.SizeOf(typeof(PWWrappers.ObjectAccessSet)), true);
                    }
                    int setCount = _objectSet.Length;
                    // Applies both lists to the folder in one call, passing the caller's sub-item
                    // access flags through unchanged.
                    bool success = PWWrappers.aaApi_ApplyAccessControlList((int)PWConstants.AcObjectType.Project, folderID, 0, setCount, lpSets, (int)subitemAccess);

                    if (success)
                    {
                        this.updateProgressBar(0, "", LogTypes.Message, "Applied/updated External Access Control to PID folder " + folderID.ToString(), System.Windows.Media.Colors.White);
                    }
                    else
                    {
                        // The last error message and its detail are joined with "; " so both reach
                        // the log entry.
                        string errorlog = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                        this.updateProgressBar(0, "", LogTypes.Error, "Failed to apply/update external Access Control to PID folder " + folderID.ToString() + " \n"+errorlog, System.Windows.Media.Colors.Red);
                    }
                    // All three unmanaged buffers are released only after the apply call has
                    // returned, since the sets point into the entry buffers.
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(lpEntriesP);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(lpEntriesP2);
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(lpSets);
                    #endregion
                }
                return true;
            }
            catch (Exception ex)
            {
                // Any exception from the API wrappers or from marshalling ends here: it is logged
                // in red with the exception message and false is returned.
                this.updateProgressBar(0, "", LogTypes.Error, "Unknown error accured when applying/Updating external Access Control to PID folder " + folderID.ToString()+" \n"+ex.Message.ToString(), System.Windows.Media.Colors.Red);
                return false;
            }

        }
        #endregion

        #region Assign External Permissions per Survey Folder recursively
        /// <summary>
        /// A null member is logged and returns false before any folder is touched; otherwise the
        /// method returns true once the walk ends, whatever replaceAccessList did.
        /// </summary>
        public bool applyexternalSurvPermissions(int FolderID, string folderName, External curMember)
        {
            if (curMember == null)
            {
                _log.Add(new Logger { Type = LogTypes.Error, message = "Couldn't find External Member to apply permissions to folder" + FolderID.ToString(), BrushColor = System.Windows.Media.Brushes.Red });
                return false;
            }
            // phaseList works as a FIFO queue: the head is processed, its children are appended,
            // and then the head is removed, so folders are visited breadth-first. Example: folder
            // 10 with children 11 and 12, where 11 has child 13, gives the order 10, 11, 12, 13.
            var phaseList = new List<int>();
            phaseList.Add(FolderID);
            do
            {
                // Every folder in the subtree, the start folder included, gets replaceAccessList
                // with the member's ID, the name "Template-External_Users" and no sub-item flags.
                this.replaceAccessList(phaseList[0], curMember.memberID, "Template-External_Users", (PWConstants.SubItemAccessFlags)0);
                // The return value is used as the number of selected children, and each child ID
                // is read by index j from this selection; a value of 0 or less queues nothing.
                var childDataHandle = PWWrappers.aaApi_SelectChildProjects(phaseList[0]);
                if (childDataHandle > 0)
                {
                    for (int j = 0; j <= childDataHandle - 1; ++j)
                    {
                        int folderId = PWWrappers.aaApi_GetProjectNumericProperty((int)PWConstants.ProjectProperty.ProjectId, j);
                        phaseList.Add(folderId);
                    }
                }
               // Removing the head only after its children are queued keeps index 0 pointing at
               // the next folder to process.
               phaseList.RemoveAt(0);

            } while (phaseList.Count > 0);

            return true;
        }
        #endregion

        #region Assign External Permissions per Eng Folder recursively
        /// <summary>
        /// Like the survey walk, but STRUCTURES folders are not descended into; after the walk, the
        /// resource folders under the last STRUCTURES folder found get access copied from template
        /// Roadway folders.
        /// </summary>
        public bool applyexternalEngPermissions(int FolderID, string folderName, External curMember)
        {
            if (curMember == null)
            {
                _log.Add(new Logger { Type = LogTypes.Error, message = "Couldn't find External Member to apply permissions to folder" + FolderID.ToString(), BrushColor = System.Windows.Media.Brushes.Red });
                return false;
            }
            var pidname = "";
            // The start folder's name path is written into this 1024-character buffer with
            // backslash separators and is then used as the base for the template paths.
            System.Text.StringBuilder bufPid = new System.Text.StringBuilder(1024);
            char delim = '\\';
            var pathFound = PWWrappers.aaApi_GetProjectNamePath2(FolderID, false, delim, bufPid, 1024);
            
            // Template folders are found by appending fixed sub-paths to the start folder's path;
            // for a path of A\B this looks up A\B\Roadway\Basemaps. Each ID is checked for greater
            // than 0 before it is used as a copy source.
            var basemapsprojectID = PWWrappers.aaApi_GetProjectIdByNamePath(bufPid.ToString() + @"\Roadway\Basemaps");
            var engdataprojectID = PWWrappers.aaApi_GetProjectIdByNamePath(bufPid.ToString() + @"\Roadway\EngData");
            var sheetsprojectID = PWWrappers.aaApi_GetProjectIdByNamePath(bufPid.ToString() + @"\Roadway\Sheets");

            var phaseList = new List<int>();
            phaseList.Add(FolderID);
            // Stays 0 unless a STRUCTURES folder is met; if several are met, only the last one
            // visited is kept.
            int structurefolderid = 0;
            do
            {
                this.replaceAccessList(phaseList[0], curMember.memberID, "Template-External_Users", (PWConstants.SubItemAccessFlags)0);
                // The prefix is read at index 0 of this selection; if the select returns 0 or
                // less, the folder still got replaceAccessList above but its children are not
                // queued.
                var infoDataHandle = PWWrappers.aaApi_SelectProject(phaseList[0]);
                if (infoDataHandle > 0)
                {

                    var pw_folderprefix = PWWrappers.aaApi_GetProjectStringProperty((int)PWConstants.ProjectProperty.ProjectPrefixNumber, 0);
                    // The comparison is case-insensitive through ToUpper. A STRUCTURES folder's
                    // own access is replaced, but its children are left out of the queue and
                    // handled in the pass below.
                    if (pw_folderprefix.ToUpper() == "STRUCTURES")
                    {
                        structurefolderid = phaseList[0];
                    }
                    else
                    {
                        var childDataHandle = PWWrappers.aaApi_SelectChildProjects(phaseList[0]);
                        if (childDataHandle > 0)
                        {
                            for (int j = 0; j <= childDataHandle - 1; ++j)
                            {
                                int folderId = PWWrappers.aaApi_GetProjectNumericProperty((int)PWConstants.ProjectProperty.ProjectId, j);
                                phaseList.Add(folderId);
                            }
                        }
                    }
                }
                phaseList.RemoveAt(0);



            } while (phaseList.Count > 0);


            // For each direct child of the STRUCTURES folder, the child's subfolders are read into
            // a separate data buffer and matched by prefix against the three template folders.
            if (structurefolderid > 0)//the PID has structures attribute, update all resource children to contain external users modify access
            {
                var childDataHandle = PWWrappers.aaApi_SelectChildProjects(structurefolderid);
                if (childDataHandle > 0)
                {
                    for (int j = 0; j <= childDataHandle - 1; ++j)
                    {
                        int folderId = PWWrappers.aaApi_GetProjectNumericProperty((int)PWConstants.ProjectProperty.ProjectId, j);
                        // This buffer is separate from the child selection, so rows are read
                        // through its handle by index i.
                        var reschildDataHandle = PWWrappers.aaApi_SelectProjectDataBufferChilds2(folderId, false);
                        var dmsCount = PWWrappers.aaApi_DmsDataBufferGetCount(reschildDataHandle);
                        if (dmsCount > 0)
                        {
                            for (int i = 0; i <= dmsCount - 1; ++i)
                            {
                                var folderprefix = PWWrappers.aaApi_DmsDataBufferGetStringProperty(reschildDataHandle, (int)PWConstants.ProjectProperty.ProjectPrefixNumber, i);

                                int subfolderId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(reschildDataHandle, (int)PWConstants.ProjectProperty.ProjectId, i);
                                // The subfolder's workflow is set to 0 before any access is
                                // copied; subfolders whose prefix matches none of the three names
                                // only get this reset.
                                var res2 = PWWrappers.aaApi_SetProjectWorkflow(subfolderId, 0);
                                if (folderprefix.ToUpper() == "BASEMAPS")
                                {
                                    if (basemapsprojectID > 0)
                                    {
                                        // Copies both the Project-level and the Blob-level access
                                        // from the Basemaps template onto the subfolder, mirroring
                                        // the two access sets used at the PID.
                                        var secondsuccess = PWWrappers.aaApi_CopyAccessControl(IntPtr.Zero, (int)PWConstants.AcObjectType.Project, basemapsprojectID, 0, 0, 0, (int)PWConstants.AcObjectType.Project, subfolderId, 0);
                                        var thirdsuccess = PWWrappers.aaApi_CopyAccessControl(IntPtr.Zero, (int)PWConstants.AcObjectType.Blob, basemapsprojectID, 0, 0, 0, (int)PWConstants.AcObjectType.Blob, subfolderId, 0);
                                    }
                                }
                                else if (folderprefix.ToUpper() == "ENGDATA")
                                {
                                    if (engdataprojectID > 0)
                                    {
                                        // Same two copies, from the EngData template.
                                        var secondsuccess = PWWrappers.aaApi_CopyAccessControl(IntPtr.Zero, (int)PWConstants.AcObjectType.Project, engdataprojectID, 0, 0, 0, (int)PWConstants.AcObjectType.Project, subfolderId, 0);
                                        var thirdsuccess = PWWrappers.aaApi_CopyAccessControl(IntPtr.Zero, (int)PWConstants.AcObjectType.Blob, engdataprojectID, 0, 0, 0, (int)PWConstants.AcObjectType.Blob, subfolderId, 0);
                                    }
                                }
                                else if (folderprefix.ToUpper() == "SHEETS")
                                {
                                    if (sheetsprojectID > 0)
                                    {
                                        // Same two copies, from the Sheets template.
                                        var secondsuccess = PWWrappers.aaApi_CopyAccessControl(IntPtr.Zero, (int)PWConstants.AcObjectType.Project, sheetsprojectID, 0, 0, 0, (int)PWConstants.AcObjectType.Project, subfolderId, 0);
                                        var thirdsuccess = PWWrappers.aaApi_CopyAccessControl(IntPtr.Zero, (int)PWConstants.AcObjectType.Blob, sheetsprojectID, 0, 0, 0, (int)PWConstants.AcObjectType.Blob, subfolderId, 0);
                                    }
                                }
                            }
                        }
                        // Freed whether or not the buffer had rows.
                        PWWrappers.aaApi_DmsDataBufferFree(reschildDataHandle);
                    }
                }
            }

            // Returns true whenever the member is not null, whatever the copy calls returned.
            return true;
        }
        #endregion


        #region changetoPW6

        /// <summary>
        /// Walks each survey folder's subtree and then each engineering folder's subtree
        /// breadth-first, applying that folder's selected member and member access list to every
        /// folder in it with no sub-item flags.
        /// </summary>
        public void updateSurvEngPermissions()
        {
            foreach (var survfold in SurveyFolders)
            {
                // Only the folder with prefix "300" and an empty suffix is skipped; a "300" folder
                // with any suffix is still processed.
                if (survfold.folderprefix == "300" && survfold.foldersuffix == "")
                {
                    //dont change permissions - already done when creating the PID
                }
                else {
                    var foldersList = new List<int>();
                    foldersList.Add(survfold.PWFolderID);
                    do
                    {

                         // Every folder in the subtree receives the top folder's selMember and a
                         // fresh List copy of its MembersAccess, created by ToList on each call.
                         UpdateAccessonFolder(foldersList[0], survfold.selMember,survfold.MembersAccess.ToList(), (PWConstants.SubItemAccessFlags)0);
                        // Child IDs are read by index from this selection straight after it is
                        // made, then queued behind the current folder.
                        var childDataHandle = PWWrappers.aaApi_SelectChildProjects(foldersList[0]);
                        if (childDataHandle > 0)
                        {
                            for (int j = 0; j <= childDataHandle - 1; ++j)
                            {
                                int folderId = PWWrappers.aaApi_GetProjectNumericProperty((int)PWConstants.ProjectProperty.ProjectId, j);
                                foldersList.Add(folderId);
                            }
                        }
                        foldersList.RemoveAt(0);

                    } while (foldersList.Count > 0);
                }
            }

           




            foreach (var engfold in EngFolders)
            {
                // Only the folder with prefix "400" and an empty suffix is skipped; "400" folders
                // with a suffix are walked like the rest.
                if (engfold.folderprefix == "400" && engfold.foldersuffix == "")
                {
                    //dont change permissions - already done when creating the PID

                }
                else
                {
                    var foldersList = new List<int>();
                    foldersList.Add(engfold.PWFolderID);
                    do
                    {

                        // Same per-folder update as the survey pass, using the engineering
                        // folder's selMember and MembersAccess.
                        UpdateAccessonFolder(foldersList[0], engfold.selMember, engfold.MembersAccess.ToList(), (PWConstants.SubItemAccessFlags)0);
                        var childDataHandle = PWWrappers.aaApi_SelectChildProjects(foldersList[0]);
                        if (childDataHandle > 0)
                        {
                            for (int j = 0; j <= childDataHandle - 1; ++j)
                            {
                                int folderId = PWWrappers.aaApi_GetProjectNumericProperty((int)PWConstants.ProjectProperty.ProjectId, j);
                                foldersList.Add(folderId);
                            }
                        }
                        // Dropping the processed head after its children are queued keeps the walk
                        // breadth-first until the queue is empty.
                        foldersList.RemoveAt(0);

                    } while (foldersList.Count > 0);
                }
            }

            

        }
        #endregion
    }
}

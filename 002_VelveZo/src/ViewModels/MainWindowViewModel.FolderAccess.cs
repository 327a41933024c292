/*
 * Rewrites a folder's access control lists through the ODOTPWWrappers native calls. One method
 * merges a set of external user lists into the folder's rows; the other swaps one named user list
 * for another. Both follow the same pipeline: select the folder's entry-level and subitem-level
 * access buffers, read each row's workflow, state, mask, member id and type, build a managed list
 * of ObjectAccessEntry values, copy it into unmanaged memory, free the native buffer, then pass
 * one or two ObjectAccessSet blocks to aaApi_ApplyAccessControlList with the caller's
 * SubItemAccessFlags. Outcomes are reported through updateProgressBar, and each method returns
 * false only when an exception is caught. On the normal path, each selected buffer is freed once
 * its rows are read, and the unmanaged blocks are freed after the apply call, or at once when no
 * apply is made.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Serialization;
using System.Xml.Linq;
using System.Xml.XPath;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using Newtonsoft.Json;
using VelveZo.Models;
using VelveZo.Views;
using ODOTPWWrappers;
using SimpleImpersonation;
using System.Windows.Media;
using static ODOTPWWrappers.PWConstants;
using ODOTPWWrappers.Models;
using static ODOTPWWrappers.PWWrappers;


namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Merges externalsAccess into the folder's entry and subitem ACLs, using the mainUL row as
        /// a template. Rows for user lists named in externalsAccess get either the Read flag or the
        /// main list's mask. Rows marked Remove are dropped, and all other rows are copied
        /// unchanged. Read_Write lists that are not yet on the ACL are appended with the main
        /// list's workflow, state and mask. Returns true even when the native apply fails or mainUL
        /// is null; it returns false only after an exception.
        /// </summary>
        public bool UpdateAccessonFolder(int folderID, Models.External mainUL, List<Models.External> externalsAccess, SubItemAccessFlags subitemAccess)
        {
            try
            {
                #region Updating Entry(list) access for main user list
                // With no main user list there is no template mask, so nothing is read or applied
                // and the method goes straight to returning true.
                if (mainUL != null)
                {
                    // Selects the folder's entry-level ACL rows; the subitem block below uses the
                    // same call with 4 as its second argument. The returned buffer is released
                    // with aaApi_DmsDataBufferFree in both branches below.
                    IntPtr buffer = PWWrappers.aaApi_SelectAccessControlDataBuffer(16, 2, folderID);
                    int count = PWWrappers.aaApi_DmsDataBufferGetCount(buffer);

                    // Sized from count but replaced by tempList.ToArray() when the list is
                    // rebuilt. If it is not rebuilt, only its length reaches accessSettings[0],
                    // and that set is filtered out before the apply call.
                    ObjectAccessEntry[] outputArray = new ObjectAccessEntry[count];
                    List<ObjectAccessEntry> tempList = new List<ObjectAccessEntry>();

                    // Stays IntPtr.Zero unless the entry list is rebuilt; it is freed after the
                    // apply call together with the subitem block.
                    IntPtr objectAccessEntryList = IntPtr.Zero;
                    // Member ids already handled from ACL rows, so the second pass over
                    // externalsAccess adds no second entry for them.
                    List<int> addedUsers = new List<int>();

                    // Mask, workflow and state of the main user list's row. If mainaccessAll stays
                    // 0 (no matching row, an empty buffer, or a zero mask), the entry list is left
                    // as it is. mainworkflowId and mainstateId are overwritten later by the
                    // subitem scan when it finds the main list there.
                    int mainaccessAll = 0, mainworkflowId = 0, mainstateId = 0;
                    #region Creating main user list access list and get main wotkfolwid and stateid
                    // Finds the first USERLIST row whose member id equals mainUL.memberID; the
                    // break keeps that first match when the list appears under several
                    // workflow/state rows.
                    for (int i = 0; i < count; i++)
                    {
                        int memberId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)ODOTPWWrappers.PWConstants.PWAccessControlProperty.MemberID, i);
                        int memberType = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)ODOTPWWrappers.PWConstants.PWAccessControlProperty.MemberType, i);

                        if (memberType == (int)ODOTPWWrappers.PWConstants.MemberType.USERLIST)
                        {
                            if (memberId == mainUL.memberID)
                            {
                                mainaccessAll = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)ODOTPWWrappers.PWConstants.PWAccessControlProperty.AccessMask, i);
                                mainworkflowId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)ODOTPWWrappers.PWConstants.PWAccessControlProperty.WorkFlowID, i);
                                mainstateId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)ODOTPWWrappers.PWConstants.PWAccessControlProperty.StateID, i);
                                break;
                            }
                        }
                    }
                    #endregion
                    // The list is rebuilt only when the main list's mask is known, because
                    // Read_Write rows copy that mask.
                    if (mainaccessAll != 0)                 // Total List/Entry
                    {
                        // Decides for each row whether it is copied, rewritten or dropped.
                        // Example: mainUL is 10 with mask M, and the externals are 20 Read, 30
                        // Read_Write, 40 Remove and 50 Read_Write. Rows 10, 20, 30, 40 and a group
                        // row give: 10 unchanged, 20 with the Read flag, 30 with M, 40 dropped,
                        // and the group row unchanged. The next loop then appends 50 with M and
                        // the main list's workflow and state.
                        for (int i = 0; i < count; i++)
                        {
                            int workflowId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)ODOTPWWrappers.PWConstants.PWAccessControlProperty.WorkFlowID, i);
                            int stateId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)ODOTPWWrappers.PWConstants.PWAccessControlProperty.StateID, i);
                            int accessAll = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)ODOTPWWrappers.PWConstants.PWAccessControlProperty.AccessMask, i);
                            int MemId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)ODOTPWWrappers.PWConstants.PWAccessControlProperty.MemberID, i);
                            int memType = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)ODOTPWWrappers.PWConstants.PWAccessControlProperty.MemberType, i);

                            if (memType == (int)ODOTPWWrappers.PWConstants.MemberType.USERLIST)
                            {
                                // Only user-list rows are matched against externalsAccess.
                                // FirstOrDefault means a memberID listed twice in externalsAccess
                                // uses its first entry.
                                Models.External checkuserexit = externalsAccess.FirstOrDefault(x => x.memberID == MemId);
                                if (checkuserexit != null)
                                {
                                    // Recorded before the status check, so a removed list is not
                                    // re-added by the second loop either.
                                    addedUsers.Add(checkuserexit.memberID);
                                    int accessAllnew = 0;
                                    if (checkuserexit.status == Models.externStatus.Remove)
                                    {
                                        continue;       //skipp to add entry
                                    }
                                    // Access is compared case-sensitively with "Read" and
                                    // "Read_Write". A value other than these two also leaves the
                                    // row out, since neither branch adds it.
                                    if (checkuserexit.Access == "Read")
                                    {
                                        // The row keeps its workflow and state, but its mask
                                        // becomes the Read flag alone, whatever it held before.
                                        accessAllnew = (int)ODOTPWWrappers.PWConstants.AccessControlFlags.Read; // Read only change
                                        tempList.Add(new ObjectAccessEntry() { workflowId = workflowId, stateId = stateId, memberId = checkuserexit.memberID, memberType = checkuserexit.memberType, accessMask = accessAllnew });
                                    }
                                    else if (checkuserexit.Access == "Read_Write")
                                    {
                                        // Copies the main list's full entry mask, so this external
                                        // list gets the main list's rights on this row.
                                        accessAllnew = mainaccessAll; // read/write
                                        tempList.Add(new ObjectAccessEntry() { workflowId = workflowId, stateId = stateId, memberId = checkuserexit.memberID, memberType = checkuserexit.memberType, accessMask = accessAllnew });
                                    }
                                }
                                else
                                {
                                    // User lists not named in externalsAccess keep their row
                                    // exactly as read.
                                    tempList.Add(new ObjectAccessEntry() { workflowId = workflowId, stateId = stateId, memberId = MemId, memberType = memType, accessMask = accessAll });
                                }
                            }
                            else
                            {
                                // Rows for member types other than user lists are copied
                                // untouched.
                                tempList.Add(new ObjectAccessEntry() { workflowId = workflowId, stateId = stateId, memberId = MemId, memberType = memType, accessMask = accessAll });
                            }

                        }

                        // Second pass, for externals that had no row on this ACL. Only Read_Write
                        // lists produce a new entry here; Remove and Read lists are only recorded
                        // as handled.
                        foreach (Models.External curexternal in externalsAccess)
                        {
                            if (addedUsers.Exists(x => x == curexternal.memberID))
                            {
                                continue;
                            }
                            if (curexternal.status == Models.externStatus.Remove)
                            {
                                addedUsers.Add(curexternal.memberID);
                                continue;
                            }
                            if (curexternal.Access == "Read")
                            {
                                addedUsers.Add(curexternal.memberID);
                                continue;
                            }
                            else if (curexternal.Access == "Read_Write")
                            {
                                addedUsers.Add(curexternal.memberID);
                                // New rows take the main list's workflow, state and mask found by
                                // the first scan.
                                tempList.Add(new ObjectAccessEntry() { workflowId = mainworkflowId, stateId = mainstateId, memberId = curexternal.memberID, memberType = curexternal.memberType, accessMask = mainaccessAll });
                            }
                        }


                        outputArray = tempList.ToArray();

                        // One contiguous unmanaged block holds the entries back to back, each at
                        // offset x * SizeOf(ObjectAccessEntry). This lets the whole array be
                        // passed as one pointer in ObjectAccessSet.entries.
                        objectAccessEntryList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectAccessEntry)) * outputArray.Length);
                        for (int x = 0; x < outputArray.Length; x++)
                        {
                            Marshal.StructureToPtr(outputArray[x], objectAccessEntryList + (x * Marshal.SizeOf(typeof(ObjectAccessEntry))), true);
                        }
                        // The native buffer is no longer needed once its rows are copied into
                        // managed entries.
                        ODOTPWWrappers.PWWrappers.aaApi_DmsDataBufferFree(buffer);
                    }
                    else
                    {
                        // when total access is nil for mainlist ..nothing changes for entry list
                        ODOTPWWrappers.PWWrappers.aaApi_DmsDataBufferFree(buffer);
                    }
                    #region Same for Subitem List
                    // Repeats the scan, rebuild and marshal steps for the subitem ACL, selected
                    // with 4 as the second argument instead of 2.
                    IntPtr subbuffer = PWWrappers.aaApi_SelectAccessControlDataBuffer(16, 4, folderID);
                    int subcount = PWWrappers.aaApi_DmsDataBufferGetCount(subbuffer);

                        ObjectAccessEntry[] subitemArray = new ObjectAccessEntry[subcount];
                        List<ObjectAccessEntry> tempsubList = new List<ObjectAccessEntry>();

                        IntPtr objectAccessSubItemEntryList = IntPtr.Zero;
                        List<int> addedsubUsers = new List<int>();

                        // Plays the role of mainaccessAll for the subitem list. The subitem list
                        // is rebuilt only when this is nonzero, independently of the entry list.
                        int mainsubaccessAll = 0;

                        #region Creating main user list access list and get main wotkfolwid and stateid 
                        for (int i = 0; i < subcount; i++)
                        {
                            int memberId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.MemberID, i);
                            int memberType = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.MemberType, i);

                            if (memberType == (int)PWConstants.MemberType.USERLIST)
                            {
                                if (memberId == mainUL.memberID)
                                {

                                    mainsubaccessAll = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.AccessMask, i);
                                    // Overwrites the workflow and state taken from the entry list.
                                    // If the main list has no subitem row, the entry-list values
                                    // remain and are used for appended subitem rows.
                                    mainworkflowId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.WorkFlowID, i);
                                    mainstateId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.StateID, i);
                                    break;
                                }
                            }
                        }
                        #endregion

                        if (mainsubaccessAll != 0)                     // Total List/Entry
                        {
                            for (int i = 0; i < subcount; i++)
                            {
                                int workflowId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.WorkFlowID, i);
                                int stateId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.StateID, i);
                                int accessAll = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.AccessMask, i);
                                int MemId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.MemberID, i);
                                int memType = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.MemberType, i);

                                if (memType == (int)PWConstants.MemberType.USERLIST)
                                {
                                    // Same per-row rules as the entry list, except that Read_Write
                                    // copies the main list's subitem mask, which can differ from
                                    // its entry mask.
                                    Models.External checkuserexit = externalsAccess.FirstOrDefault(x => x.memberID == MemId);
                                    if (checkuserexit != null)
                                    {
                                        // addedsubUsers is kept apart from addedUsers, so each
                                        // list decides on its own which externals still need a new
                                        // row.
                                        addedsubUsers.Add(checkuserexit.memberID);
                                        int accessAllnew = 0;
                                        if (checkuserexit.status == Models.externStatus.Remove)
                                        {
                                            continue;       //skipp to add entry
                                        }
                                        if (checkuserexit.Access == "Read")
                                        {
                                            accessAllnew = (int)ODOTPWWrappers.PWConstants.AccessControlFlags.Read; // Read only change
                                            tempsubList.Add(new ObjectAccessEntry() { workflowId = workflowId, stateId = stateId, memberId = checkuserexit.memberID, memberType = checkuserexit.memberType, accessMask = accessAllnew });
                                        }
                                        else if (checkuserexit.Access == "Read_Write")
                                        {
                                            accessAllnew = mainsubaccessAll; // read/write
                                            tempsubList.Add(new ObjectAccessEntry() { workflowId = workflowId, stateId = stateId, memberId = checkuserexit.memberID, memberType = checkuserexit.memberType, accessMask = accessAllnew });
                                        }
                                    }
                                    else
                                    {
                                        tempsubList.Add(new ObjectAccessEntry() { workflowId = workflowId, stateId = stateId, memberId = MemId, memberType = memType, accessMask = accessAll });
                                    }
                                }
                                else
                                {
                                    tempsubList.Add(new ObjectAccessEntry() { workflowId = workflowId, stateId = stateId, memberId = MemId, memberType = memType, accessMask = accessAll });
                                }

                            }

                            foreach (Models.External curexternal in externalsAccess)
                            {
                                if (addedsubUsers.Exists(x => x == curexternal.memberID))
                                {
                                    continue;
                                }
                                if (curexternal.status == Models.externStatus.Remove)        // ignore deleted users
                                {
                                    addedsubUsers.Add(curexternal.memberID);
                                    continue;
                                }

                                if (curexternal.Access == "Read")
                                {
                                    addedsubUsers.Add(curexternal.memberID);
                                    continue;
                                }
                                else if (curexternal.Access == "Read_Write")
                                {
                                    addedsubUsers.Add(curexternal.memberID);
                                    // Appended subitem rows use mainsubaccessAll plus whatever
                                    // workflow and state were last stored in mainworkflowId and
                                    // mainstateId.
                                    tempsubList.Add(new ObjectAccessEntry() { workflowId = mainworkflowId, stateId = mainstateId, memberId = curexternal.memberID, memberType = curexternal.memberType, accessMask = mainsubaccessAll });
                                }
                            }


                            subitemArray = tempsubList.ToArray();
                            // Laid out the same way as the entry block; it must stay allocated
                            // until the apply call has run.
                            objectAccessSubItemEntryList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectAccessEntry)) * subitemArray.Length);
                            for (int x = 0; x < subitemArray.Length; x++)
                            {
                                Marshal.StructureToPtr(subitemArray[x], objectAccessSubItemEntryList + (x * Marshal.SizeOf(typeof(ObjectAccessEntry))), true);
                            }
                            ODOTPWWrappers.PWWrappers.aaApi_DmsDataBufferFree(subbuffer);
                        }
                        else
                        {
                            // when total access is nil for mainlist ..nothing changes for entry list
                            ODOTPWWrappers.PWWrappers.aaApi_DmsDataBufferFree(subbuffer);
                        }
                    #endregion same for subitem

                    // The apply call is made if either list was rebuilt, and only the rebuilt sets
                    // are passed to it, so a list that was not rebuilt stays as it is.
                    if ((mainaccessAll != 0) || (mainsubaccessAll != 0))
                    {

                        // Index 0 holds the entry set and index 1 the subitem set; the Where
                        // filter below depends on this order.
                        ObjectAccessSet[] accessSettings = new ObjectAccessSet[2];

                        // Populate accessSettings array with your data
                        accessSettings[0].objectType = (uint)ODOTPWWrappers.PWConstants.PWDocFlags.DM_ACLENTRY;
                        accessSettings[0].entryCount = Convert.ToUInt32(outputArray.Length);
                        accessSettings[0].entries = objectAccessEntryList;

                        accessSettings[1].objectType = (uint)ODOTPWWrappers.PWConstants.PWDocFlags.DM_ACLSUBENTRY;
                        accessSettings[1].entryCount = Convert.ToUInt32(subitemArray.Length);
                        accessSettings[1].entries = objectAccessSubItemEntryList;
                        // Keeps index 0 only if the entry list was rebuilt, and index 1 only if
                        // the subitem list was. For example, with only the subitem list rebuilt,
                        // just the subitem set remains and count1 is 1.
                        accessSettings = accessSettings.Where((x, i) => i == 0 ? mainaccessAll != 0 : mainsubaccessAll != 0).ToArray();

                        // Allocate memory for the array of structs
                        IntPtr objectAccessSetList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectAccessSet)) * accessSettings.Length);

                        // Copy each struct to unmanaged memory
                        for (int i = 0; i < accessSettings.Length; i++)
                        {
                            // Each ObjectAccessSet is copied by value into the unmanaged array.
                            // Its entries field still points at an entry block, which is why those
                            // blocks are freed only after the apply call.
                            Marshal.StructureToPtr(accessSettings[i], objectAccessSetList + (i * Marshal.SizeOf(typeof(ObjectAccessSet))), true);
                        }

                        // Call the function
                        int count1 = accessSettings.Length;
                        // Passes the folder id, the set count, the set array and the subitemAccess
                        // flags. The bool result only selects the log message and does not change
                        // the return value.
                        bool success = PWWrappers.aaApi_ApplyAccessControlList((int)PWConstants.PWDocFlags.DM_ACL_OBJ_FOLDER, folderID, 0, count1, objectAccessSetList, (int)subitemAccess);
                        if (success)
                        {
                            updateProgressBar(0, "", Models.LogTypes.Message, "Applied Access Control to external folder " + folderID.ToString(), Colors.White);
                        }
                        else
                        {
                            // The message and detail of the last native error are joined with "; "
                            // into the logged text.
                            string errevent = ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorMessage() + "; " + ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorDetail();
                            updateProgressBar(0, "", Models.LogTypes.Error, "Failed to apply Access Control to external folder " + folderID.ToString() + " \n" + errevent, Colors.Red);
                        }

                        // Frees run after the apply call, which reads these blocks. Freeing
                        // IntPtr.Zero, as for a list that was not rebuilt, does nothing.
                        Marshal.FreeHGlobal(objectAccessEntryList);
                        Marshal.FreeHGlobal(objectAccessSubItemEntryList);
                        Marshal.FreeHGlobal(objectAccessSetList);
                    }
                }
                #endregion folnal
                // Reached also when the apply failed or nothing changed; only a caught exception
                // yields false.
                return true;
            }
            catch (Exception ex)
            {
                // Any exception raised in the try block is logged with the folder id and turned
                // into a false result.
                updateProgressBar(0, "", Models.LogTypes.Error, "Unknown error accured when applying Access Control to external folder " + folderID.ToString() + " \n" + ex.Message.ToString(), Colors.Red);
                return false;
            }
        }

        /// <summary>
        /// Replaces the user list named replaceName with list userlistId on the folder's entry and
        /// subitem ACLs, each side scanned on its own. The matching rows are dropped, and their
        /// mask moves to a single new row for userlistId with workflow and state 0. Any existing
        /// row of userlistId is also dropped, so only that new row remains. The apply call runs
        /// when either side found replaceName, and a side that did not passes a set with zero
        /// entries. Returns true unless an exception is caught.
        /// </summary>
        public bool replaceAccessList(int folderID, int userlistId, string replaceName, SubItemAccessFlags subitemAccess)
        {
            try
            {
                // Set when a row's user-list name equals replaceName. Without it, the entry list
                // is cleared instead of being given a new row.
                bool replaceuserfound = false;
                // Mask for the new row. A replaceName match overwrites it, and a userlistId row
                // overwrites it too, so the last such row in buffer order wins. Example: row X
                // (replaceName, mask A) followed by row U (userlistId, mask B) leaves B.
                int accessAll = (int)ODOTPWWrappers.PWConstants.AccessControlFlags.Read;
                #region Updating Entry(list) access for main user list

                IntPtr buffer = PWWrappers.aaApi_SelectAccessControlDataBuffer(16, 2, folderID);
                int count = PWWrappers.aaApi_DmsDataBufferGetCount(buffer);

                ObjectAccessEntry[] outputArray = new ObjectAccessEntry[count];
                List<ObjectAccessEntry> tempList = new List<ObjectAccessEntry>();
                for (int i = 0; i < count; i++)
                {
                    // Set for rows of the replaced list and of the target list, so those rows are
                    // left out of the copied list.
                    bool skipaccesslist = false;
                    int workflowId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)PWConstants.PWAccessControlProperty.WorkFlowID, i);
                    int stateId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)PWConstants.PWAccessControlProperty.StateID, i);
                    int accessAlls = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)PWConstants.PWAccessControlProperty.AccessMask, i);
                    int MemId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)PWConstants.PWAccessControlProperty.MemberID, i);
                    int memberType = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)PWConstants.PWAccessControlProperty.MemberType, i);

                    if (memberType == (int)PWConstants.MemberType.USERLIST)
                    {
                        // Selects the user list by id and, when the selection is not empty, reads
                        // the name at index 0 to compare with replaceName.
                        int exist = PWWrappers.aaApi_SelectUserList(MemId);
                        if (exist > 0)
                        {
                            string name = PWWrappers.aaApi_GetUserListStringProperty(PWConstants.UserListProperty.UL_SZNAME, 0);
                            // Both names go through ToUpper, so case differences are ignored. If
                            // the same list matches on several workflow/state rows, each of those
                            // rows is dropped.
                            if (name.ToUpper() == replaceName.ToUpper())
                            {
                                accessAll = accessAlls;
                                replaceuserfound = true;
                                skipaccesslist = true;
                            }
                        }

                        // Runs even when the name also matched, so a row of userlistId itself is
                        // never copied and its mask replaces accessAll.
                        if (MemId == userlistId)        // set the acces settings form the previous user only for the new user
                        {
                            accessAll = accessAlls;
                            skipaccesslist = true;
                        }
                    }
                    if (skipaccesslist == false)
                    {
                        tempList.Add(new ObjectAccessEntry() { workflowId = workflowId, stateId = stateId, memberId = MemId, memberType = memberType, accessMask = accessAlls });
                    }

                }
                
                // Nothing to replace on this side; clearing the list makes its set carry zero
                // entries.
                if (replaceuserfound == false)
                {
                    tempList.Clear();
                }
                else
                {
                    // The single new row has workflow and state 0. Rows the replaced list had
                    // under several workflow/state pairs therefore collapse into this one row with
                    // the last mask seen.
                    tempList.Add(new ObjectAccessEntry() { workflowId = 0, stateId = 0, memberId = userlistId, memberType = (int)PWConstants.MemberType.USERLIST, accessMask = accessAll });
                }

                outputArray = tempList.ToArray();
                // Contiguous unmanaged copy of the entries, each at offset x *
                // SizeOf(ObjectAccessEntry), freed only after the apply call or in the no-match
                // branch.
                IntPtr objectAccessEntryList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectAccessEntry)) * outputArray.Length);

                for (int x = 0; x < outputArray.Length; x++)
                {
                    Marshal.StructureToPtr(outputArray[x], objectAccessEntryList + (x * Marshal.SizeOf(typeof(ObjectAccessEntry))), true);
                }
                // Released once its rows are copied, before the subitem buffer is selected.
                ODOTPWWrappers.PWWrappers.aaApi_DmsDataBufferFree(buffer);
                #endregion

                #region Same for Subitem List

                // The subitem side keeps its own found flag and mask, so the two sides can differ
                // in outcome.
                bool subitemreplaceuserfound = false;
				// Worked folder specific
				int subaccessAll = 22;
				// Read with the same arguments as the subitem scan in UpdateAccessonFolder.
				IntPtr subbuffer = PWWrappers.aaApi_SelectAccessControlDataBuffer(16, 4, folderID);
                int subcount = PWWrappers.aaApi_DmsDataBufferGetCount(subbuffer);
                
                List<ObjectAccessEntry> tempsubList = new List<ObjectAccessEntry>();
                for (int i = 0; i < subcount; i++)
                {

                    bool subskipaccesslist = false;
                    int workflowId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.WorkFlowID, i);
                    int stateId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.StateID, i);
                    int accessAlls = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.AccessMask, i);
                    int MemId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.MemberID, i);
                    int memberType = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(subbuffer, (int)PWConstants.PWAccessControlProperty.MemberType, i);
                    if (memberType == (int)PWConstants.MemberType.USERLIST)
                    {
                        int exist = PWWrappers.aaApi_SelectUserList(MemId);
                        if (exist > 0)
                        {
                            string name = PWWrappers.aaApi_GetUserListStringProperty(PWConstants.UserListProperty.UL_SZNAME, 0);
                            if (name.ToUpper() == replaceName.ToUpper())
                            {
                                subaccessAll = accessAlls;
                                subitemreplaceuserfound = true;
                                subskipaccesslist = true;
                            }
                        }

                        if (MemId == userlistId)        // set the acces settings form the previous user only for the new user
                        {
                            subaccessAll = accessAlls;
                            subskipaccesslist = true;
                        }
                    }
                    if (subskipaccesslist == false)
                    {
                        tempsubList.Add(new ObjectAccessEntry() { workflowId = workflowId, stateId = stateId, memberId = MemId, memberType = memberType, accessMask = accessAlls });
                    }

                }

                // As on the entry side, a missing match empties this side's list instead of adding
                // a replacement row.
                if (subitemreplaceuserfound == false)
                {
                    tempsubList.Clear();
                }
                else
                {
                    tempsubList.Add(new ObjectAccessEntry() { workflowId = 0, stateId = 0, memberId = userlistId, memberType = (int)PWConstants.MemberType.USERLIST, accessMask = subaccessAll });
                }

                ObjectAccessEntry[] subitemArray = tempsubList.ToArray();

                IntPtr objectAccessSubItemEntryList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectAccessEntry)) * subitemArray.Length);

                for (int x = 0; x < subitemArray.Length; x++)
                {
                    Marshal.StructureToPtr(subitemArray[x], objectAccessSubItemEntryList + (x * Marshal.SizeOf(typeof(ObjectAccessEntry))), true);
                }
                ODOTPWWrappers.PWWrappers.aaApi_DmsDataBufferFree(subbuffer);

                #endregion


                // When neither side found replaceName, both blocks are freed without any apply
                // call, and the folder's ACL is not touched.
                if ((subitemreplaceuserfound == false) && (replaceuserfound == false))
                {
                    Marshal.FreeHGlobal(objectAccessEntryList);
                    Marshal.FreeHGlobal(objectAccessSubItemEntryList);
                }
                else
                {
                    // Allocate memory for the array of structs
                    ObjectAccessSet[] accessSettings = new ObjectAccessSet[2];

                    // Populate accessSettings array with your data
                    accessSettings[0].objectType = (uint)PWConstants.PWDocFlags.DM_ACLENTRY;
                    // Both sets are always sent here, unlike in UpdateAccessonFolder, which
                    // filters out sets that were not rebuilt. A cleared side simply has entryCount
                    // 0.
                    accessSettings[0].entryCount = Convert.ToUInt32(outputArray.Length);
                    accessSettings[0].entries = objectAccessEntryList;

                    accessSettings[1].objectType = (uint)PWConstants.PWDocFlags.DM_ACLSUBENTRY;
                    accessSettings[1].entryCount = Convert.ToUInt32(subitemArray.Length);
                    accessSettings[1].entries = objectAccessSubItemEntryList;


                    IntPtr objectAccessSetList = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(ObjectAccessSet)) * accessSettings.Length);

                    // Copy each struct to unmanaged memory
                    for (int i = 0; i < accessSettings.Length; i++)
                    {
                        Marshal.StructureToPtr(accessSettings[i], objectAccessSetList + (i * Marshal.SizeOf(typeof(ObjectAccessSet))), true);
                    }

                    // Call the function
                    int count1 = accessSettings.Length;
                    // Same native call and logging as in UpdateAccessonFolder. A false result is
                    // logged, but the method still returns true.
                    bool success = PWWrappers.aaApi_ApplyAccessControlList((int)PWConstants.PWDocFlags.DM_ACL_OBJ_FOLDER, folderID, 0, count1, objectAccessSetList, (int)subitemAccess);
                    if (success)
                    {
                        updateProgressBar(0, "", Models.LogTypes.Message, "Applied Access Control to external folder " + folderID.ToString(), Colors.White);
                    }
                    else
                    {
                        string errevent = ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorMessage() + "; " + ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorDetail();
                        updateProgressBar(0, "", Models.LogTypes.Error, "Failed to apply Access Control to external folder " + folderID.ToString() + " \n" + errevent, Colors.Red);
                    }

                    // Freed only after the apply call, because the set array points into these
                    // blocks.
                    Marshal.FreeHGlobal(objectAccessEntryList);
                    Marshal.FreeHGlobal(objectAccessSubItemEntryList);
                    Marshal.FreeHGlobal(objectAccessSetList);
                }

                // Returned whether the apply succeeded, failed or was skipped for lack of a match.
                return true;
            }
            catch (Exception ex)
            {
                // Exceptions from the native wrappers or from marshalling are logged with the
                // folder id and reported as false.
                updateProgressBar(0, "", Models.LogTypes.Error, "Unknown error accured when applying Access Control to external folder " + folderID.ToString() + " \n" + ex.Message.ToString(), Colors.Red);
                return false;
            }
        }
    }
}

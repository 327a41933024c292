/*
 * Edits access-control lists and user lists through the PW wrapper calls, and copies configuration
 * blocks from one folder to another. The two access-list methods share one flow: read a folder's
 * two access buffers (types 2 and 4), copy their entries into managed lists, add or replace the
 * entry for one user list, marshal each list into unmanaged memory, and apply both sets in a
 * single call. createUserList and fillUserList look up or create a per-project user list and add
 * members to it. Every outcome is reported through updateProgressBar, which adds log entries on
 * the UI thread.
 */
using ODOTPWWrappers;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using static ODOTPWWrappers.PWConstants;
using PW = ODOTPWWrappers.PWWrappers;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region private methods
        /// <summary>
        /// Adds userlistId to both access lists of folderID without touching the entries already
        /// there. It returns false only when an exception is caught; a failed apply is logged and
        /// still returns true. The mask arguments are used only for a list that does not already
        /// hold userlistId.
        /// </summary>
        public bool addAccessList(int folderID, int userlistId, int FolderAcceMask, int DocAcceMask, PWConstants.SubItemAccessFlags subitemAccess)
        {
            try
            {
                // found is set when the folder list already holds userlistId. Together with found2
                // it decides whether anything is applied at the end.
                bool found = false;
                //Get Source Access list
                IntPtr prop = PW.aaApi_SelectAccessControlDataBuffer(16, 2, folderID, 0, 0, 0, 0);
                // The buffer stays allocated while its rows are read by index j and is freed only
                // after the copy below.
                int count = PW.aaApi_DmsDataBufferGetCount(prop);

                var oas = new PW.ObjectAccessEntry[count];

                //Set Access list folder
                List<PW.ObjectAccessEntry> fall = new List<PW.ObjectAccessEntry>();
                for (int j = 0; j < oas.Length; j++)
                {
                    // Property indices 4, 5, 8, 7 and 6 give each row's workflow, state, access
                    // mask, member id and member type, in the same fields later written to
                    // ObjectAccessEntry.
                    int worflowID = PW.aaApi_DmsDataBufferGetNumericProperty(prop, 4, j);
                    int stateID = PW.aaApi_DmsDataBufferGetNumericProperty(prop, 5, j);
                    int acmask = PW.aaApi_DmsDataBufferGetNumericProperty(prop, 8, j);
                    int memberId = PW.aaApi_DmsDataBufferGetNumericProperty(prop, 7, j);
                    int memberType = PW.aaApi_DmsDataBufferGetNumericProperty(prop, 6, j);
                    // Type 3 is the member type this method also uses for userlistId, so only rows
                    // of that type can match it.
                    if (memberType == 3)
                    {
                        var userlist = PW.aaApi_SelectUserList(memberId);
                        if (memberId == userlistId)
                        {
                            // When the list is already present, its current mask replaces the
                            // argument. The existing row is then copied unchanged and no new one
                            // is added.
                            FolderAcceMask = acmask;
                            found = true;
                        }
                    }
                    // Every row is kept in its original order, including the matching one, so the
                    // rebuilt list applied later loses nothing.
                    fall.Add(new PW.ObjectAccessEntry
                    {
                        workflowId = worflowID,
                        stateId = stateID,
                        memberId = memberId,
                        memberType = memberType,
                        accessMask = acmask
                    });
                }
                if (found)
                {
                    //Don't add it becuase it already exists
                }
                else
                {
                    // Appended at workflow 0 and state 0, after all existing rows. For example,
                    // three existing rows with no match give four entries.
                    fall.Add(new PW.ObjectAccessEntry
                    {
                        workflowId = 0,
                        stateId = 0,
                        memberId = userlistId,
                        memberType = 3,
                        accessMask = FolderAcceMask
                    });
                }



                oas = fall.ToArray();
                // One contiguous unmanaged block holds every entry. With four entries it is four
                // times the struct size, and listPtrToFree must be freed on every exit path that
                // reaches the apply step.
                var listPtrToFree = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PW.ObjectAccessEntry)) * oas.Length);
                for (int i = 0; i < oas.Length; i++)
                {
                    // Entry i is written at byte offset i times the struct size, so the native
                    // side reads the block as an array.
                    Marshal.StructureToPtr(oas[i], listPtrToFree + (i * Marshal.SizeOf(typeof(PW.ObjectAccessEntry))), true);
                }
                // Freed only after every row has been copied into managed entries.
                PW.aaApi_DmsDataBufferFree(prop);

                //Set Access List for Documents
                bool found2 = false;
                //Get Doc Access list
                IntPtr propD = PW.aaApi_SelectAccessControlDataBuffer(16, 4, folderID, 0, 0, 0, 0);
                // Same pass as above for the buffer selected with type 4, with its own found2 flag
                // and the DocAcceMask argument.
                int countD = PW.aaApi_DmsDataBufferGetCount(propD);

                //Set Access list documents
                List<PW.ObjectAccessEntry> fallD = new List<PW.ObjectAccessEntry>();
                for (int j = 0; j < countD; j++)
                {
                    int worflowID = PW.aaApi_DmsDataBufferGetNumericProperty(propD, 4, j);
                    int stateID = PW.aaApi_DmsDataBufferGetNumericProperty(propD, 5, j);
                    int acmask = PW.aaApi_DmsDataBufferGetNumericProperty(propD, 8, j);
                    int memberId = PW.aaApi_DmsDataBufferGetNumericProperty(propD, 7, j);
                    int memberType = PW.aaApi_DmsDataBufferGetNumericProperty(propD, 6, j);
                    if (memberType == 3)
                    {
                        var userlist = PW.aaApi_SelectUserList(memberId);
                        if (memberId == userlistId)
                        {
                            // Same as for the folder list: the existing mask is kept and no
                            // duplicate entry is added.
                            DocAcceMask = acmask;
                            found2 = true;
                        }
                    }
                    fallD.Add(new PW.ObjectAccessEntry
                    {
                        workflowId = worflowID,
                        stateId = stateID,
                        memberId = memberId,
                        memberType = memberType,
                        accessMask = acmask
                    });
                }
                if (found2)
                {
                    //Don't add it becuase it already exists
                }
                else
                {
                    // Added only when no type-3 row in this list has userlistId.
                    fallD.Add(new PW.ObjectAccessEntry
                    {
                        workflowId = 0,
                        stateId = 0,
                        memberId = userlistId,
                        memberType = 3,
                        accessMask = DocAcceMask
                    });
                }



                // This array gives the entry count for the second set and the layout for
                // listPtrToFreeDoc.
                var oasc = fallD.ToArray();
                var listPtrToFreeDoc = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PW.ObjectAccessEntry)) * oasc.Length);
                for (int i = 0; i < oasc.Length; i++)
                {
                    Marshal.StructureToPtr(oasc[i], listPtrToFreeDoc + (i * Marshal.SizeOf(typeof(PW.ObjectAccessEntry))), true);
                }
                PW.aaApi_DmsDataBufferFree(propD);

                // When both lists already held userlistId, nothing changed: the buffers are freed
                // and nothing is applied. Otherwise the completed lists are applied.
                if (found && found2)
                {
                    Marshal.FreeHGlobal(listPtrToFree);
                    Marshal.FreeHGlobal(listPtrToFreeDoc);
                }
                else
                {
                    // Each set pairs an objectType with its entry block: 2 with the folder list
                    // and 4 with the document list, the same types used when the buffers were
                    // selected.
                    var pte = new PW.ObjectAccessSet[2];
                    pte[0].objectType = 2;
                    pte[0].entryCount = Convert.ToUInt32(oas.Length);
                    pte[0].entries = listPtrToFree;
                    pte[1].objectType = 4;
                    pte[1].entryCount = Convert.ToUInt32(oasc.Length);
                    pte[1].entries = listPtrToFreeDoc;

                    // The two set structs are marshalled into a third block whose address is
                    // passed to the apply call. The entry blocks it points to must stay allocated
                    // until that call returns.
                    var listPtrToFreeTemp = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PW.ObjectAccessSet)) * pte.Length);
                    for (int i = 0; i < pte.Length; i++)
                    {
                        Marshal.StructureToPtr(pte[i], listPtrToFreeTemp + (i * Marshal.SizeOf(typeof(PW.ObjectAccessSet))), true);
                    }
                    int interOLS2size = pte.Length;
                    // Both lists are sent even when only one of them changed. subitemAccess is
                    // passed as its integer value.
                    var ok = PW.aaApi_ApplyAccessControlList(2, folderID, 0, interOLS2size, listPtrToFreeTemp, (int)subitemAccess);
                    if (ok == true)
                    {
                        updateProgressBar(0.0, "", Models.LogTypes.Message, "Applied Access Control to external folder " + folderID,Colors.White);
                    }
                    else
                    {
                        #region"Error Message"
                        // The last error message and detail are read right after the failed call,
                        // before any other API call can replace them.
                        string errMessage = PW.aaApi_GetLastErrorMessage() + "; " + PW.aaApi_GetLastErrorDetail();
                        updateProgressBar(0.0, "", Models.LogTypes.Error, "Failed to apply Access Control to external folder " + folderID + " \n" + errMessage, Colors.Red);  
                        #endregion
                    }
                    // All three blocks are freed after the apply, whatever its result.
                    Marshal.FreeHGlobal(listPtrToFree);
                    Marshal.FreeHGlobal(listPtrToFreeDoc);
                    Marshal.FreeHGlobal(listPtrToFreeTemp);
                }

                return true;

            }
            catch (Exception e)
            {
                // An exception between allocation and the free calls leaves those blocks
                // allocated. The method then reports failure as false.
                updateProgressBar(0.0, "", Models.LogTypes.Error, "Unknown error accured when applying Access Control to external folder " + folderID + " \n" + e.Message.ToString(), Colors.Red);
                return false;
            }
        }

        /// <summary>
        /// Returns the id of a user list named after projName. It tries to create the list and, if
        /// creation fails, searches the existing lists for one with the same name.
        /// </summary>
        public int createUserList(string projName)
        {
            int userList = -1;
            // For projName "Alpha", the name is "Alpha Project Users" and the description is "User
            // list for Project Alpha". On success the new id is written into userList through ref.
            var createNewUlResult = PW.aaApi_CreateUserList(
                ref userList,
                1,
                0,
                projName + " Project Users",
                "User list for Project " + projName);
            // A failed create is assumed here to mean the name is already taken, so the existing
            // lists are searched by name.
            if (!createNewUlResult)
            {
                var allUserListsCount = PW.aaApi_SelectAllUserLists();
                for (int i = 0; i < allUserListsCount; i++)
                {
                    // Index i reads from the selection made by aaApi_SelectAllUserLists just
                    // above, so that call must come first.
                    string mbrname = PW.aaApi_GetUserListStringProperty(PWConstants.UserListProperty.UserlistName, i);
                    int id = PW.aaApi_GetUserListNumericProperty(PWConstants.UserListProperty.UserlistId, i);

                    // The comparison ignores case, so "ALPHA PROJECT USERS" matches for projName
                    // "Alpha". The first match ends the loop.
                    if (mbrname.ToUpper() == (projName + " Project Users").ToUpper())
                    {
                        userList = id;
                        updateProgressBar(0.0, "", Models.LogTypes.Message, "Found existing UserList, " + projName + " Project Users", Colors.White);
                        break;
                    }
                }
                // If no name matches, the value left in userList by the failed create call is
                // returned; it starts at -1.
                return userList;
            }
            else
            {
                updateProgressBar(0.0, "", Models.LogTypes.Message, "Created new UserList, " + projName + " Project Users",Colors.White);
                return userList;
            }
        }
        /// <summary>
        /// Adds extList as a type-3 member of newList. Returns true on success or when error id
        /// 56037 is reported, and false for any other error.
        /// </summary>
        public bool fillUserList(int newList, int extList)
        {
            var res = PW.aaApi_AddUserListMember(newList, 3, extList);
            if (!res)
            {
                int errNmbr = PW.aaApi_GetLastErrorId();
                // Error 56037 is logged as the members already being in the list and treated as
                // success.
                if (errNmbr == 56037)
                {
                    updateProgressBar(0.0, "", Models.LogTypes.Message, "All users already contained in User List", Colors.White);
                    return true;
                }
                else
                {
                    #region"Error Message"
                    updateProgressBar(0.0, "", Models.LogTypes.Error, "Failed to add all users to  UserList", Colors.Red); 
                    #endregion
                    return false;
                }
            }
            else
            {
                updateProgressBar(0.0, "", Models.LogTypes.Message, "added all users to User List", Colors.White);
                return true;
            }
        }

        /// <summary>
        /// Replaces user-list entries on folderID: it drops any entry for userlistId or for a list
        /// named "[TEMPLATE] Project Users", then adds userlistId with fixed masks. Unlike
        /// addAccessList, it always applies both lists and passes 0 as the sub-item flag.
        /// </summary>
        public bool assignedAccessList(int folderID, int userlistId)
        {
            try
            {
                #region"Get Current Setting for Folder"

                //Get Source Access cSecAclLstlist
                IntPtr prop = PW.aaApi_SelectAccessControlDataBuffer(16, 2, folderID, 0, 0, 0, 0);
                int count = PW.aaApi_DmsDataBufferGetCount(prop);

                var oas = new PW.ObjectAccessEntry[count];

                //Set Access list folder
                List<PW.ObjectAccessEntry> fall = new List<PW.ObjectAccessEntry>();
                for (int j = 0; j < count; j++)
                {
                    // Replace is reset for every row. Only type-3 rows can set it, so other member
                    // types are always kept.
                    bool Replace = false;
                    int worflowID = PW.aaApi_DmsDataBufferGetNumericProperty(prop, 4, j);
                    int stateID = PW.aaApi_DmsDataBufferGetNumericProperty(prop, 5, j);
                    int acmask = PW.aaApi_DmsDataBufferGetNumericProperty(prop, 8, j);
                    int memberId = PW.aaApi_DmsDataBufferGetNumericProperty(prop, 7, j);
                    int memberType = PW.aaApi_DmsDataBufferGetNumericProperty(prop, 6, j);
                    if (memberType == 3)
                    {
                        var userlist = PW.aaApi_SelectUserList(memberId);
                        if (userlist > 0)
                        {
                            // Index 0 reads the single list just selected by aaApi_SelectUserList.
                            // The name is read only when that call returned a value greater than
                            // 0.
                            string mbrname = PW.aaApi_GetUserListStringProperty(PWConstants.UserListProperty.UserlistName, 0);
                            // The template name is compared without regard to case, so each
                            // template entry is removed and replaced by the project's list.
                            if (mbrname.ToUpper() == "[TEMPLATE] Project Users".ToUpper())
                            {
                                Replace = true;
                            }
                        }
                        // Any existing entry for userlistId is also dropped, so the entry appended
                        // below is the only one for it and has the new mask.
                        if (memberId == userlistId)
                        {
                            Replace = true;
                        }
                    }
                    if (Replace == false)
                    {
                        fall.Add(new PW.ObjectAccessEntry
                        {
                            workflowId = worflowID,
                            stateId = stateID,
                            memberId = memberId,
                            memberType = memberType,
                            accessMask = acmask
                        });
                    }
                }


                #endregion

                #region"Set new Access List for one folder"
                // The folder list always gets userlistId with mask 4, whatever mask it held
                // before.
                fall.Add(new PW.ObjectAccessEntry
                {
                    workflowId = 0,
                    stateId = 0,
                    memberId = userlistId,
                    memberType = 3,
                    accessMask = 4
                });

                oas = fall.ToArray();
                var listPtrToFree = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PW.ObjectAccessEntry)) * oas.Length);
                for (int i = 0; i < oas.Length; i++)
                {
                    Marshal.StructureToPtr(oas[i], listPtrToFree + (i * Marshal.SizeOf(typeof(PW.ObjectAccessEntry))), true);
                }
                PW.aaApi_DmsDataBufferFree(prop);
                #endregion

                #region"recorded current setting of document access"
                //Set Access List for Documents
                //Get Doc Access list
                IntPtr propD = PW.aaApi_SelectAccessControlDataBuffer(16, 4, folderID, 0, 0, 0, 0);
                int countD = PW.aaApi_DmsDataBufferGetCount(propD);

                //Set Access list documents
                List<PW.ObjectAccessEntry> fallD = new List<PW.ObjectAccessEntry>();
                for (int j = 0; j < countD; j++)
                {
                    bool Replace = false;
                    int worflowID = PW.aaApi_DmsDataBufferGetNumericProperty(propD, 4, j);
                    int stateID = PW.aaApi_DmsDataBufferGetNumericProperty(propD, 5, j);
                    int acmask = PW.aaApi_DmsDataBufferGetNumericProperty(propD, 8, j);
                    int memberId = PW.aaApi_DmsDataBufferGetNumericProperty(propD, 7, j);
                    int memberType = PW.aaApi_DmsDataBufferGetNumericProperty(propD, 6, j);
                    if (memberType == 3)
                    {
                        var userlist = PW.aaApi_SelectUserList(memberId);
                        if (userlist > 0)
                        {
                            string mbrname = PW.aaApi_GetUserListStringProperty(PWConstants.UserListProperty.UserlistName, 0);
                            if (mbrname.ToUpper() == "[TEMPLATE] Project Users".ToUpper())
                            {
                                Replace = true;
                            }
                        }
                        if (memberId == userlistId)
                        {
                            Replace = true;
                        }
                    }
                    if (Replace == false)
                    {
                        fallD.Add(new PW.ObjectAccessEntry
                        {
                            workflowId = worflowID,
                            stateId = stateID,
                            memberId = memberId,
                            memberType = memberType,
                            accessMask = acmask
                        });
                    }
                }


                #endregion

                #region" Add new access list for Documents"
                // The document list always gets userlistId with mask 22.
                fallD.Add(new PW.ObjectAccessEntry
                {
                    workflowId = 0,
                    stateId = 0,
                    memberId = userlistId,
                    memberType = 3,
                    accessMask = 22
                });
                var oasc = fallD.ToArray();
                var listPtrToFreeDoc = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PW.ObjectAccessEntry)) * oasc.Length);
                for (int i = 0; i < oasc.Length; i++)
                {
                    Marshal.StructureToPtr(oasc[i], listPtrToFreeDoc + (i * Marshal.SizeOf(typeof(PW.ObjectAccessEntry))), true);
                }
                PW.aaApi_DmsDataBufferFree(propD);
                #endregion

                // The sets are built the same way as in addAccessList: objectType 2 with the
                // folder entries and 4 with the document entries.
                var pte = new PW.ObjectAccessSet[2];
                pte[0].objectType = 2;
                pte[0].entryCount = Convert.ToUInt32(oas.Length);
                pte[0].entries = listPtrToFree;
                pte[1].objectType = 4;
                pte[1].entryCount = Convert.ToUInt32(oasc.Length);
                pte[1].entries = listPtrToFreeDoc;

                var listPtrToFreeTemp = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(PW.ObjectAccessSet)) * pte.Length);
                for (int i = 0; i < pte.Length; i++)
                {
                    Marshal.StructureToPtr(pte[i], listPtrToFreeTemp + (i * Marshal.SizeOf(typeof(PW.ObjectAccessSet))), true);
                }
                int interOLS2size = pte.Length;
                // The last argument is 0 here, where addAccessList passes the caller's
                // subitemAccess.
                var ok = PW.aaApi_ApplyAccessControlList(2, folderID, 0, interOLS2size, listPtrToFreeTemp, 0);
                if (ok == true)
                {
                    updateProgressBar(0.0, "", Models.LogTypes.Message, "Applied Access Control List to Workset",Colors.White);
                }
                else
                {
                    #region"Error Message"
                    string errMessage = PW.aaApi_GetLastErrorMessage() + "; " + PW.aaApi_GetLastErrorDetail();
                    updateProgressBar(0.0, "", Models.LogTypes.Error, "Failed to apply Access Control List to Workset \n" + errMessage, Colors.Red);     
                    #endregion
                }

                Marshal.FreeHGlobal(listPtrToFree);
                Marshal.FreeHGlobal(listPtrToFreeDoc);
                Marshal.FreeHGlobal(listPtrToFreeTemp);


                // As in addAccessList, a failed apply is only logged and the method still returns
                // true.
                return true;
            }
            catch (Exception e)
            {
                updateProgressBar(0.0, "", Models.LogTypes.Error, "Unknown error accured when applying Access Control List to Workset \n" + e.Message.ToString(), Colors.Red);
                return false;
            }
        }
        /// <summary>
        /// Adds a coloured entry to _log and, when text is not empty, sets ProgressText. Every call
        /// in this file passes empty text and a colour, so each one only adds a log entry.
        /// </summary>
        private void updateProgressBar(double percent, string text, Models.LogTypes type = Models.LogTypes.Message, string logMsg = "", Color? msgColor = null)
        {
            // Dispatcher.Invoke runs the update synchronously on the UI thread, so calls from
            // worker threads can touch the bound collection and wait until it is updated.
            Application.Current.Dispatcher.Invoke((Action)(() =>
            {
                if (text != "")
                {
                    this.ProgressText = text;
                }
                // Without a colour no log entry is added, even if logMsg is set.
                if (msgColor.HasValue)
                {
                    var mBrush = new System.Windows.Media.SolidColorBrush();
                    mBrush.Color = msgColor.Value;
                    _log.Add(new Models.Logger { Type = type, message = logMsg, BrushColor = mBrush });
                }
            }));
        }


        /// <summary>
        /// function applies csbs from source workspace to destination workspace
        /// </summary>
        private void applyCFBs(int destID, int sourceID)
        {
            try
            {
                Guid g = new Guid();
                // Reads the association object of the destination folder. Property 0 of row 0 is
                // used as its id when the buffer has any rows.
                var destPtr = PW.workspace_selectDmsAssocObjectByID(eWorkspaceAssocObjectType_t.AssocObjectFolder, ref g, destID);
                var destLen = PW.workspace_getItemCountInDataBuffer(destPtr);
                int destAssocID = 0;
                uint objectTypeID = 0;
                if (destLen > 0)
                {
                    destAssocID = PW.workspace_getDataBufferNumericProperty(destPtr, 0, 0);
                }
                else
                {
                    #region"Create WAAssoc"
                    // When the destination has no association yet, one is created with
                    // objectTypeID 0. Its id comes back through destAssocID, which stays 0 if
                    // creation fails.
                    var success = PW.workspace_createDmsAssocObject(eWorkspaceAssocObjectType_t.AssocObjectFolder, ref g, destID, objectTypeID, ref destAssocID);
                    if (success == false)
                    {
                        #region"Error Message"
                        string errMessage = PW.aaApi_GetLastErrorMessage() + "; " + PW.aaApi_GetLastErrorDetail();
                        updateProgressBar(0.0, "", Models.LogTypes.Error, "Failed to create assoc Object for WorkArea, cant add CSBs to WorkArea \n" + errMessage, Colors.Red); 
                        #endregion
                    }
                    #endregion
                }


                // The source is read only when a destination association id exists, so a failed
                // create skips the copy after logging the error.
                if (destAssocID > 0)
                {
                    //Get Source Assoc Objects
                    var sourcePtr = PW.workspace_selectDmsAssocObjectByID(eWorkspaceAssocObjectType_t.AssocObjectFolder, ref g, sourceID);
                    var sourceLen = PW.workspace_getItemCountInDataBuffer(sourcePtr);
                    int sourceAssocID = 0;
                    if (sourceLen > 0)
                    {
                        sourceAssocID = PW.workspace_getDataBufferNumericProperty(sourcePtr, 0, 0);
                        // The configuration blocks are selected from the source folder's first
                        // association object. If the source has none, nothing is linked and
                        // nothing is logged.
                        var csbsPtr = PW.workspace_selectConfBlocksByAssocObject(sourceAssocID);
                        var csbsLen = PW.workspace_getItemCountInDataBuffer(csbsPtr);

                        if (csbsLen > 0)
                        {
                            for (int j = 0; j < csbsLen; j++)
                            {
                                string name = PW.workspace_getDataBufferStringProperty(csbsPtr, 0, j);
                                // Property 0 is logged as the block's name and property 6 is the
                                // id passed to the link call.
                                var globalCsbID = PW.workspace_getDataBufferNumericProperty(csbsPtr, 6, j);


                                #region"add CSB to WA"
                                // Each block is linked on its own, and a failure is logged without
                                // stopping the loop, so one bad block does not block the rest.
                                var success = PW.workspace_linkDmsAssocObjToConfBlock(destAssocID, globalCsbID, -3);
                                if (success == true)
                                {
                                    updateProgressBar(0.0, "", Models.LogTypes.Message, "Added CSB (" + name + ") to WorkArea", Colors.White);
                                }
                                else
                                {
                                    #region"Error Message"
                                    string errMessage = PW.aaApi_GetLastErrorMessage() + "; " + PW.aaApi_GetLastErrorDetail();
                                    updateProgressBar(0.0, "", Models.LogTypes.Error, "Failed to add CSB (" + name + ") to WorkArea \n" + errMessage, Colors.Red); 
                                    #endregion
                                }
                                #endregion
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any exception ends the copy. Blocks linked before it stay linked, and the error
                // is only logged because the method returns nothing.
                updateProgressBar(0.0, "", Models.LogTypes.Error, "Failed to apply CSBs to WorkArea \n" + e.Message.ToString(), Colors.Red);
            }
        } 
        #endregion

    }
}

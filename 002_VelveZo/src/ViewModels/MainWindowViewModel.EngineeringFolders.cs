/*
 * Builds the engineering-folder lists and the list of existing project names for the main window
 * view model, from two sources: the repository reached through PWWrappers, and a plain directory
 * tree on disk. Both folder scanners keep only child folders whose names are three digits starting
 * with 4 followed by "-ENGINEERING". They turn the SFN_, CFN_ and WALL_ folders under each one's
 * Structures child into Structure entries. The repository scanner also reads member access through
 * getexternalsfromProj and the view model's externalList, and does so only when two GlobalVars
 * flags are both set. A third method walks three repository roots named in GlobalVars down three
 * levels, gathers the project names found there, and reports which roots could not be found.
 */
using Newtonsoft.Json.Linq;
using VelveZo.Globals;
using VelveZo.Models;
using VelveZo.Views;
using ODOTPWWrappers;
using SimpleImpersonation;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security;
using System.Security.Cryptography;
using System.Security.Principal;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using MessageBox = System.Windows.MessageBox;

namespace VelveZo.ViewModels
{
    using Forms = System.Windows.Forms;

    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Lists the engineering folders directly under the repository folder WorkSetFolderID, with
        /// their structure subfolders and, when GlobalVars.isNORVERIOInteral and GlobalVars.isOHDOTDS
        /// are both set, the member access taken from the project's Roadway\Basemaps folder. Any
        /// exception ends the scan quietly, and the folders gathered up to that point are still
        /// returned.
        /// </summary>
        public ObservableCollection<Models.EngineerFolder> getPWEngineeringFolders(int WorkSetFolderID)
        {

            // Folders are collected here in the order the repository returns them and are sorted
            // by folderprefix only at the end.
            var templist = new ObservableCollection<EngineerFolder>();

            #region archiving
            // One try covers the whole scan, so an exception in any folder stops the loop;
            // whatever was already added to templist is still sorted and returned below.
            try
            {
                // The count returned is the number of selected children; a count of zero or less
                // skips the loop entirely and an empty collection is returned.
                int numOfProj = PWWrappers.aaApi_SelectChildProjects(WorkSetFolderID);
                if (numOfProj > 0)
                {
                    // Each index i from 0 to numOfProj - 1 refers to one selected child, read back
                    // by position with the property calls below.
                    for (int i = 0; i < numOfProj; i++)
                    {

                        // The string read with argument 12 is treated as the child's name for
                        // every check below, and the number read with argument 1 is used as its
                        // repository ID for all later lookups of this folder.
                        var mainFolder = PWWrappers.aaApi_GetProjectStringProperty(12, i);
                        var mainFolderPwID = PWWrappers.aaApi_GetProjectNumericProperty(1, i);
                        #region Engineering Folder
                        // A name is accepted only when "-ENGINEERING" (any case) starts at index
                        // 3, the first three characters parse as an int, and the first character
                        // is "4". For example, "401-Engineering_ABC" passes, "4A1-Engineering"
                        // fails the parse, and "301-Engineering" fails the first-digit test.
                        if (mainFolder.ToUpper().Contains("-ENGINEERING"))
                        {
                            // The marker is 12 characters long, so a name with it at index 3 is at
                            // least 15 characters, which keeps the Substring(3, 12) call below in
                            // range.
                            if (mainFolder.ToUpper().IndexOf("-ENGINEERING") == 3)
                            {
                                int parsedprefix;
                                var prefixIsCorrect = int.TryParse(mainFolder.Substring(0, 3), out parsedprefix);

                                if (prefixIsCorrect)
                                {
                                    // Names that fail any of these tests are skipped without an
                                    // entry; the empty else branches below do nothing.
                                    if (mainFolder.Substring(0, 1) == "4")
                                    {



                                        // Filled from the Structures child below; it stays empty
                                        // when the folder has no such child or that child holds no
                                        // matching names, and the folder is still listed.
                                        var structureCollection = new ObservableCollection<Structure>();

                                        // Everything after the first 15 characters is the suffix:
                                        // "401-Engineering_ABC" gives "_ABC", and a name of
                                        // exactly 15 characters gives an empty suffix.
                                        string suffix = "";
                                        if (mainFolder.Length > 15)
                                        {
                                            suffix = mainFolder.Substring(15, mainFolder.Length - 15);
                                        }
                                        // foldermain is the 12-character marker in its stored
                                        // case, "-Engineering" in the example above, not the
                                        // upper-cased form used for matching.
                                        string foldermain = mainFolder.Substring(3, 12);

                                        // Lists the direct children of the engineering folder into
                                        // a data buffer that is freed after the loop. A count of 0
                                        // or -1 means there is nothing to walk, and the buffer is
                                        // freed in that case too.
                                        IntPtr pDataBuf1 = PWWrappers.aaApi_SelectProjectDataBufferChilds2(mainFolderPwID, false);
                                        int intDataBufCount1 = PWWrappers.aaApi_DmsDataBufferGetCount(pDataBuf1);
                                        if (intDataBufCount1 == 0 || intDataBufCount1 == -1)
                                        {
                                        }
                                        else
                                        {
                                            // j runs from 0 to count - 1, and each child's name
                                            // and ID are read from this buffer with the same 12
                                            // and 1 arguments used for the top-level children.
                                            for (int j = 0; j <= intDataBufCount1 - 1; j++)
                                            {

                                                var childFolder = PWWrappers.aaApi_DmsDataBufferGetStringProperty(pDataBuf1, 12, j);
                                                var childFolderPWID = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(pDataBuf1, 1, j);

                                                // Only a child named "Structures", in any case, is
                                                // opened. If more than one child matched, each would
                                                // be walked and its entries added to the same
                                                // structureCollection.
                                                if (childFolder.ToUpper() == "STRUCTURES")
                                                {
                                                    // A second buffer holds the Structures folder's
                                                    // children and is freed after its loop, at the end
                                                    // of this branch.
                                                    IntPtr pDataBuf2 = PWWrappers.aaApi_SelectProjectDataBufferChilds2(childFolderPWID, false);
                                                    int intDataBufCount2 = PWWrappers.aaApi_DmsDataBufferGetCount(pDataBuf2);
                                                    if (intDataBufCount2 == 0 || intDataBufCount2 == -1)
                                                    {
                                                    }
                                                    else
                                                    {
                                                        // Each child of Structures is tested against three
                                                        // prefixes in turn, and a name that matches none of
                                                        // them is ignored.
                                                        for (int k = 0; k <= intDataBufCount2 - 1; k++)
                                                        {
                                                            var child2Folder = PWWrappers.aaApi_DmsDataBufferGetStringProperty(pDataBuf2, 12, k);
                                                            var child2FolderPWID = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(pDataBuf2, 1, k);

                                                            // The three branches differ only in prefix length (4
                                                            // for SFN_ and CFN_, 5 for WALL_), in structType,
                                                            // and in selStructurTypeIndex (0, 1 or 2). The first
                                                            // branch that matches wins.
                                                            if (child2Folder.ToUpper().StartsWith("SFN_"))
                                                            {
                                                                // strnumber is the text after "SFN_". When it parses
                                                                // whole as an int, for example "SFN_1234567", the
                                                                // entry gets structnum 1234567, strnumber "1234567"
                                                                // and an empty foldersuffix. int.TryParse with its
                                                                // default style also accepts surrounding white space
                                                                // or a leading sign.
                                                                var strnumber = child2Folder.Substring(4, child2Folder.Length - 4);
                                                                var foldersuffix = "";

                                                                int strnumber2;
                                                                var strIsCorrect = int.TryParse(strnumber, out strnumber2);

                                                                if (strIsCorrect)
                                                                {
                                                                    foldersuffix = "";
                                                                    // folderprefix keeps the prefix as stored, so
                                                                    // "sfn_12" yields "sfn_" even though the match
                                                                    // ignored case. Every entry found here gets
                                                                    // allowdelete false.
                                                                    structureCollection.Add(new Structure()
                                                                    {
                                                                        allowdelete = false,
                                                                        folderprefix = child2Folder.Substring(0, 4),
                                                                        structType = structureTypes.Bridge,
                                                                        PWFolderID = child2FolderPWID,
                                                                        structnum = strnumber2,
                                                                        strnumber = strnumber,
                                                                        foldersuffix = foldersuffix,
                                                                        selStructurTypeIndex = 0
                                                                    });


                                                                }
                                                                else
                                                                {
                                                                    // Otherwise the leading run of ASCII digits is split
                                                                    // off. "SFN_1234567A" gives firstnumstr "1234567",
                                                                    // foldersuffix "A" and strnumber "1234567". A
                                                                    // remainder that is empty, as for a bare "SFN_", or
                                                                    // starts with a non-digit, such as "SFN_A1", yields
                                                                    // no digits and no entry.
                                                                    var firstnumstr = "";
                                                                    foreach (var c in strnumber)
                                                                    {
                                                                        if (c >= '0' && c <= '9')
                                                                        {
                                                                            firstnumstr = firstnumstr + c;
                                                                        }
                                                                        else
                                                                        {
                                                                            break;
                                                                        }
                                                                    }
                                                                    if (firstnumstr == "")
                                                                    {
                                                                        //no structure number
                                                                    }
                                                                    else
                                                                    {
                                                                        // The suffix is whatever follows the digit run, so
                                                                        // "12-North" gives foldersuffix "-North".
                                                                        foldersuffix = strnumber.Remove(0, firstnumstr.Length);
                                                                        // The digit run can still fail to parse when it is
                                                                        // outside the int range, for example eleven digits,
                                                                        // and then the folder is skipped as well.
                                                                        var precnumstrIsCorrect = int.TryParse(firstnumstr, out strnumber2);
                                                                        if (precnumstrIsCorrect)
                                                                        {
                                                                            structureCollection.Add(new Structure()
                                                                            {
                                                                                allowdelete = false,
                                                                                folderprefix = child2Folder.Substring(0, 4),
                                                                                structType = structureTypes.Bridge,
                                                                                PWFolderID = child2FolderPWID,
                                                                                structnum = strnumber2,
                                                                                strnumber = firstnumstr,
                                                                                foldersuffix = foldersuffix,
                                                                                selStructurTypeIndex = 0
                                                                            });
                                                                        }
                                                                        else
                                                                        {
                                                                            //its not a number at all
                                                                        }
                                                                    }




                                                                }
                                                            }
                                                            else if (child2Folder.ToUpper().StartsWith("CFN_"))
                                                            {
                                                                // Same parsing as the SFN_ branch, producing Culvert
                                                                // entries with selStructurTypeIndex 1. "CFN_88B"
                                                                // gives structnum 88, strnumber "88" and
                                                                // foldersuffix "B".
                                                                var strnumber = child2Folder.Substring(4, child2Folder.Length - 4);
                                                                var foldersuffix = "";

                                                                int strnumber2;
                                                                var strIsCorrect = int.TryParse(strnumber, out strnumber2);

                                                                if (strIsCorrect)
                                                                {
                                                                    foldersuffix = "";
                                                                    structureCollection.Add(new Structure()
                                                                    {
                                                                        allowdelete = false,
                                                                        folderprefix = child2Folder.Substring(0, 4),
                                                                        structType = structureTypes.Culvert,
                                                                        PWFolderID = child2FolderPWID,
                                                                        structnum = strnumber2,
                                                                        strnumber = strnumber,
                                                                        foldersuffix = foldersuffix,
                                                                        selStructurTypeIndex = 1
                                                                    });


                                                                }
                                                                else
                                                                {
                                                                    // Leading-digit split as for SFN_; "CFN_B2" has no
                                                                    // leading digits and adds nothing.
                                                                    var firstnumstr = "";
                                                                    foreach (var c in strnumber)
                                                                    {
                                                                        if (c >= '0' && c <= '9')
                                                                        {
                                                                            firstnumstr = firstnumstr + c;
                                                                        }
                                                                        else
                                                                        {
                                                                            break;
                                                                        }
                                                                    }
                                                                    if (firstnumstr == "")
                                                                    {
                                                                        //no structure number
                                                                    }
                                                                    else
                                                                    {
                                                                        foldersuffix = strnumber.Remove(0, firstnumstr.Length);
                                                                        var precnumstrIsCorrect = int.TryParse(firstnumstr, out strnumber2);
                                                                        if (precnumstrIsCorrect)
                                                                        {
                                                                            structureCollection.Add(new Structure()
                                                                            {
                                                                                allowdelete = false,
                                                                                folderprefix = child2Folder.Substring(0, 4),
                                                                                structType = structureTypes.Culvert,
                                                                                PWFolderID = child2FolderPWID,
                                                                                structnum = strnumber2,
                                                                                strnumber = firstnumstr,
                                                                                foldersuffix = foldersuffix,
                                                                                selStructurTypeIndex = 1
                                                                            });
                                                                        }
                                                                        else
                                                                        {
                                                                            //its not a number at all
                                                                        }
                                                                    }




                                                                }
                                                            }
                                                            else if (child2Folder.ToUpper().StartsWith("WALL_"))
                                                            {
                                                                // WALL_ is five characters, so both the number
                                                                // offset and folderprefix use 5 here. The entries
                                                                // are Wall with selStructurTypeIndex 2; "WALL_12"
                                                                // gives structnum 12 and folderprefix "WALL_".
                                                                var strnumber = child2Folder.Substring(5, child2Folder.Length - 5);
                                                                var foldersuffix = "";

                                                                int strnumber2;
                                                                var strIsCorrect = int.TryParse(strnumber, out strnumber2);

                                                                if (strIsCorrect)
                                                                {
                                                                    foldersuffix = "";
                                                                    structureCollection.Add(new Structure()
                                                                    {
                                                                        allowdelete = false,
                                                                        folderprefix = child2Folder.Substring(0, 5),
                                                                        structType = structureTypes.Wall,
                                                                        PWFolderID = child2FolderPWID,
                                                                        structnum = strnumber2,
                                                                        strnumber = strnumber,
                                                                        foldersuffix = foldersuffix,
                                                                        selStructurTypeIndex = 2
                                                                    });


                                                                }
                                                                else
                                                                {
                                                                    // Leading-digit split as for SFN_; "WALL_7A" gives
                                                                    // structnum 7 and foldersuffix "A".
                                                                    var firstnumstr = "";
                                                                    foreach (var c in strnumber)
                                                                    {
                                                                        if (c >= '0' && c <= '9')
                                                                        {
                                                                            firstnumstr = firstnumstr + c;
                                                                        }
                                                                        else
                                                                        {
                                                                            break;
                                                                        }
                                                                    }
                                                                    if (firstnumstr == "")
                                                                    {
                                                                        //no structure number
                                                                    }
                                                                    else
                                                                    {
                                                                        foldersuffix = strnumber.Remove(0, firstnumstr.Length);
                                                                        var precnumstrIsCorrect = int.TryParse(firstnumstr, out strnumber2);
                                                                        if (precnumstrIsCorrect)
                                                                        {
                                                                            structureCollection.Add(new Structure()
                                                                            {
                                                                                allowdelete = false,
                                                                                folderprefix = child2Folder.Substring(0, 5),
                                                                                structType = structureTypes.Wall,
                                                                                PWFolderID = child2FolderPWID,
                                                                                structnum = strnumber2,
                                                                                strnumber = firstnumstr,
                                                                                foldersuffix = foldersuffix,
                                                                                selStructurTypeIndex = 2
                                                                            });
                                                                        }
                                                                        else
                                                                        {
                                                                            //its not a number at all
                                                                        }
                                                                    }




                                                                }
                                                            }
                                                        }
                                                    }
                                                    // The Structures buffer is freed once all its
                                                    // children have been read. An exception from the
                                                    // free call is swallowed so that the scan of this
                                                    // folder continues.
                                                    try
                                                    {
                                                        PWWrappers.aaApi_DmsDataBufferFree(pDataBuf2);
                                                    }
                                                    catch { }
                                                }
                                            }
                                        }
                                        // This buffer is freed whether or not the folder had
                                        // children, before any access lookups run for this folder;
                                        // a failing free is ignored.
                                        try
                                        {
                                            PWWrappers.aaApi_DmsDataBufferFree(pDataBuf1);
                                        }
                                        catch { }

                                        // selectedExternal stays null unless both flags are set
                                        // and a member matches the suffix. It later decides the
                                        // folder's canEditAccess and which Basemaps row is locked.
                                        External selectedExternal = null;
                                        var tempExternalList = new ObservableCollection<External>();
                                        // With either flag off, no access data is read: the folder
                                        // gets a null selMember, an empty MembersAccess and
                                        // canEditAccess false.
                                        if(GlobalVars.isNORVERIOInteral && GlobalVars.isOHDOTDS)
                                        {
                                            // The member list for the engineering folder itself;
                                            // an empty list leaves selectedExternal null.
                                            var extlist = getexternalsfromProj(mainFolderPwID);
                                            if (extlist.Count <= 0)
                                            {
                                                selectedExternal = null;
                                            }
                                            else
                                            {
                                                // The suffix with its leading underscores removed is
                                                // compared to each memberName, ignoring case, so
                                                // "_ABC" or "__abc" selects a member named "Abc".
                                                // When several members match, the first in the list
                                                // wins; when none match, selectedExternal stays
                                                // null.
                                                if (extlist.Exists(z => z.memberName.ToUpper() == suffix.TrimStart('_').ToUpper()))
                                                {
                                                    selectedExternal = extlist.Where(z => z.memberName.ToUpper() == suffix.TrimStart('_').ToUpper()).FirstOrDefault();
                                                }
                                            }

                                        }






                                        if (GlobalVars.isNORVERIOInteral && GlobalVars.isOHDOTDS)
                                        {
                                            // The folder's repository name path is written into a
                                            // 1024-character buffer with backslash separators. The
                                            // Basemaps folder is then looked up at that path plus
                                            // "\Roadway\Basemaps".
                                            var folderNamePath = new StringBuilder(1024);
                                            var pPathDelimeter = '\\';
                                            var folderNamePathStr = "";
                                            var outhr = PWWrappers.aaApi_GetProjectNamePath2(mainFolderPwID, false, pPathDelimeter, folderNamePath, 1024);
                                            //Get basemaps project
                                            var bmpFolderPwID = PWWrappers.aaApi_GetProjectIdByNamePath(folderNamePath.ToString() + "\\Roadway\\Basemaps");
                                            // Only an ID above zero counts as found. Otherwise
                                            // tempExternalList stays empty and the folder gets no
                                            // member access rows.
                                            if (bmpFolderPwID > 0)
                                            {
                                                // Members linked to the Basemaps folder, matched
                                                // below against externalList by memberID.
                                                var extListBMPFolder = getexternalsfromProj(bmpFolderPwID);


                                                // Walks the view model's externalList, so the rows
                                                // follow its order and membership; a member found
                                                // only in the Basemaps list is not shown.
                                                foreach (var curExternal in externalList)
                                                {
                                                    // For a member linked to Basemaps, the first
                                                    // Basemaps entry with the same memberID becomes the
                                                    // row, keeping its own Access value.
                                                    if (extListBMPFolder.Exists(y => y.memberID == curExternal.memberID))
                                                    {
                                                        var curLinkEX = extListBMPFolder.Where(y => y.memberID == curExternal.memberID).First();

                                                        // Only the member matching selectedExternal gets
                                                        // canEditAccess false; every other row, and every
                                                        // row when no member was selected, stays editable.
                                                        if (selectedExternal == null)
                                                        {
                                                            curLinkEX.canEditAccess = true;
                                                        }
                                                        else
                                                        {
                                                            if (curLinkEX.memberID == selectedExternal.memberID)
                                                            {
                                                                curLinkEX.canEditAccess = false;
                                                            }
                                                            else
                                                            {
                                                                curLinkEX.canEditAccess = true;
                                                            }
                                                        }

                                                        // The object added is the one from extListBMPFolder,
                                                        // so the canEditAccess set above goes with it into
                                                        // MembersAccess.
                                                        tempExternalList.Add(curLinkEX);
                                                    }
                                                    else
                                                    {
                                                        // A member with no basemaps link is shown with
                                                        // "Read" access and can be edited, on a copy of
                                                        // its externalList entry for this folder alone.
                                                        tempExternalList.Add(new External { memberID = curExternal.memberID, memberType = curExternal.memberType, memberName = curExternal.memberName, displayName = curExternal.displayName, status = curExternal.status, Access = "Read", canEditAccess = true });
                                                    }


                                                }
                                            }


                                        }



                                        // The folder's access list is editable only when its
                                        // suffix named a member, and this is always false when
                                        // either flag is off.
                                        var caneditBMPList = false;
                                        if (selectedExternal == null)
                                        {
                                            caneditBMPList = false;
                                        }
                                        else
                                        {
                                            caneditBMPList = true;
                                        }


                                        // folderprefix is the three-digit number, for example
                                        // "401". canChangeSuffix and allowdelete are false for
                                        // every folder read here, and the repository ID is kept in
                                        // PWFolderID.
                                        templist.Add(new Models.EngineerFolder()
                                        {
                                            PWFolderID = mainFolderPwID,
                                            allowdelete = false,
                                            folderprefix = mainFolder.Substring(0, 3),
                                            foldersuffix = suffix,
                                            canChangeSuffix = false,
                                            foldermain = foldermain,
                                            subfolders = structureCollection,
                                            selMember = selectedExternal,
                                            MembersAccess = tempExternalList,
                                            canEditAccess = caneditBMPList,
                                        });





                                    }
                                }
                                else
                                {

                                }



                            }
                            else
                            {

                            }

                        }
                        else
                        {

                        }
                        #endregion
                    }
                }
                else
                {

                }
            }
            catch
            {
            }
            #endregion




            // OrderBy compares the three-digit prefixes as strings, so "401" sorts before "412",
            // and equal prefixes keep their scan order because OrderBy is stable. A new collection
            // is built instead of sorting in place.
            templist = new ObservableCollection<EngineerFolder>(templist.OrderBy(i => i.folderprefix));
            return templist;
        }


        /// <summary>
        /// Disk counterpart of getPWEngineeringFolders, with the same name rules and structure
        /// parsing. Every folder and structure gets PWFolderID -1, and no member access is filled
        /// in. Any exception, such as a missing or unreadable WorkSetFolderPath, ends the scan, and
        /// the folders found so far are returned sorted.
        /// </summary>
        public ObservableCollection<Models.EngineerFolder> getEngineeringFolders(string WorkSetFolderPath)
        {
            var templist = new ObservableCollection<EngineerFolder>();            
            #region archiving
            try
            {
                // Only direct subdirectories are examined, and each full path is reduced to its
                // last segment for the name checks.
                string[] MainFolderArray = System.IO.Directory.GetDirectories(WorkSetFolderPath);
                foreach (var MainFolderPathStr in MainFolderArray)
                {
                    var mainFolder = Path.GetFileName(MainFolderPathStr);

                    #region Engineering Folder
                    // Same acceptance rule as the repository scan: "-ENGINEERING" at index 3, a
                    // numeric three-character prefix, and a leading "4".
                    if (mainFolder.ToUpper().Contains("-ENGINEERING"))
                    {
                        if (mainFolder.ToUpper().IndexOf("-ENGINEERING") == 3)
                        {


                            int parsedprefix;
                            var prefixIsCorrect = int.TryParse(mainFolder.Substring(0, 3), out parsedprefix);

                            if (prefixIsCorrect)
                            {


                                if (mainFolder.Substring(0, 1) == "4")
                                {



                                    var structureCollection = new ObservableCollection<Structure>();

                                    // The suffix and foldermain are derived exactly as in the
                                    // repository scan: "401-Engineering_ABC" gives "_ABC" and
                                    // "-Engineering".
                                    string suffix = "";
                                    if (mainFolder.Length > 15)
                                    {
                                        suffix = mainFolder.Substring(15, mainFolder.Length - 15);
                                    }
                                    string foldermain = mainFolder.Substring(3, 12);

                                    // The Structures path is rebuilt from the parsed pieces
                                    // instead of from MainFolderPathStr, and WorkSetFolderPath is
                                    // joined without a separator. It must therefore end in a
                                    // backslash for this to name the folder's own directory, as in
                                    // "D:\Jobs\" + "401" + "-Engineering" + "_ABC" +
                                    // "\Structures". Because the first digit is 4,
                                    // parsedprefix.ToString() gives back the same three digits.
                                    var StructureFolderPathStr = WorkSetFolderPath + parsedprefix.ToString() + foldermain + suffix + "\\Structures";
                                    // When the Structures directory does not exist, the folder is
                                    // still added with an empty subfolders collection.
                                    if (Directory.Exists(StructureFolderPathStr))
                                    {
                                        string[] StructureFolderArray = System.IO.Directory.GetDirectories(StructureFolderPathStr);
                                        foreach (var StructureFolderPathStr2 in StructureFolderArray)
                                        {
                                            // Only the last segment of each subdirectory path is
                                            // matched against the SFN_, CFN_ and WALL_ prefixes.
                                            var child2Folder = Path.GetFileName(StructureFolderPathStr2);

                                            #region Structures
                                            if (child2Folder.ToUpper().StartsWith("SFN_"))
                                            {
                                                // Same parse as in the repository scan. A remainder
                                                // that parses whole gives an entry with an empty
                                                // foldersuffix; otherwise its leading digits are
                                                // used.
                                                var strnumber = child2Folder.Substring(4, child2Folder.Length - 4);
                                                var foldersuffix = "";

                                                int strnumber2;
                                                var strIsCorrect = int.TryParse(strnumber, out strnumber2);

                                                if (strIsCorrect)
                                                {
                                                    foldersuffix = "";
                                                    // Entries found on disk carry PWFolderID -1 in place
                                                    // of a repository ID; the other fields are set as in
                                                    // the repository scan.
                                                    structureCollection.Add(new Structure()
                                                    {
                                                        allowdelete = false,
                                                        folderprefix = child2Folder.Substring(0, 4),
                                                        structType = structureTypes.Bridge,
                                                        PWFolderID = -1,
                                                        structnum = strnumber2,
                                                        strnumber = strnumber,
                                                        foldersuffix = foldersuffix,
                                                        selStructurTypeIndex = 0
                                                    });


                                                }
                                                else
                                                {
                                                    // Leading-digit split: "SFN_1234567A" gives
                                                    // structnum 1234567 and foldersuffix "A", while a
                                                    // remainder with no leading digit adds nothing.
                                                    var firstnumstr = "";
                                                    foreach (var c in strnumber)
                                                    {
                                                        if (c >= '0' && c <= '9')
                                                        {
                                                            firstnumstr = firstnumstr + c;
                                                        }
                                                        else
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    if (firstnumstr == "")
                                                    {
                                                        //no structure number
                                                    }
                                                    else
                                                    {
                                                        foldersuffix = strnumber.Remove(0, firstnumstr.Length);
                                                        var precnumstrIsCorrect = int.TryParse(firstnumstr, out strnumber2);
                                                        if (precnumstrIsCorrect)
                                                        {
                                                            structureCollection.Add(new Structure()
                                                            {
                                                                allowdelete = false,
                                                                folderprefix = child2Folder.Substring(0, 4),
                                                                structType = structureTypes.Bridge,
                                                                PWFolderID = -1,
                                                                structnum = strnumber2,
                                                                strnumber = firstnumstr,
                                                                foldersuffix = foldersuffix,
                                                                selStructurTypeIndex = 0
                                                            });
                                                        }
                                                        else
                                                        {
                                                            //its not a number at all
                                                        }
                                                    }




                                                }
                                            }
                                            else if (child2Folder.ToUpper().StartsWith("CFN_"))
                                            {
                                                // Culvert branch, with the same rules and
                                                // selStructurTypeIndex 1.
                                                var strnumber = child2Folder.Substring(4, child2Folder.Length - 4);
                                                var foldersuffix = "";

                                                int strnumber2;
                                                var strIsCorrect = int.TryParse(strnumber, out strnumber2);

                                                if (strIsCorrect)
                                                {
                                                    foldersuffix = "";
                                                    structureCollection.Add(new Structure()
                                                    {
                                                        allowdelete = false,
                                                        folderprefix = child2Folder.Substring(0, 4),
                                                        structType = structureTypes.Culvert,
                                                        PWFolderID = -1,
                                                        structnum = strnumber2,
                                                        strnumber = strnumber,
                                                        foldersuffix = foldersuffix,
                                                        selStructurTypeIndex = 1
                                                    });


                                                }
                                                else
                                                {
                                                    // Leading-digit split as for SFN_; digits beyond the
                                                    // int range make the folder be skipped.
                                                    var firstnumstr = "";
                                                    foreach (var c in strnumber)
                                                    {
                                                        if (c >= '0' && c <= '9')
                                                        {
                                                            firstnumstr = firstnumstr + c;
                                                        }
                                                        else
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    if (firstnumstr == "")
                                                    {
                                                        //no structure number
                                                    }
                                                    else
                                                    {
                                                        foldersuffix = strnumber.Remove(0, firstnumstr.Length);
                                                        var precnumstrIsCorrect = int.TryParse(firstnumstr, out strnumber2);
                                                        if (precnumstrIsCorrect)
                                                        {
                                                            structureCollection.Add(new Structure()
                                                            {
                                                                allowdelete = false,
                                                                folderprefix = child2Folder.Substring(0, 4),
                                                                structType = structureTypes.Culvert,
                                                                PWFolderID = -1,
                                                                structnum = strnumber2,
                                                                strnumber = firstnumstr,
                                                                foldersuffix = foldersuffix,
                                                                selStructurTypeIndex = 1
                                                            });
                                                        }
                                                        else
                                                        {
                                                            //its not a number at all
                                                        }
                                                    }




                                                }
                                            }
                                            else if (child2Folder.ToUpper().StartsWith("WALL_"))
                                            {
                                                // Wall branch, which uses a five-character prefix
                                                // for both the number offset and folderprefix, with
                                                // selStructurTypeIndex 2.
                                                var strnumber = child2Folder.Substring(5, child2Folder.Length - 5);
                                                var foldersuffix = "";

                                                int strnumber2;
                                                var strIsCorrect = int.TryParse(strnumber, out strnumber2);

                                                if (strIsCorrect)
                                                {
                                                    foldersuffix = "";
                                                    structureCollection.Add(new Structure()
                                                    {
                                                        allowdelete = false,
                                                        folderprefix = child2Folder.Substring(0, 5),
                                                        structType = structureTypes.Wall,
                                                        PWFolderID = -1,
                                                        structnum = strnumber2,
                                                        strnumber = strnumber,
                                                        foldersuffix = foldersuffix,
                                                        selStructurTypeIndex = 2
                                                    });


                                                }
                                                else
                                                {
                                                    // Leading-digit split as for SFN_; "WALL_" with
                                                    // nothing after it adds no entry.
                                                    var firstnumstr = "";
                                                    foreach (var c in strnumber)
                                                    {
                                                        if (c >= '0' && c <= '9')
                                                        {
                                                            firstnumstr = firstnumstr + c;
                                                        }
                                                        else
                                                        {
                                                            break;
                                                        }
                                                    }
                                                    if (firstnumstr == "")
                                                    {
                                                        //no structure number
                                                    }
                                                    else
                                                    {
                                                        foldersuffix = strnumber.Remove(0, firstnumstr.Length);
                                                        var precnumstrIsCorrect = int.TryParse(firstnumstr, out strnumber2);
                                                        if (precnumstrIsCorrect)
                                                        {
                                                            structureCollection.Add(new Structure()
                                                            {
                                                                allowdelete = false,
                                                                folderprefix = child2Folder.Substring(0, 5),
                                                                structType = structureTypes.Wall,
                                                                PWFolderID = -1,
                                                                structnum = strnumber2,
                                                                strnumber = firstnumstr,
                                                                foldersuffix = foldersuffix,
                                                                selStructurTypeIndex = 2
                                                            });
                                                        }
                                                        else
                                                        {
                                                            //its not a number at all
                                                        }
                                                    }




                                                }
                                            }
                                        }
                                        #endregion
                                    }
                                    else
                                    {

                                    }






                                    // Only the folder and structure fields are set here;
                                    // selMember, MembersAccess and canEditAccess are not assigned
                                    // by this scan.
                                    templist.Add(new Models.EngineerFolder()
                                    {
                                        PWFolderID = -1,
                                        allowdelete = false,
                                        folderprefix = mainFolder.Substring(0, 3),
                                        foldersuffix = suffix,
                                        canChangeSuffix = false,
                                        foldermain = foldermain,
                                        subfolders = structureCollection,                                                                            
                                    });





                                }
                                else
                                {

                                }
                            }
                            else
                            {

                            }



                        }
                        else
                        {

                        }

                    }
                    else
                    {

                    }
                    #endregion
                }

            }
            catch
            {
            }
            #endregion




            // Sorted by the three-digit prefix as strings, as in the repository scan.
            templist = new ObservableCollection<EngineerFolder>(templist.OrderBy(i => i.folderprefix));
            return templist;
        }

        #region PWChecks
        /// <summary>
        /// Collects project names three levels below each of three roots (GlobalVars.workSetLoc,
        /// NorleLorDefaultPWSoldWorkSetLoc and NorleLorDefaultPWClosedWorkSetLoc) into
        /// existingPIDList. It returns true only when all three roots were found; a missing root is
        /// skipped and named in failuremessage, while names from the roots that were found are
        /// still returned. Exceptions from the queries or from Convert.ToInt32 propagate to the
        /// caller, since the try at the end covers only the final check.
        /// </summary>
        public bool getOHDOTPWExistingPIDs(out List<string> existingPIDList, out string failuremessage)
        {
            failuremessage = "";
            existingPIDList = new List<string>();
            #region PROD
            // Only -1 from the path lookup is treated as missing; any other value is used as the
            // parent ID.
            var parentID = -1;
            parentID = PWWrappers.aaApi_GetProjectIdByNamePath(GlobalVars.workSetLoc);
            if (parentID == -1)
            {
                failuremessage = failuremessage + "Failed to find " + GlobalVars.workSetLoc;
            }
            else
            {
                List<int> level01IDList = new List<int>();
                List<int> level02IDList = new List<int>();

                // The buffer handle passed is a zero IntPtr and the count goes by ref. Rows are
                // read back with aaApi_SqlSelectGetData, which takes no handle, so each query's
                // rows are copied into a list before the next query is issued, and the IDs are
                // gathered level by level for that reason.
                var idDataBufferCount1 = 0;
                IntPtr idBuffer1;
                idBuffer1 = new IntPtr();

                // Level one holds the IDs of the root's direct children. Each value is converted
                // from text with Convert.ToInt32, which throws on a non-numeric value.
                var selectCount1 = PWWrappers.aaApi_SqlSelect("select o_projectno from dms_proj where o_parentno = '" + parentID + "'", idBuffer1, ref idDataBufferCount1);
                for (int i = 0; i < selectCount1; i++)
                {
                    // Column 0 is the only column selected, read for rows 0 to selectCount1 - 1.
                    var idDataBufferStrStr = PWWrappers.aaApi_SqlSelectGetData(i, 0);
                    level01IDList.Add(Convert.ToInt32(idDataBufferStrStr));
                }

                // Level two runs one query per level-one ID and puts all results into a single
                // list, so the grouping under each level-one folder is not kept.
                foreach (var id01 in level01IDList)
                {

                    var idDataBufferCount2 = 0;
                    IntPtr idBuffer2;
                    idBuffer2 = new IntPtr();

                    var selectCount2 = PWWrappers.aaApi_SqlSelect("select o_projectno from dms_proj where o_parentno = '" + id01.ToString() + "'", idBuffer2, ref idDataBufferCount2);
                    for (int j = 0; j < selectCount2; j++)
                    {
                        var idDataBufferStrStr = PWWrappers.aaApi_SqlSelectGetData(j, 0);
                        level02IDList.Add(Convert.ToInt32(idDataBufferStrStr));
                    }
                }







                // Level three selects o_projectname instead of the ID, and these names, not IDs,
                // go into existingPIDList. Duplicate names from different parents or roots are all
                // kept.
                foreach (var id02 in level02IDList)
                {

                    var idDataBufferCount3 = 0;
                    IntPtr idBuffer3;
                    idBuffer3 = new IntPtr();

                    var selectCount3 = PWWrappers.aaApi_SqlSelect("select o_projectname from dms_proj where o_parentno = '" + id02.ToString() + "'", idBuffer3, ref idDataBufferCount3);
                    for (int j = 0; j < selectCount3; j++)
                    {
                        var idDataBufferStrStr = PWWrappers.aaApi_SqlSelectGetData(j, 0);
                        existingPIDList.Add(idDataBufferStrStr);
                    }
                }
            }
            #endregion

            #region SOLD
            // The same three-level walk for the second root, appending to the same existingPIDList
            // after the first root's names.
            parentID = -1;
            parentID = PWWrappers.aaApi_GetProjectIdByNamePath(GlobalVars.NorleLorDefaultPWSoldWorkSetLoc);
            if (parentID == -1)
            {
                // The message names every missing root in order. If only the second and third
                // roots are missing, the final text is "Failed to find " followed by both paths
                // joined with ", " and then " folder(s). Create Mode has been disabled!!".
                if (failuremessage == "")
                {
                    failuremessage = failuremessage + "Failed to find " + GlobalVars.NorleLorDefaultPWSoldWorkSetLoc;
                }
                else
                {
                    failuremessage = failuremessage + ", " + GlobalVars.NorleLorDefaultPWSoldWorkSetLoc;
                }

            }
            else
            {
                List<int> level01IDList2 = new List<int>();
                List<int> level02IDList2 = new List<int>();

                var idDataBufferCount1 = 0;
                IntPtr idBuffer1;
                idBuffer1 = new IntPtr();

                // Level-one query for this root, read into its own list so earlier results are not
                // mixed in.
                var selectCount1 = PWWrappers.aaApi_SqlSelect("select o_projectno from dms_proj where o_parentno = '" + parentID + "'", idBuffer1, ref idDataBufferCount1);
                for (int i = 0; i < selectCount1; i++)
                {
                    var idDataBufferStrStr = PWWrappers.aaApi_SqlSelectGetData(i, 0);
                    level01IDList2.Add(Convert.ToInt32(idDataBufferStrStr));
                }

                foreach (var id01 in level01IDList2)
                {

                    var idDataBufferCount2 = 0;
                    IntPtr idBuffer2;
                    idBuffer2 = new IntPtr();

                    var selectCount2 = PWWrappers.aaApi_SqlSelect("select o_projectno from dms_proj where o_parentno = '" + id01.ToString() + "'", idBuffer2, ref idDataBufferCount2);
                    for (int j = 0; j < selectCount2; j++)
                    {
                        var idDataBufferStrStr = PWWrappers.aaApi_SqlSelectGetData(j, 0);
                        level02IDList2.Add(Convert.ToInt32(idDataBufferStrStr));
                    }
                }







                // Names three levels below this root, added after those of the first root.
                foreach (var id02 in level02IDList2)
                {

                    var idDataBufferCount3 = 0;
                    IntPtr idBuffer3;
                    idBuffer3 = new IntPtr();

                    var selectCount3 = PWWrappers.aaApi_SqlSelect("select o_projectname from dms_proj where o_parentno = '" + id02.ToString() + "'", idBuffer3, ref idDataBufferCount3);
                    for (int j = 0; j < selectCount3; j++)
                    {
                        var idDataBufferStrStr = PWWrappers.aaApi_SqlSelectGetData(j, 0);
                        existingPIDList.Add(idDataBufferStrStr);
                    }
                }
            }
            #endregion

            #region CLOSED
            // The same walk and message rule for the third root.
            parentID = -1;
            parentID = PWWrappers.aaApi_GetProjectIdByNamePath(GlobalVars.NorleLorDefaultPWClosedWorkSetLoc);
            if (parentID == -1)
            {
                if (failuremessage == "")
                {
                    failuremessage = failuremessage + "Failed to find " + GlobalVars.NorleLorDefaultPWClosedWorkSetLoc;
                }
                else
                {
                    failuremessage = failuremessage + ", " + GlobalVars.NorleLorDefaultPWClosedWorkSetLoc;
                }
            }
            else
            {
                List<int> level01IDList3 = new List<int>();
                List<int> level02IDList3 = new List<int>();

                var idDataBufferCount1 = 0;
                IntPtr idBuffer1;
                idBuffer1 = new IntPtr();

                // Level-one IDs under the third root.
                var selectCount1 = PWWrappers.aaApi_SqlSelect("select o_projectno from dms_proj where o_parentno = '" + parentID + "'", idBuffer1, ref idDataBufferCount1);
                for (int i = 0; i < selectCount1; i++)
                {
                    var idDataBufferStrStr = PWWrappers.aaApi_SqlSelectGetData(i, 0);
                    level01IDList3.Add(Convert.ToInt32(idDataBufferStrStr));
                }

                foreach (var id01 in level01IDList3)
                {

                    var idDataBufferCount2 = 0;
                    IntPtr idBuffer2;
                    idBuffer2 = new IntPtr();

                    var selectCount2 = PWWrappers.aaApi_SqlSelect("select o_projectno from dms_proj where o_parentno = '" + id01.ToString() + "'", idBuffer2, ref idDataBufferCount2);
                    for (int j = 0; j < selectCount2; j++)
                    {
                        var idDataBufferStrStr = PWWrappers.aaApi_SqlSelectGetData(j, 0);
                        level02IDList3.Add(Convert.ToInt32(idDataBufferStrStr));
                    }
                }







                // The third root's names come last in existingPIDList.
                foreach (var id02 in level02IDList3)
                {

                    var idDataBufferCount3 = 0;
                    IntPtr idBuffer3;
                    idBuffer3 = new IntPtr();

                    var selectCount3 = PWWrappers.aaApi_SqlSelect("select o_projectname from dms_proj where o_parentno = '" + id02.ToString() + "'", idBuffer3, ref idDataBufferCount3);
                    for (int j = 0; j < selectCount3; j++)
                    {
                        var idDataBufferStrStr = PWWrappers.aaApi_SqlSelectGetData(j, 0);
                        existingPIDList.Add(idDataBufferStrStr);
                    }
                }
            }
            #endregion








            // failuremessage is empty only when all three roots were found. Otherwise the list of
            // missing roots gets its closing sentence and false is returned.
            try
            {
                if (failuremessage == "")
                {
                    return true;
                }
                else
                {
                    failuremessage = failuremessage + " folder(s). Create Mode has been disabled!!";
                    return false;
                }
            }
            catch
            {
                // Replaces any partial message with a fixed one and reports failure.
                failuremessage = "Unknown error accured when checking existing projects, Create Mode has been disabled!!";
                return false;
            }

        }
        #endregion
    }
}

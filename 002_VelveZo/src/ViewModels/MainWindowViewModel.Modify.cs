/*
 * Lets the user pick an existing WorkSet folder to modify, checks that it is a valid WorkSet, and
 * loads its survey folders, engineering folders and member accesses. Every step has two paths: a
 * repository path through the PWWrappers API when isProjectWise is set, and a local file-system
 * path otherwise. selectmodWorkSetLoc stores the chosen location in modPIDLocation with one
 * trailing backslash. It remembers the last picked repository folder per data source in
 * application settings. isModifyPIDLocValid then reads the template source from the WorkSet's .CFG
 * file and requires the 300-Survey and 400-Engineering subfolders. It fills externalList before
 * getPWSurveyFolders reads it to build per-folder member access.
 */
using VelveZo.Globals;
using VelveZo.Models;
using ODOTPWWrappers;
using System;
using System.Collections.Specialized;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Runtime.InteropServices;
using VelveZo.Properties;
using System.Windows.Interop;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Shows a folder picker and, on success, sets modPIDLocation, returns true and leaves
        /// resultLog null. On cancel it returns false with a White message log. On a failed path
        /// lookup, a missing login or any exception, it returns false with a Red error log.
        /// </summary>
        public bool selectmodWorkSetLoc(out Logger resultLog, IntPtr hWnd)
        {
            try
            {
                if (isProjectWise)
                {
                    if (isPWLogedIn)
                    {
                        // The selected session is made current before any other repository call,
                        // so that the dialog and path lookup run against it.
                        ODOTPWWrappers.PWWrappers.aaApi_SetCurrentSession(currentSesion);

                        var strbld = new StringBuilder(1024);
                        strbld.Append("Select WorkSet folder to modify");
                        // Seeds the dialog with the folder remembered for the active data source;
                        // it is 0 when none is stored.
                        int folderid = getLastSelectedFolderID();
                        // folderid is passed by ref, so after the dialog returns it holds the
                        // folder the user picked.
                        int returnInt = ODOTPWWrappers.PWWrappers.aaApi_SelectProjectDlg2(IntPtr.Zero, strbld.ToString(), null,
                                                                                 268435456,
                                                                                 IntPtr.Zero,
                                                                                 ref folderid);

                        // IDABORT and IDCANCEL produce the same White message and a false result;
                        // any other return value counts as a selection.
                        if (returnInt == (int)PWConstants.IDABORT)
                        {
                            string msg = "Selection of WorkSet folder Canceled or Failed to execute the operation";
                            resultLog = new Logger() { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };
                            return false;
                        }
                        else if (returnInt == (int)PWConstants.IDCANCEL)
                        {
                            string msg = "Selection of WorkSet folder Canceled or Failed to execute the operation";
                            resultLog = new Logger() { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };
                            return false;
                        }

                        // The pick is saved before its path is resolved, so the next dialog opens
                        // at it even if the path lookup below fails.
                        saveLastSelectedFolderID(folderid);

                        var sep = '\\';
                        var path = new StringBuilder(1024);
                        // Builds the folder's name path with backslash separators into a
                        // 1024-character buffer; a false result means no path was produced.
                        var result = ODOTPWWrappers.PWWrappers.aaApi_GetProjectNamePath2(folderid, false, sep, path, 1024);
                        if (result)
                        {
                            // The trailing backslash lets isModifyPIDLocValid append "300-Survey"
                            // and "400-Engineering" directly to this string.
                            modPIDLocation = path.ToString() + "\\";
                            resultLog = null;

                            return true;
                        }
                        else
                        {
                            // The API's last error message and detail are joined with "; " and
                            // added on a new line under the log text.
                            string pwLoginResult = ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorMessage() + "; " + ODOTPWWrappers.PWWrappers.aaApi_GetLastErrorDetail();

                            string msg = "Failed to get selected WorkSet folder" + "\n" + pwLoginResult;
                            resultLog = new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };

                            return false;
                        }
                    }
                    else
                    {
                        string msg = "Not Logged into ProjectWise, cannot select WorkSet!";
                        resultLog = new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                        return false;
                    }
                }
                else
                {
                    // The local path uses a folder dialog and needs no login or data source.
                    FolderSelect.FolderSelectDialog fileDialog = new FolderSelect.FolderSelectDialog();
                    fileDialog.Title = "Select WorkSet folder to modify";
                    // After the first pick, the dialog reopens at the previously chosen location.
                    if (modPIDLocation != null)
                    {
                        fileDialog.InitialDirectory = modPIDLocation;
                    }
                    if (fileDialog.ShowDialog(IntPtr.Zero))
                    {
                        // TrimEnd then appending one backslash leaves exactly one, whether or not
                        // the dialog returned a trailing separator; e.g. "C:\WS\ABC" and
                        // "C:\WS\ABC\" both become "C:\WS\ABC\".
                        modPIDLocation = fileDialog.FileName.TrimEnd('\\') + "\\";

                        resultLog = null;

                        return true;
                    }
                    else
                    {
                        string msg = "Selecting WorkSet folder canceled";
                        resultLog = new Logger() { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from either path, including from the wrapper calls, becomes a Red
                // error log with the exception text on a second line.
                string msg = "A problem occured when selecting WorkSet Folder" + "\n" + ex.Message.ToString();
                resultLog = new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                return false;
            }
        }

        /// <summary>
        /// Looks up the folder ID saved for the active data source in two parallel string
        /// collections in settings. Entry i of LastSelectedDSs pairs with entry i of
        /// LastSelectedFolderIDs. It returns 0 when there is no entry, no match or an unparsable
        /// ID.
        /// </summary>
        public int getLastSelectedFolderID()
        {
            //get current Data Source
            string CurrentDSName = "";
            StringBuilder activeDSName = new StringBuilder(1024);
            int activeDSNameSize = 1024;

            // If the name cannot be read, CurrentDSName stays empty and is compared as such below.
            bool activeDSNameSuccess = ODOTPWWrappers.PWWrappers.aaApi_GetActiveDatasourceName(activeDSName, activeDSNameSize);
            if (activeDSNameSuccess)
            {
                CurrentDSName = activeDSName.ToString();
            }
            //get data sources array
            System.Collections.Specialized.StringCollection listDSs = (System.Collections.Specialized.StringCollection)Settings.Default["LastSelectedDSs"];
            System.Collections.Specialized.StringCollection listFolderIDs = (System.Collections.Specialized.StringCollection)Settings.Default["LastSelectedFolderIDs"];

            // The two collections are only usable as pairs when their counts agree; a mismatch
            // means no index can be trusted.
            if (listDSs.Count == listFolderIDs.Count)
            {
                if (listDSs.Count > 0)
                {
                    int folderid = 0;
                    for (int i = 0; i < listDSs.Count; i++)
                    {
                        // Data source names are compared case-insensitively; the first match wins.
                        if (listDSs[i].ToUpper() == CurrentDSName.ToUpper())
                        {
                            try
                            {
                                // A stored ID that is not an integer is treated as 0 rather than
                                // failing the dialog that called this.
                                folderid = int.Parse(listFolderIDs[i]);
                            }
                            catch
                            {
                                folderid = 0;
                            }
                            break;
                        }
                    }
                    // Stays 0 when no stored data source matches.
                    return folderid;
                }
                else
                {
                    return 0;
                }
            }
            else
            {
                // On a count mismatch, every setting is reset to its default and the ID comes back
                // as 0, so later saves start from a consistent pair.
                Settings.Default.Reset();
                return 0;
            }
        }

        /// <summary>
        /// Records FolderID for the active data source, keeping the two settings collections
        /// parallel: it overwrites the ID at the matching index or appends both a name and an ID.
        /// Any exception is swallowed, so a failure to remember a folder never reaches the caller.
        /// </summary>
        public void saveLastSelectedFolderID(int FolderID)
        {
            try
            {
                //get current Data Source
                string CurrentDSName = "";
                StringBuilder activeDSName = new StringBuilder(1024);
                int activeDSNameSize = 1024;

                bool activeDSNameSuccess = ODOTPWWrappers.PWWrappers.aaApi_GetActiveDatasourceName(activeDSName, activeDSNameSize);
                if (activeDSNameSuccess)
                {
                    CurrentDSName = activeDSName.ToString();
                }
                //get data sources array
                System.Collections.Specialized.StringCollection listDSs = (System.Collections.Specialized.StringCollection)Settings.Default["LastSelectedDSs"];
                System.Collections.Specialized.StringCollection listFolderIDs = (System.Collections.Specialized.StringCollection)Settings.Default["LastSelectedFolderIDs"];

                // The empty case and the not-found case both append a name and an ID together,
                // which keeps the counts equal for getLastSelectedFolderID.
                if (listDSs.Count > 0)
                {
                    bool dsfound = false;
                    for (int i = 0; i < listDSs.Count; i++)
                    {
                        // Case-insensitive match, as in getLastSelectedFolderID; only the first
                        // matching entry is updated.
                        if (listDSs[i].ToUpper() == CurrentDSName.ToUpper())
                        {
                            listFolderIDs[i] = FolderID.ToString();
                            dsfound = true;
                            break;
                        }
                    }
                    if (!dsfound)
                    {
                        listDSs.Add(CurrentDSName);
                        listFolderIDs.Add(FolderID.ToString());
                    }
                }
                else
                {
                    listDSs.Add(CurrentDSName);
                    listFolderIDs.Add(FolderID.ToString());
                }
                // Saves after either an update or an append.
                Settings.Default.Save();
            }
            catch
            {

            }

        }

        /// <summary>
        /// Validates the WorkSet location and returns its survey and engineering folders. Every
        /// exit assigns all four out values: failures give empty collections and a Red log, success
        /// gives a White log. On the repository path it also sets
        /// modifiedModeWorkSetTemplateSource, selectedworkSetTemplateSourceIndex and externalList
        /// as side effects.
        /// </summary>
        public bool isModifyPIDLocValid(string modifyPIDLoc, out ObservableCollection<SurveyFolder> modsurvFolders,
                                                             out ObservableCollection<EngineerFolder> modEngFolders,
                                                             out int WorksetFolderID,
                                                             out Logger resultLog)
        {
            // Only the empty string is checked here; other paths are checked against the
            // repository or file system below.
            if (modifyPIDLoc == "")
            {
                string msg = "WorkSet Location not specified!";
                resultLog = new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };

                modsurvFolders = new ObservableCollection<SurveyFolder>();
                modEngFolders = new ObservableCollection<EngineerFolder>();
                WorksetFolderID = -1;
                return false;
            }
            else
            {
                if (isProjectWise)
                {

                    try
                    {
                        int wPIDModloc = -1;
                        //Check if path exists
                        //Check is valid workset folder

                        wPIDModloc = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(modifyPIDLoc);

                        // The wrapper returns -1 when no repository folder has this name path.
                        if (wPIDModloc == -1)
                        {
                            string msg = "Selected WorkSet Location does not exist!";
                            resultLog = new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };

                            modsurvFolders = new ObservableCollection<SurveyFolder>();
                            modEngFolders = new ObservableCollection<EngineerFolder>();
                            WorksetFolderID = -1;
                            return false;
                        }

                        // Selects the documents in the WorkSet folder; the property getters below
                        // read from that selection by index, from 0 to cfgdocs - 1.
                        int cfgdocs = ODOTPWWrappers.PWWrappers.aaApi_SelectDocumentsByProjectId(wPIDModloc);

                        if (cfgdocs > 0)
                        {
                            for (int i = 0; i <= cfgdocs - 1; i++)
                            {
                                string docName = ODOTPWWrappers.PWWrappers.aaApi_GetDocumentStringProperty(aaDocumentPropertyEx.DocDisplayName, i);
                                // The config file is named after the WorkSet folder, e.g.
                                // "...\ABC123\" trims to "ABC123" and matches "ABC123.CFG" in any
                                // case; the loop stops at the first match.
                                if (docName.ToUpper() == Path.GetFileName(modifyPIDLoc.TrimEnd('\\')).ToUpper() + ".CFG")
                                {
                                    var docID = ODOTPWWrappers.PWWrappers.aaApi_GetDocumentNumericProperty(aaDocumentProperty.DocID, i);

                                    var dest = new StringBuilder(1024);
                                    // Copies the document out and writes the local file path into
                                    // dest, which is then read as plain text lines; if the copy
                                    // fails, the template source is left as it was.
                                    if (ODOTPWWrappers.PWWrappers.aaApi_CopyOutDocument(wPIDModloc, docID, null, dest, 1024))
                                    {
                                        var cfgLines = File.ReadAllLines(dest.ToString());
                                        foreach (string item in cfgLines)
                                        {
                                            // Only lines containing the "#WorkSet Template
                                            // Source:" marker, in any case, are inspected for a
                                            // source name.
                                            if (item.ToUpper().Contains("#WorkSet Template Source:".ToUpper()))
                                            {
                                                // The enum names are tested in the order Local,
                                                // Standard, WorkArea. A marker line naming none of
                                                // them leaves modifiedModeWorkSetTemplateSource
                                                // unchanged.
                                                if (item.ToUpper().Contains(worksetTemplateSources.LocalTemplate.ToString().ToUpper()))
                                                {
                                                    modifiedModeWorkSetTemplateSource = worksetTemplateSources.LocalTemplate;
                                                }
                                                else if (item.ToUpper().Contains(worksetTemplateSources.StandardTemplate.ToString().ToUpper()))
                                                {
                                                    modifiedModeWorkSetTemplateSource = worksetTemplateSources.StandardTemplate;
                                                }
                                                else if (item.ToUpper().Contains(worksetTemplateSources.WorkAreaTemplate.ToString().ToUpper()))
                                                {
                                                    modifiedModeWorkSetTemplateSource = worksetTemplateSources.WorkAreaTemplate;
                                                }
                                                // Only the first marker line counts, even if it
                                                // names no known source.
                                                break;
                                            }
                                        }

                                    }
                                    break;
                                }
                            }

                        }

                        // The source read from the config is mapped to an index in TemplateSources
                        // by a case-insensitive name match. NotSpecified and Unknown fall back to
                        // StandardTemplate.
                        if (modifiedModeWorkSetTemplateSource == worksetTemplateSources.LocalTemplate)
                        {
                            foreach (string item in TemplateSources)
                            {
                                if (item.ToUpper() == worksetTemplateSources.LocalTemplate.ToString().ToUpper())
                                {
                                    selectedworkSetTemplateSourceIndex = TemplateSources.IndexOf(item);
                                    break;
                                }
                            }
                        }
                        else if (modifiedModeWorkSetTemplateSource == worksetTemplateSources.WorkAreaTemplate)
                        {
                            foreach (string item in TemplateSources)
                            {
                                if (item.ToUpper() == worksetTemplateSources.WorkAreaTemplate.ToString().ToUpper())
                                {
                                    selectedworkSetTemplateSourceIndex = TemplateSources.IndexOf(item);
                                    break;
                                }
                            }
                        }
                        else if (modifiedModeWorkSetTemplateSource == worksetTemplateSources.StandardTemplate || modifiedModeWorkSetTemplateSource == worksetTemplateSources.NotSpecified || modifiedModeWorkSetTemplateSource == worksetTemplateSources.Unknown)
                        {
                            foreach (string item in TemplateSources)
                            {
                                if (item.ToUpper() == worksetTemplateSources.StandardTemplate.ToString().ToUpper())
                                {
                                    selectedworkSetTemplateSourceIndex = TemplateSources.IndexOf(item);
                                    break;
                                }
                            }

                        }

                        // Despite its name, this flag is set when either required subfolder is
                        // missing; the WorkSet is accepted only while it stays false.
                        bool wsFoldersExist = false;

                        int surveyFolderID = -1;
                        // Relies on modifyPIDLoc ending in a backslash, as selectmodWorkSetLoc
                        // guarantees, e.g. "...\ABC123\" + "300-Survey".
                        surveyFolderID = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(modifyPIDLoc + "300-Survey");
                        if (surveyFolderID == -1)
                        {
                            wsFoldersExist = true;
                        }

                        int engFolderID = -1;
                        engFolderID = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(modifyPIDLoc + "400-Engineering");
                        if (engFolderID == -1)
                        {
                            wsFoldersExist = true;
                        }

                        // externalList must be filled here before getPWSurveyFolders runs, because
                        // that method builds each survey folder's Basemaps access from
                        // externalList.
                        if (!wsFoldersExist)
                        {
                            //Get External Accesses from WorkSet
                            externalList = new ObservableCollection<External>(getexternalsfromProj(wPIDModloc));

                            modsurvFolders = getPWSurveyFolders(wPIDModloc);
                            modEngFolders = getPWEngineeringFolders(wPIDModloc);

                            string msg = "Set WorkSet Location to " + modifyPIDLoc;
                            resultLog = new Logger() { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };
                            WorksetFolderID = wPIDModloc;

                            return true;
                        }
                        else
                        {
                            string msg = "Selected WorkSet location is not valid";
                            resultLog = new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };

                            modsurvFolders = new ObservableCollection<SurveyFolder>();
                            modEngFolders = new ObservableCollection<EngineerFolder>();
                            // Unlike the other failures, this one still returns the found folder
                            // ID rather than -1.
                            WorksetFolderID = wPIDModloc;
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = "A problem occured when validating selected WorkSet location" + "\n" + ex.Message.ToString();
                        resultLog = new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };

                        modsurvFolders = new ObservableCollection<SurveyFolder>();
                        modEngFolders = new ObservableCollection<EngineerFolder>();
                        WorksetFolderID = -1;
                        return false;
                    }
                }
                else
                {
                    try
                    {
                        // The local path checks the same two subfolders with Directory.Exists and
                        // does not touch the template source or externalList.
                        if (Directory.Exists(modifyPIDLoc))
                        {

                            bool wsFoldersExist = false;
                            if (!Directory.Exists(modifyPIDLoc + "300-Survey"))
                            {
                                wsFoldersExist = true;
                            }
                            if (!Directory.Exists(modifyPIDLoc + "400-Engineering"))
                            {
                                wsFoldersExist = true;
                            }

                            if (!wsFoldersExist)
                            {

                                modsurvFolders = getSurveyFolders(modifyPIDLoc);
                                modEngFolders = getEngineeringFolders(modifyPIDLoc);

                                string msg = "Set WorkSet Location to " + modifyPIDLoc;
                                resultLog = new Logger() { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };
                                // Local WorkSets have no repository ID, so success also reports
                                // -1.
                                WorksetFolderID = -1;
                                return true;
                            }
                            else
                            {
                                string msg = "Selected WorkSet location is not valid";
                                resultLog = new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                                modsurvFolders = new ObservableCollection<SurveyFolder>();
                                modEngFolders = new ObservableCollection<EngineerFolder>();
                                WorksetFolderID = -1;
                                return false;
                            }
                        }
                        else
                        {
                            string msg = "Selected WorkSet Location does not exist!";
                            resultLog = new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                            modsurvFolders = new ObservableCollection<SurveyFolder>();
                            modEngFolders = new ObservableCollection<EngineerFolder>();
                            WorksetFolderID = -1;
                            return false;
                        }
                    }
                    catch (Exception ex)
                    {
                        string msg = "A problem occured when validating selected WorkSet location" + "\n" + ex.Message.ToString();
                        resultLog = new Logger() { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                        modsurvFolders = new ObservableCollection<SurveyFolder>();
                        modEngFolders = new ObservableCollection<EngineerFolder>();
                        WorksetFolderID = -1;
                        return false;
                    }
                }
            }
        }

        /// <summary>
        /// Builds a SurveyFolder for each child folder of the WorkSet whose name has the survey
        /// pattern, with member access taken from externalList and the folder's Basemaps subfolder.
        /// Any exception ends the scan but keeps the folders found so far; the result is sorted by
        /// prefix.
        /// </summary>
        public ObservableCollection<SurveyFolder> getPWSurveyFolders(int WorkSetFolderID)
        {
            ObservableCollection<SurveyFolder> surveyFolders = new ObservableCollection<SurveyFolder>();
            try
            {
                // Selects the child folders; the property getters below read from that selection
                // by index i.
                int resultint = ODOTPWWrappers.PWWrappers.aaApi_SelectChildProjects(WorkSetFolderID);
                if (resultint > 0)
                {
                    for (int i = 0; i <= resultint - 1; i++)
                    {
                        // The name and ID are both read at index i before any other wrapper call
                        // in this iteration.
                        string dispName = ODOTPWWrappers.PWWrappers.aaApi_GetProjectStringProperty(aaProjectProperty.ProjectDisplayName, i);

                        int pwid = ODOTPWWrappers.PWWrappers.aaApi_GetProjectNumericProperty(aaProjectProperty.ProjectId, i);
                        if (dispName.ToUpper().Contains("-SURVEY"))
                        {
                            // Accepts names like "300-Survey_ABC": "-SURVEY" must start at index
                            // 3, and the three leading characters must be an integer starting with
                            // "3". Together these guarantee a length of at least 10, so
                            // Substring(3, 7) is always in range.
                            if (dispName.ToUpper().IndexOf("-SURVEY") == 3)
                            {
                                int testint;
                                if (int.TryParse(dispName.Substring(0, 3), out testint) && (dispName.Substring(0, 1) == "3"))
                                {
                                    string suffix = "";
                                    if (dispName.Length > 10)
                                    {
                                        // Everything after "-Survey" is the suffix, e.g.
                                        // "300-Survey_ABC" gives "_ABC"; a bare "300-Survey" gives
                                        // "".
                                        suffix = dispName.Substring(10, dispName.Length - 10);
                                    }
                                    // For an accepted name, these are the seven characters
                                    // "-Survey" in their original case.
                                    string foldermain = dispName.Substring(3, 7);
                                    External selMember = null;

                                    var pwMembers = new ObservableCollection<External>();

                                    // Member access is only gathered when both global flags are
                                    // set; otherwise selMember stays null and MembersAccess stays
                                    // empty.
                                    if (GlobalVars.isNORVERIOInteral && GlobalVars.isOHDOTDS)
                                    {
                                        var memberaccessesList = getexternalsfromProj(pwid);
                                        if (memberaccessesList.Count > 0)
                                        {
                                            // The suffix minus its leading underscores names the
                                            // folder's member, e.g. "_ABC" matches a member named
                                            // "abc" in any case.
                                            if (memberaccessesList.Exists(z => z.memberName.ToUpper() == suffix.TrimStart('_').ToUpper()))
                                            {
                                                selMember = memberaccessesList.FirstOrDefault(z => z.memberName.ToUpper() == suffix.TrimStart('_').ToUpper());
                                            }
                                        }

                                        var sep = '\\';
                                        var panamePath = new StringBuilder(1024);
                                        var result = ODOTPWWrappers.PWWrappers.aaApi_GetProjectNamePath2(pwid, false, sep, panamePath, 1024);
                                        // Looks up the "Basemaps" subfolder under this survey
                                        // folder's path; only a positive ID counts as found.
                                        int basemapFolderID = ODOTPWWrappers.PWWrappers.aaApi_GetProjectIdByNamePath(panamePath.ToString() + "\\Basemaps");
                                        if (basemapFolderID > 0)
                                        {
                                            var curBaseMapAccessList = getexternalsfromProj(basemapFolderID);

                                            // Only members in the WorkSet's externalList are
                                            // listed, in externalList order; members that exist
                                            // only on Basemaps are left out.
                                            foreach (var curExternal in externalList)
                                            {
                                                if (curBaseMapAccessList.Exists(y => y.memberID == curExternal.memberID))
                                                {
                                                    var curMemberAccess = curBaseMapAccessList.First(y => y.memberID == curExternal.memberID);
                                                    // The folder's own member, when one matched the
                                                    // suffix, is locked (canEditAccess false); every
                                                    // other member with Basemaps access can be edited.
                                                    if (selMember == null)
                                                    {
                                                        curMemberAccess.canEditAccess = true;
                                                    }
                                                    else
                                                    {
                                                        if (curMemberAccess.memberID == selMember.memberID)
                                                        {
                                                            curMemberAccess.canEditAccess = false;
                                                        }
                                                        else
                                                        {
                                                            curMemberAccess.canEditAccess = true;
                                                        }
                                                    }
                                                    pwMembers.Add(curMemberAccess);
                                                }
                                                else
                                                {
                                                    // A member with no Basemaps access defaults to
                                                    // "Read", on a copy of its externalList entry, so
                                                    // each survey folder edits its own access.
                                                    pwMembers.Add(new External { memberID = curExternal.memberID, memberType = curExternal.memberType, memberName = curExternal.memberName, displayName = curExternal.displayName, status = curExternal.status, Access = "Read", canEditAccess = true });
                                                }
                                            }
                                        }
                                    }

                                    // A folder can have its access edited only when its suffix
                                    // matched a member.
                                    bool canEditAccess = false;
                                    if (selMember == null)
                                    {
                                        canEditAccess = false;
                                    }
                                    else
                                    {
                                        canEditAccess = true;
                                    }
                                    surveyFolders.Add(new SurveyFolder()
                                    {
                                        PWFolderID = pwid,
                                        allowdelete = false,
                                        folderprefix = dispName.Substring(0, 3),
                                        foldersuffix = suffix,
                                        canChangeSuffix = false,
                                        foldermain = foldermain,
                                        selMember = selMember,
                                        MembersAccess = pwMembers,
                                        canEditAccess = canEditAccess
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
                }
                else
                {

                }
            }
            catch
            {

            }

            // Sorts by the three-character prefix as a string, e.g. "300" before "310"; OrderBy
            // keeps folders with equal prefixes in their original order.
            surveyFolders = new ObservableCollection<SurveyFolder>(surveyFolders.OrderBy(i => i.folderprefix));

            return surveyFolders;
        }

        /// <summary>
        /// Local version of getPWSurveyFolders: it scans the subdirectories of WorkSetFolderPath
        /// with the same name pattern and builds SurveyFolder entries without repository IDs or
        /// member access. Exceptions are swallowed, keeping the folders found before the failure.
        /// </summary>
        public ObservableCollection<SurveyFolder> getSurveyFolders(string WorkSetFolderPath)
        {
            ObservableCollection < SurveyFolder > surveyFolders = new ObservableCollection<SurveyFolder>();
            try
            {
                 // GetDirectories returns full paths, so Path.GetFileName below takes the last
                 // segment as the display name.
                 var dirs = Directory.GetDirectories(WorkSetFolderPath);
                foreach (var item in dirs)
                {
                    string dispName = Path.GetFileName(item);

                        if (dispName.ToUpper().Contains("-SURVEY"))
                        {
                            if (dispName.ToUpper().IndexOf("-SURVEY") == 3)
                            {
                                int testint;
                                // Same acceptance rule as the repository version: "-SURVEY" at
                                // index 3 and a three-digit integer prefix starting with "3".
                                if (int.TryParse(dispName.Substring(0, 3), out testint) && (dispName.Substring(0, 1) == "3"))
                                {
                                    string suffix = "";
                                    if (dispName.Length > 10)
                                    {
                                        suffix = dispName.Substring(10, dispName.Length - 10);
                                    }
                                    string foldermain = dispName.Substring(3, 7);

                                    // PWFolderID -1 marks a folder with no repository ID;
                                    // selMember and MembersAccess are not set here.
                                    surveyFolders.Add(new SurveyFolder()
                                    {
                                        PWFolderID = -1,
                                        allowdelete = false,
                                        folderprefix = dispName.Substring(0, 3),
                                        foldersuffix = suffix,
                                        canChangeSuffix = false,
                                        foldermain = foldermain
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
            }
            catch
            {

            }

            // Same prefix ordering as getPWSurveyFolders, so both paths list folders alike.
            surveyFolders = new ObservableCollection<SurveyFolder>(surveyFolders.OrderBy(i => i.folderprefix));

            return surveyFolders;
        }

    }
}

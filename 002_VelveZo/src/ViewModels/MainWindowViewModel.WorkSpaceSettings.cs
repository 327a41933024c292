/*
 * Reads a workspace's plain-text defaults file and applies its key=value lines to the shared
 * GlobalVars settings and this view model, and lets the user pick the folders used for WorkSet CFG
 * files and new WorkSets. Settings come from a ProjectWise datasource through the aaApi wrappers
 * when isProjectWise is set, and from the Windows file system otherwise. Both readers use the same
 * line parser, which builds a comma-separated summary that is returned in a Logger. The two folder
 * pickers store a path ending in a backslash in workSetCFGsLocation or workSetLocation. In
 * ProjectWise mode the settings reader may switch the current ProjectWise session, and
 * selectWorkSetLoc sets it back to currentSesion before it opens its dialog.
 */
using FolderSelect;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using ODOTPWWrappers;
using VelveZo.Globals;
using VelveZo.Models;
using SimpleImpersonation;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Security.Principal;
using System.Text;
using static ODOTPWWrappers.PWConstants;
using static ODOTPWWrappers.PWWrappers;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region Public Methods

        /// <summary>
        /// Loads VelveZoDefaults.txt from the workspace's Local\ApplicationSettings folder into
        /// GlobalVars. It reads from the ProjectWise datasource when isProjectWise is set,
        /// otherwise from the Windows folder. It returns true when the file is missing or
        /// unreadable, and false only when an exception is caught. resultLog is always assigned and
        /// holds either the summary of applied settings or the error text.
        /// </summary>
        public bool getWorkSpaceSettings(string workspaceloc, out Logger resultLog)
        {
            // Running summary of what was found and applied. It starts as "Found Settings File"
            // once the file is located and grows by ", ..." for each step, for example "Found
            // Settings File, Copied Out Settings File, Set WorkSet Location to C:\Work\". It
            // becomes the Logger message on success.
            var tempCounter = "";

            // Reset defaults...
            GlobalVars.PWUseDSWorkAreatemplatesLoc = true;
            // Only these three template flags are reset on each call. allowWorkSetCFGsSel,
            // allowWorkSetLocSel, allowNonPID, workSetLoc, workSetCFGsLoc and workSetTemplateName
            // keep whatever they held before unless the file sets them again.
            GlobalVars.UseLocalFolderForWorkSetTemplates = false;
            GlobalVars.IncludeDeliveredWorkSetTemplates = false;

            // Any exception that escapes the branches below, including file read errors, ends in
            // the catch at the bottom. That is the only path that returns false.
            try
            {
                // Both branches look for the same file,
                // Local\ApplicationSettings\VelveZoDefaults.txt under workspaceloc. Only the
                // ProjectWise branch needs a local copy first.
                if (isProjectWise)
                {
                    Int32 foldID = -1;
                    bool found = false;

                    // workspaceloc is joined by plain concatenation, so it must end with a
                    // backslash: "\Proj\WS\" gives "\Proj\WS\Local\ApplicationSettings". A value
                    // without one gives "...WSLocal\..." and the lookup returns -1.
                    foldID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceloc + "Local\\ApplicationSettings");


                    // Get the parent folder for all NorleLor CreateWorkSetDefaults file
                    if (foldID == -1)
                    {
                        var msg = "No Settings file found, using default parameters";
                        resultLog = new Logger() { Type = LogTypes.Message, message = msg, BrushColor = System.Windows.Media.Brushes.White };
                        return true;
                    }

                    // Get the files in the settings folder
                    int iNumFiles = PWWrappers.aaApi_SelectDocumentsByProjectId(foldID);

                    // A count of zero, or a negative result from the select call, skips the loop.
                    // found then stays false and the default-parameters message is returned.
                    if (iNumFiles > 0)
                    {
                        for (int i = 0; i < iNumFiles; i++)
                        {
                            // 21 = file name, 1 = document id
                            string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                            int docID = PWWrappers.aaApi_GetDocumentNumericProperty(1, i);

                            // The file name is matched without regard to case, so
                            // "velvezodefaults.TXT" also matches. Only the first match is
                            // processed, because of the break at the end of this block.
                            if (fileName.ToUpper() == "VelveZoDefaults.txt".ToUpper())
                            {
                                // found is set before any copy or read is attempted. A file that
                                // is present but cannot be read still returns true, with the
                                // failure text in the summary.
                                tempCounter = "Found Settings File";
                                found = true;

                                var folderPath = new StringBuilder(1024);
                                // 171 = preference settings keys path
                                var bRslt = PWWrappers.aaApi_GetUserStringSetting(171, folderPath, 1024);
                                // When the preference path cannot be read, no copy-out is tried.
                                // The summary gets ", Failed to read settings file" and the loop
                                // still breaks.
                                if (bRslt)
                                {
                                    var folderPathStr = folderPath.ToString();
                                    if (!System.IO.Directory.Exists(folderPathStr))
                                    {
                                        // Makes sure the folder named by the preference setting
                                        // exists before the document is copied out.
                                        System.IO.Directory.CreateDirectory(folderPathStr);
                                    }

                                    StringBuilder MfclPath = new StringBuilder(1024);
                                    bool bRslt2 = false;

                                    // Failures while switching sessions or copying out are caught
                                    // here, so they are added to the summary instead of aborting
                                    // the whole load. bRslt2 then stays false and the else branch
                                    // further down reports the failure.
                                    try
                                    {
                                        bool sessionrslt = false;

                                        // Chooses which session performs the copy-out. An internal
                                        // user on an isOHDOTDS datasource uses the admin session
                                        // after a silent admin login. Every other case uses the
                                        // user's own session in currentSesion.
                                        if ((GlobalVars.UserType != UserTypes.ExternaltoNorleLor) && GlobalVars.isOHDOTDS)
                                        {
                                            // If the selected Datasource is an SOLRIMEX DS and User is an SOLRIMEX user,
                                            // switch Sessions to SOLRIMEX admin account 
                                            if (silentAdminPWLogin())
                                            {
                                                // The stored admin session pointer is converted to a
                                                // 32-bit unsigned value for the API. If the
                                                // conversion throws, the catch below records the
                                                // message.
                                                sessionrslt = PWWrappers.aaApi_SetCurrentSession(Convert.ToUInt32(GlobalVars.SOLRIMEXAdminSessionPointer));
                                            }
                                            else
                                            {
                                                sessionrslt = false;
                                            }
                                        }
                                        else
                                        {
                                            // User is an external, reset to their own Session
                                            sessionrslt = PWWrappers.aaApi_SetCurrentSession(currentSesion);
                                        }

                                        // Create a local copy of the settings file...
                                        bRslt2 = PWWrappers.aaApi_CopyOutDocument(foldID, docID, null, MfclPath, 1024);

                                        string errMsg = PWWrappers.aaApi_GetLastErrorMessage() + " " + PWWrappers.aaApi_GetLastErrorDetail();
                                    }
                                    catch (Exception e)
                                    {
                                        // The exception text is appended to the summary. The later
                                        // "Failed to read settings file" entry follows it, because
                                        // bRslt2 is still false.
                                        tempCounter = tempCounter + ", " + e.Message;
                                    }

                                    // Parsing happens only when the copy-out call returned true.
                                    // MfclPath then holds the local path of the copied file.
                                    if (bRslt2)
                                    {
                                        tempCounter = tempCounter + ", Copied Out Settings File";

                                        // This read is outside the inner try, so an I/O error here
                                        // goes to the outer catch. Lines already applied stay in
                                        // GlobalVars, and the method returns false.
                                        string[] lines = System.IO.File.ReadAllLines(MfclPath.ToString());
                                        foreach (string line in lines)
                                        {
                                            // Surrounding whitespace is trimmed so indented lines
                                            // still match. Keys are compared upper-cased, which
                                            // makes them case-insensitive, and they are matched by
                                            // prefix.
                                            var tempString = line.Trim();

                                            // The else-if chain tests keys in a fixed order, and
                                            // each line triggers at most one key. Because matching
                                            // is by prefix, a line such as "WORKSETLOCX=..." still
                                            // matches WORKSETLOC. It is then dropped because
                                            // "X=..." does not begin with "=".
                                            if (tempString.ToUpper().StartsWith("WORKSETTEMPLATENAME"))
                                            {
                                                // Only an empty template name is filled. The first
                                                // WORKSETTEMPLATENAME line wins, and a name already
                                                // set before this call is kept.
                                                if (GlobalVars.workSetTemplateName == "")
                                                {
                                                    // Worked trace: "WorkSetTemplateName = Road" becomes
                                                    // "= Road" after removing the 19-character key.
                                                    // Trimming and dropping "=" then gives "Road".
                                                    // Removing by the key's length works because
                                                    // upper-casing does not change the length of these
                                                    // ASCII keys.
                                                    tempString = tempString.Remove(0, "WORKSETTEMPLATENAME".Length);
                                                    tempString = tempString.Trim();
                                                    // A key with no "=" after it is ignored silently and
                                                    // adds nothing to the summary.
                                                    if (tempString.StartsWith("="))
                                                    {
                                                        tempString = tempString.Remove(0, 1);
                                                        tempString = tempString.Trim();
                                                        GlobalVars.workSetTemplateName = tempString;
                                                        tempCounter = tempCounter + ", Set Default Template to " + tempString;
                                                    }
                                                }
                                            }
                                            else if (tempString.ToUpper().StartsWith("ALLOWWORKSETCFGSSEL"))
                                            {
                                                tempString = tempString.Remove(0, "ALLOWWORKSETCFGSSEL".Length);
                                                tempString = tempString.Trim();
                                                if (tempString.StartsWith("="))
                                                {
                                                    tempString = tempString.Remove(0, 1);
                                                    tempString = tempString.Trim();

                                                    // Only TRUE or FALSE, in any case, change the flag.
                                                    // Any other value, such as "yes" or "1", leaves it
                                                    // unchanged and logs nothing.
                                                    if (tempString.ToUpper() == "TRUE")
                                                    {
                                                        GlobalVars.allowWorkSetCFGsSel = true;
                                                        tempCounter = tempCounter + ", Enabled WorkSet CFGs Selection";
                                                    }
                                                    else if (tempString.ToUpper() == "FALSE")
                                                    {
                                                        GlobalVars.allowWorkSetCFGsSel = false;
                                                        tempCounter = tempCounter + ", Un-enabled WorkSet CFGs Selection";
                                                    }
                                                }
                                            }
                                            else if (tempString.ToUpper().StartsWith("WORKSETCFGSLOC"))
                                            {
                                                tempString = tempString.Remove(0, "WORKSETCFGSLOC".Length);
                                                tempString = tempString.Trim();
                                                if (tempString.StartsWith("="))
                                                {
                                                    tempString = tempString.Remove(0, 1);
                                                    tempString = tempString.Trim();
                                                    // Both branches store the value and log the same
                                                    // text, so allowWorkSetCFGsSel does not change what
                                                    // is stored here.
                                                    if (GlobalVars.allowWorkSetCFGsSel)
                                                    {
                                                        GlobalVars.workSetCFGsLoc = tempString;
                                                        tempCounter = tempCounter + ", Set Default WorkSet CFGs Location to " + tempString;
                                                    }
                                                    else
                                                    {
                                                        GlobalVars.workSetCFGsLoc = tempString;
                                                        tempCounter = tempCounter + ", Set Default WorkSet CFGs Location to " + tempString;
                                                    }
                                                }
                                            }
                                            else if (tempString.ToUpper().StartsWith("ALLOWWORKSETLOCSEL"))
                                            {
                                                tempString = tempString.Remove(0, "ALLOWWORKSETLOCSEL".Length);
                                                tempString = tempString.Trim();
                                                if (tempString.StartsWith("="))
                                                {
                                                    tempString = tempString.Remove(0, 1);
                                                    tempString = tempString.Trim();

                                                    if (tempString.ToUpper() == "TRUE")
                                                    {
                                                        // This flag does not change the WORKSETLOC handling
                                                        // below, because that branch stores the location
                                                        // whichever way the flag is set.
                                                        GlobalVars.allowWorkSetLocSel = true;
                                                        tempCounter = tempCounter + ", Enabled WorkSet Location Selection";
                                                    }
                                                    else if (tempString.ToUpper() == "FALSE")
                                                    {
                                                        GlobalVars.allowWorkSetLocSel = false;
                                                        tempCounter = tempCounter + ", Un-enabled WorkSet Location Selection";
                                                    }
                                                }
                                            }
                                            else if (tempString.ToUpper().StartsWith("WORKSETLOC"))
                                            {
                                                // WORKSETCFGSLOC is tested earlier in the chain, but
                                                // it cannot reach this branch anyway, since
                                                // "WORKSETC" differs from "WORKSETL". Each of these
                                                // keys therefore lands in its own branch.
                                                tempString = tempString.Remove(0, "WORKSETLOC".Length);
                                                tempString = tempString.Trim();
                                                if (tempString.StartsWith("="))
                                                {
                                                    tempString = tempString.Remove(0, 1);
                                                    tempString = tempString.Trim();
                                                    // The location is stored whichever way
                                                    // allowWorkSetLocSel is set, because both branches
                                                    // do the same thing.
                                                    if (GlobalVars.allowWorkSetLocSel)
                                                    {
                                                        GlobalVars.workSetLoc = tempString;
                                                        tempCounter = tempCounter + ", Set WorkSet Location to " + tempString;
                                                    }
                                                    else
                                                    {
                                                        GlobalVars.workSetLoc = tempString;
                                                        tempCounter = tempCounter + ", Set WorkSet Location to " + tempString;
                                                    }
                                                }
                                            }
                                            else if (tempString.ToUpper().StartsWith("ALLOWNONPID"))
                                            {
                                                tempString = tempString.Remove(0, "ALLOWNONPID".Length);
                                                tempString = tempString.Trim();
                                                if (tempString.StartsWith("="))
                                                {
                                                    tempString = tempString.Remove(0, 1);
                                                    tempString = tempString.Trim();

                                                    if (tempString.ToUpper() == "TRUE")
                                                    {
                                                        // Like the other boolean keys, a later ALLOWNONPID
                                                        // line in the file overrides an earlier one, since
                                                        // each line is applied in turn.
                                                        GlobalVars.allowNonPID = true;
                                                        tempCounter = tempCounter + ", Enabled ability to create Non-PID WorkSets";
                                                    }
                                                    else if (tempString.ToUpper() == "FALSE")
                                                    {
                                                        GlobalVars.allowNonPID = false;
                                                        tempCounter = tempCounter + ", Un-enabled ability to create Non-PID WorkSets";
                                                    }
                                                }
                                            }
                                            else if (tempString.ToUpper().StartsWith("PWUSEDSWORKAREATEMPLATESLOC"))
                                            {
                                                // The value set here can be overridden by a later
                                                // line. UseLocalFolderForWorkSetTemplates=TRUE
                                                // forces it back to false.
                                                tempString = tempString.Remove(0, "PWUSEDSWORKAREATEMPLATESLOC".Length);
                                                tempString = tempString.Trim();
                                                if (tempString.StartsWith("="))
                                                {
                                                    tempString = tempString.Remove(0, 1);
                                                    tempString = tempString.Trim();

                                                    if (tempString.ToUpper() == "TRUE")
                                                    {
                                                        GlobalVars.PWUseDSWorkAreatemplatesLoc = true;
                                                        tempCounter = tempCounter + ", Using DataSource WorkArea Templates location for Workset Templates";
                                                    }
                                                    else if (tempString.ToUpper() == "FALSE")
                                                    {
                                                        GlobalVars.PWUseDSWorkAreatemplatesLoc = false;
                                                        tempCounter = tempCounter + ", Using Selected Workspace for WorkSet Templates locations";
                                                    }
                                                }
                                            }
                                            else if (tempString.ToUpper().StartsWith(("UseLocalFolderForWorkSetTemplates").ToUpper()))
                                            {
                                                // Line order matters here. If this key is TRUE and a
                                                // later PWUSEDSWORKAREATEMPLATESLOC=TRUE line
                                                // follows, the flags end as
                                                // PWUseDSWorkAreatemplatesLoc=true and
                                                // UseLocalFolderForWorkSetTemplates=true, despite
                                                // the override message logged at this step.
                                                tempString = tempString.Remove(0, "UseLocalFolderForWorkSetTemplates".ToUpper().Length);
                                                tempString = tempString.Trim();
                                                if (tempString.StartsWith("="))
                                                {
                                                    tempString = tempString.Remove(0, 1);
                                                    tempString = tempString.Trim();

                                                    if (tempString.ToUpper() == "TRUE")
                                                    {
                                                        // Turning on the local folder also clears the
                                                        // datasource work-area flag. Setting this key to
                                                        // FALSE does not turn that flag back on.
                                                        GlobalVars.PWUseDSWorkAreatemplatesLoc = false;
                                                        GlobalVars.UseLocalFolderForWorkSetTemplates = true;
                                                        tempCounter = tempCounter + ", Using WorkSpace Local\\WorkSetTemplates\\ location for Workset Templates (this overrides PWUseDSWorkAreaTemplatesLoc to false!)";
                                                    }
                                                    else if (tempString.ToUpper() == "FALSE")
                                                    {
                                                        GlobalVars.UseLocalFolderForWorkSetTemplates = false;
                                                        tempCounter = tempCounter + ", Set to NOT use Local\\WorkSetTemplates\\ locations for WorkSetTemplates\\";
                                                    }
                                                }
                                            }
                                            else if (tempString.ToUpper().StartsWith(("IncludeDeliveredWorkSetTemplates").ToUpper()))
                                            {
                                                // This flag is only stored here. The summary text
                                                // records that it matters when either of the other
                                                // two template-location flags is true.
                                                tempString = tempString.Remove(0, "IncludeDeliveredWorkSetTemplates".ToUpper().Length);
                                                tempString = tempString.Trim();
                                                if (tempString.StartsWith("="))
                                                {
                                                    tempString = tempString.Remove(0, 1);
                                                    tempString = tempString.Trim();

                                                    if (tempString.ToUpper() == "TRUE")
                                                    {
                                                        GlobalVars.IncludeDeliveredWorkSetTemplates = true;
                                                        tempCounter = tempCounter + ", Including Standards\\WorkSetTemplates\\ location for Workset Templates (this is only used if PWUseDSWorkAreaTemplatesLoc or UseLocalFolderForWorkSetTemplates is set to true!)";
                                                    }
                                                    else if (tempString.ToUpper() == "FALSE")
                                                    {
                                                        GlobalVars.IncludeDeliveredWorkSetTemplates = false;
                                                        tempCounter = tempCounter + ", Set to NOT include Standards\\WorkSetTemplates\\ location for Workset Templates (this is only used if PWUseDSWorkAreaTemplatesLoc or UseLocalFolderForWorkSetTemplates is set to true!)";
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The copy-out failed. The summary records only a generic
                                        // failure, and found stays true, so the method still
                                        // returns true.
                                        string rsltMsg = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();

                                        tempCounter = tempCounter + ", Failed to read settings file";
                                    }
                                }
                                else
                                {
                                    tempCounter = tempCounter + ", Failed to read settings file";
                                }

                                // Stops scanning the remaining documents once the settings file
                                // has been handled, whether or not it was read.
                                break;
                            }
                        }
                    }
                    else
                    {
                        // No settings files exist
                    }

                    // The ProjectWise branch has no DEFAULTCONNECTPRODUCT case, so that key in the
                    // file is ignored here and only the Windows branch applies it.
                    if (!found)
                    {
                        var msg = "No Settings file found, using default parameters";
                        resultLog = new Logger() { Type = LogTypes.Message, message = msg, BrushColor = System.Windows.Media.Brushes.White };
                        return true;
                    }
                    else
                    {
                        // The summary becomes the message even when it contains failure entries.
                        // The log is still typed as a Message with a white brush.
                        var msg = tempCounter;

                        resultLog = new Logger() { Type = LogTypes.Message, message = msg, BrushColor = System.Windows.Media.Brushes.White };
                        return true;
                    }
                }
                else // Is a regular windows folder system
                {
                    // Same backslash precondition on workspaceloc as the ProjectWise lookup. The
                    // file is read in place, with no copy step and no session handling.
                    if (System.IO.File.Exists(workspaceloc + "Local\\ApplicationSettings\\VelveZoDefaults.txt"))
                    {
                        tempCounter = "Found Settings File";

                        // ReadAllLines opens the file directly. A locked or unreadable file throws
                        // to the outer catch, and the method returns false.
                        string[] lines = System.IO.File.ReadAllLines(workspaceloc + "Local\\ApplicationSettings\\VelveZoDefaults.txt");
                        foreach (string line in lines)
                        {
                            var tempString = line.Trim();

                            // Same prefix-based, case-insensitive key chain as the ProjectWise
                            // branch, plus DEFAULTCONNECTPRODUCT. The order of key tests is kept
                            // the same.
                            if (tempString.ToUpper().StartsWith("WORKSETTEMPLATENAME"))
                            {
                                // The first template name in the file wins, and an existing
                                // non-empty name is never replaced.
                                if (GlobalVars.workSetTemplateName == "")
                                {
                                    tempString = tempString.Remove(0, "WORKSETTEMPLATENAME".Length);
                                    tempString = tempString.Trim();
                                    if (tempString.StartsWith("="))
                                    {
                                        tempString = tempString.Remove(0, 1);
                                        tempString = tempString.Trim();
                                        GlobalVars.workSetTemplateName = tempString;
                                        tempCounter = tempCounter + ", Set Default Template to " + tempString;
                                    }
                                }
                            }
                            else if (tempString.ToUpper().StartsWith("ALLOWWORKSETCFGSSEL"))
                            {
                                tempString = tempString.Remove(0, "ALLOWWORKSETCFGSSEL".Length);
                                tempString = tempString.Trim();
                                if (tempString.StartsWith("="))
                                {
                                    tempString = tempString.Remove(0, 1);
                                    tempString = tempString.Trim();

                                    // Values other than TRUE or FALSE, in any case, leave
                                    // allowWorkSetCFGsSel unchanged and add nothing to the
                                    // summary.
                                    if (tempString.ToUpper()== "TRUE")
                                    {
                                        GlobalVars.allowWorkSetCFGsSel = true;
                                        tempCounter = tempCounter + ", Enabled WorkSet CFGs Selection";
                                    } else if (tempString.ToUpper() == "FALSE")
                                    {
                                        GlobalVars.allowWorkSetCFGsSel = false;
                                        tempCounter = tempCounter + ", Un-enabled WorkSet CFGs Selection";
                                    }
                                }
                            }
                            else if (tempString.ToUpper().StartsWith("WORKSETCFGSLOC"))
                            {
                                tempString = tempString.Remove(0, "WORKSETCFGSLOC".Length);
                                tempString = tempString.Trim();
                                if (tempString.StartsWith("="))
                                {
                                    tempString = tempString.Remove(0, 1);
                                    tempString = tempString.Trim();
                                    // Both branches store the value and log the same text, so the
                                    // selection flag does not change the outcome.
                                    if (GlobalVars.allowWorkSetCFGsSel)
                                    {
                                        GlobalVars.workSetCFGsLoc = tempString;
                                        tempCounter = tempCounter + ", Set Default WorkSet CFGs Location to " + tempString;
                                    }
                                    else
                                    {
                                        GlobalVars.workSetCFGsLoc = tempString;
                                        tempCounter = tempCounter + ", Set Default WorkSet CFGs Location to " + tempString;
                                    }
                                }
                            }
                            else if (tempString.ToUpper().StartsWith("ALLOWWORKSETLOCSEL"))
                            {
                                tempString = tempString.Remove(0, "ALLOWWORKSETLOCSEL".Length);
                                tempString = tempString.Trim();
                                if (tempString.StartsWith("="))
                                {
                                    tempString = tempString.Remove(0, 1);
                                    tempString = tempString.Trim();

                                    if (tempString.ToUpper() == "TRUE")
                                    {
                                        GlobalVars.allowWorkSetLocSel = true;
                                        tempCounter = tempCounter + ", Enabled WorkSet Location Selection";
                                    } else if (tempString.ToUpper() == "FALSE")
                                    {
                                        GlobalVars.allowWorkSetLocSel = false;
                                        tempCounter = tempCounter + ", Un-enabled WorkSet Location Selection";
                                    }
                                }
                            }
                            else if (tempString.ToUpper().StartsWith("WORKSETLOC"))
                            {
                                tempString = tempString.Remove(0, "WORKSETLOC".Length);
                                tempString = tempString.Trim();
                                if (tempString.StartsWith("="))
                                {
                                    tempString = tempString.Remove(0, 1);
                                    tempString = tempString.Trim();
                                    // The location is stored whichever way allowWorkSetLocSel is
                                    // set, because both branches do the same thing.
                                    if (GlobalVars.allowWorkSetLocSel)
                                    {
                                        GlobalVars.workSetLoc = tempString;
                                        tempCounter = tempCounter + ", Set WorkSet Location to " + tempString;
                                    }
                                    else
                                    {
                                        GlobalVars.workSetLoc = tempString;
                                        tempCounter = tempCounter + ", Set WorkSet Location to " + tempString;
                                    }
                                }
                            }
                            else if (tempString.ToUpper().StartsWith("ALLOWNONPID"))
                            {
                                tempString = tempString.Remove(0, "ALLOWNONPID".Length);
                                tempString = tempString.Trim();
                                if (tempString.StartsWith("="))
                                {
                                    tempString = tempString.Remove(0, 1);
                                    tempString = tempString.Trim();

                                    // A later ALLOWNONPID line overrides an earlier one, since
                                    // lines are applied in file order.
                                    if (tempString.ToUpper() == "TRUE")
                                    {
                                        GlobalVars.allowNonPID = true;
                                        tempCounter = tempCounter + ", Enabled ability to create Non-PID WorkSets";
                                    }
                                    else if (tempString.ToUpper() == "FALSE")
                                    {
                                        GlobalVars.allowNonPID = false;
                                        tempCounter = tempCounter + ", Un-enabled ability to create Non-PID WorkSets";
                                    }
                                }
                            }
                            else if (tempString.ToUpper().StartsWith("DEFAULTCONNECTPRODUCT"))
                            {
                                tempString = tempString.Remove(0, "DEFAULTCONNECTPRODUCT".Length);
                                tempString = tempString.Trim();
                                if (tempString.StartsWith("="))
                                {
                                    tempString = tempString.Remove(0, 1);
                                    tempString = tempString.Trim();
                                    // The product name is stored in GlobalVars even when no
                                    // installed product matches. Only selectedProgramIndex depends
                                    // on finding a match.
                                    GlobalVars.DefaultCONNECTProduct = tempString;
                                    // Case-insensitive name match against
                                    // InstalledBentleyProducts. When several entries share the
                                    // name, the first one is chosen.
                                    var tempProgram = InstalledBentleyProducts.Where(x2 => x2.Name.ToUpper() == tempString.ToUpper()).FirstOrDefault();
                                    if (tempProgram != null)
                                    {
                                        // selectedProgramIndex becomes the list position of the
                                        // match. If there is no match, it keeps its previous value
                                        // and the summary records "(Could not find)".
                                        selectedProgramIndex = InstalledBentleyProducts.IndexOf(tempProgram);
                                        tempCounter = tempCounter + ", Set Default CONNECT Product to " + tempString;
                                    }
                                    else
                                    {
                                        tempCounter = tempCounter + ", Failed to set Default CONNECT Product to " + tempString + " (Could not find)";
                                    }
                                }
                            }
                            else if (tempString.ToUpper().StartsWith(("UseLocalFolderForWorkSetTemplates").ToUpper()))
                            {
                                tempString = tempString.Remove(0, "UseLocalFolderForWorkSetTemplates".ToUpper().Length);
                                tempString = tempString.Trim();
                                if (tempString.StartsWith("="))
                                {
                                    tempString = tempString.Remove(0, 1);
                                    tempString = tempString.Trim();

                                    if (tempString.ToUpper() == "TRUE")
                                    {
                                        // Same override as in the ProjectWise branch: TRUE clears
                                        // PWUseDSWorkAreatemplatesLoc, but a later PWUseDS line is
                                        // not handled in this branch, so only the reset default or
                                        // this override applies.
                                        GlobalVars.PWUseDSWorkAreatemplatesLoc = false;
                                        GlobalVars.UseLocalFolderForWorkSetTemplates = true;
                                        tempCounter = tempCounter + ", Using WorkSpace Local\\WorkSetTemplates\\ location for Workset Templates (this overrides PWUseDSWorkAreaTemplatesLoc to false!)";
                                    }
                                    else if (tempString.ToUpper() == "FALSE")
                                    {
                                        GlobalVars.UseLocalFolderForWorkSetTemplates = false;
                                        tempCounter = tempCounter + ", Set to NOT use Local\\WorkSetTemplates\\ locations for WorkSetTemplates\\";
                                    }
                                }
                            }
                            else if (tempString.ToUpper().StartsWith(("IncludeDeliveredWorkSetTemplates").ToUpper()))
                            {
                                // Stored without checking the other two template-location flags.
                                // Whether it is used is left to the code that reads GlobalVars.
                                tempString = tempString.Remove(0, "IncludeDeliveredWorkSetTemplates".ToUpper().Length);
                                tempString = tempString.Trim();
                                if (tempString.StartsWith("="))
                                {
                                    tempString = tempString.Remove(0, 1);
                                    tempString = tempString.Trim();

                                    if (tempString.ToUpper() == "TRUE")
                                    {
                                        GlobalVars.IncludeDeliveredWorkSetTemplates = true;
                                        tempCounter = tempCounter + ", Including Standards\\WorkSetTemplates\\ location for Workset Templates (this is only used if PWUseDSWorkAreaTemplatesLoc or UseLocalFolderForWorkSetTemplates is set to true!)";
                                    }
                                    else if (tempString.ToUpper() == "FALSE")
                                    {
                                        GlobalVars.IncludeDeliveredWorkSetTemplates = false;
                                        tempCounter = tempCounter + ", Set to NOT include Standards\\WorkSetTemplates\\ location for Workset Templates (this is only used if PWUseDSWorkAreaTemplatesLoc or UseLocalFolderForWorkSetTemplates is set to true!)";
                                    }
                                }
                            }
                        }

                        // Returned as a Message even when nothing after "Found Settings File" was
                        // applied, for example when the file is empty.
                        var msg = tempCounter;

                        resultLog = new Logger() { Type = LogTypes.Message, message = msg, BrushColor = System.Windows.Media.Brushes.White };
                        return true;
                    }
                    else
                    {
                        // A missing file is not an error. The settings reset at the top of the
                        // method stay in force.
                        var msg = "No Settings file found, using default parameters";
                        resultLog = new Logger() { Type = LogTypes.Message, message = msg, BrushColor = System.Windows.Media.Brushes.White };
                        return true;
                    }
                }
            }
            catch (Exception x1)
            {
                // Reached from either branch. Settings applied before the exception remain in
                // GlobalVars, so the state can be partly updated when this returns false.
                var msg = "A problem occured when validating selected WorkSpace location" + "\n" + x1.Message.ToString();

                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = System.Windows.Media.Brushes.Red };
                return false;
            }
        }

        /// <summary>
        /// Lets the user choose the folder holding WorkSet CFG files on a Windows file system and
        /// stores it in workSetCFGsLocation with one trailing backslash. It returns true only when
        /// a folder was accepted, and in that case resultLog is null, so callers must check for
        /// null before using it.
        /// </summary>
        public bool selectWorkSetCFGLoc(out Logger resultLog, IntPtr hWnd)
        {
            try
            {
                if (isProjectWise)
                {
                    // In ProjectWise mode no dialog is shown. The result is false with an
                    // Error-typed log drawn with a white brush, not the red used for caught
                    // exceptions.
                    var msg = "Inside ProjectWise, WorkSet CFGs Location is not needed!";
                    resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = System.Windows.Media.Brushes.White };
                    return false;
                }
                else
                {
                    FolderSelectDialog fSD = new FolderSelectDialog();
                    fSD.Title = "Select folder containing all NorleLor's CONNECT WorkSpace WorkSet CFG files";
                    // Reopens the dialog at the previously chosen folder when there is one.
                    if (workSetCFGsLocation != null)
                    {
                        fSD.InitialDirectory = workSetCFGsLocation;
                    }

                    // ShowDialog returns true only when the user accepted a folder. Cancel leads
                    // to the Message log below.
                    if (fSD.ShowDialog(IntPtr.Zero))
                    {
                        // Any number of trailing backslashes is collapsed to one: "C:\Cfg\\" and
                        // "C:\Cfg" both become "C:\Cfg\", and a drive root "C:\" stays "C:\".
                        workSetCFGsLocation = fSD.FileName.TrimEnd('\\') + "\\";
                        // A null log signals success with nothing to report. Every failure path
                        // returns a Logger.
                        resultLog = null;
                        return true;
                    }
                    else
                    {
                        var msg = "WorkSet CFGs location selection canceled";
                        resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = System.Windows.Media.Brushes.White };
                        return false;
                    }
                }
            }
            catch (Exception x1)
            {
                var msg = "A problem occured when selecting WorkSet CFGs" + "\n" + x1.Message.ToString();

                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = System.Windows.Media.Brushes.Red };
                return false;
            }
        }

        /// <summary>
        /// Chooses the folder in which a new WorkSet will be created and stores it in
        /// workSetLocation, ending with a backslash. In ProjectWise mode it uses the ProjectWise
        /// folder picker and remembers the last choice. Otherwise it uses a Windows folder dialog.
        /// It returns true with a null resultLog only on success.
        /// </summary>
        public bool selectWorkSetLoc(out Logger resultLog, IntPtr hWnd)
        {
            try
            {
                if (isProjectWise)
                {
                    // The ProjectWise picker needs an active login. Without one, the method fails
                    // at once with a red Error log.
                    if (isPWLogedIn)
                    {
                        // Switches back to the user's own session, because getWorkSpaceSettings
                        // may have left the admin session current. The folder list and any folder
                        // created in the dialog then belong to the user's session.
                        PWWrappers.aaApi_SetCurrentSession(currentSesion);

                        StringBuilder reason = new StringBuilder(1024);
                        reason.Append("Select folder to create WorkSet inside of");

                        // The dialog opens on the folder chosen last time. folID is passed by ref
                        // and receives the folder the user picks.
                        Int32 folID = getLastSelectedFolderID();

                        // 0x10000000 = folder can be created
                        Int32 acceptReject = aaApi_SelectProjectDlg2(IntPtr.Zero, reason.ToString(), null, 0x10000000u, IntPtr.Zero, ref folID);

                        // An aborted dialog and a cancelled dialog give the same Message log and
                        // return false. Neither saves a folder ID.
                        if (acceptReject == (int)PWConstants.IDABORT)
                        {
                            var msg0 = "Selection of folder to create WorkSet Canceled or Failed to execute the operation";
                            resultLog = new Logger { Type = LogTypes.Message, message = msg0, BrushColor = System.Windows.Media.Brushes.White };
                            return false;
                        }

                        if (acceptReject == (int)PWConstants.IDCANCEL)
                        {
                            var msg0 = "Selection of folder to create WorkSet Canceled or Failed to execute the operation";
                            resultLog = new Logger { Type = LogTypes.Message, message = msg0, BrushColor = System.Windows.Media.Brushes.White };
                            return false;
                        }

                        // The choice is saved only after the dialog was accepted, so the next call
                        // opens on this folder.
                        saveLastSelectedFolderID(folID);

                        char seperator = '\\';

                        StringBuilder folderName = new StringBuilder(1024);
                        // The full folder name path is built with backslash separators into a
                        // buffer of 1024 characters. The call returns false if the path cannot be
                        // produced.
                        bool bRslt = PWWrappers.aaApi_GetProjectNamePath2(folID, false, seperator, folderName, 1024);
                        if (bRslt)
                        {
                            // A backslash is appended without trimming first, unlike the Windows
                            // branch, so the stored value always ends with exactly one added
                            // separator.
                            workSetLocation = folderName.ToString() + "\\";
                            resultLog = null;
                            return true;
                        }
                        else
                        {
                            // The ProjectWise error message and detail are joined with "; " and
                            // appended to the log text so the cause is visible to the user.
                            var errMsg = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();

                            var msg0 = "Failed to get selected ProjectWise Folder's Path for WorkSet folder creation location" + "\n" + errMsg;
                            resultLog = new Logger { Type = LogTypes.Error, message = msg0, BrushColor = System.Windows.Media.Brushes.Red };
                            return false;
                        }
                    }
                    else
                    {
                        var msg = "Not Logged into ProjectWise, cannot select location to create WorkSet!";
                        resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = System.Windows.Media.Brushes.Red };
                        return false;
                    }
                }
                else
                {
                    // The Windows branch does not need a login or a session. It behaves like
                    // selectWorkSetCFGLoc but writes to workSetLocation.
                    FolderSelectDialog fSD = new FolderSelectDialog();
                    fSD.Title = "Select folder to create WorkSet inside of";
                    if (workSetLocation != null)
                    {
                        fSD.InitialDirectory = workSetLocation;
                    }

                    if (fSD.ShowDialog(IntPtr.Zero))
                    {
                        // Trailing backslashes are normalized to exactly one, for example
                        // "D:\Jobs\" becomes "D:\Jobs\" and "D:\Jobs" also becomes "D:\Jobs\".
                        workSetLocation = fSD.FileName.TrimEnd('\\') + "\\";
                        resultLog = null;
                        return true;
                    }
                    else
                    {
                        var msg = "Selection of location to create WorkSet canceled";
                        resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = System.Windows.Media.Brushes.White };
                        return false;
                    }
                }              
            }
            catch (Exception x1)
            {
                // Any exception from the dialogs, the API calls or the folder-ID helpers ends
                // here. workSetLocation keeps its previous value unless it was already assigned
                // before the throw.
                var msg = "A problem occured when selecting location to create WorkSet" + "\n" + x1.Message.ToString();

                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = System.Windows.Media.Brushes.Red };
                return false;
            }
        }
        #endregion
    }
}

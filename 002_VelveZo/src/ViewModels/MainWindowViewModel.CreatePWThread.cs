/*
 * Builds a new workset by copying a template folder tree under the workset location through the PW
 * API wrappers, renaming it to the workset name, and then filling it in. Control runs as one long
 * chain: set the session, find the Bridge, Culvert, Wall, Engineering and Survey sub-templates,
 * copy and rename the workset root, add survey and engineering folders with their structure
 * subfolders, copy seed and standards documents, stamp the workset cfg, and apply permissions.
 * Every step reads view-model state such as workSetTemplates[selectedWorkSetIndex],
 * workSetLocation, workSpaceLocation, SurveyFolders, EngFolders and the GCS choice, and reports
 * through updateProgressBar. A failure before the workset root is renamed ends the run. A failure
 * after that is logged and the next step still runs, and any exception is caught and logged at the
 * end.
 */
using System;
using System.Linq;
using System.Windows.Media;
using VelveZo.Models;
using SimpleImpersonation;
using static VelveZo.Globals.GlobalMethods;
using static VelveZo.Globals.GlobalVars;
using ODOTPWWrappers;
using VelveZo.Globals;
using System.IO;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel
    {
        /// <summary>
        /// Takes everything it works on from view-model fields. The selected template, the
        /// destination location, the survey and engineering folder lists, the units flag and the
        /// GCS index must all be set before it is called. Nothing is returned: the outcome shows
        /// only in updateProgressBar messages and in the PW folders and documents that are created.
        /// The two-argument updateProgressBar calls name the current step, and the five-argument
        /// calls add a message with a LogTypes value and a color.
        /// </summary>
        internal unsafe void createPWThread(string e)
        {
            // The try covers every step, so an exception from a wrapper call, an index into
            // workSetTemplates or GCSs, or file access on the cfg ends the run at the catch at the
            // bottom. On that path nothing undoes work already done, so folders and documents
            // created before the exception stay in place.
            try
            {
                // errorString is refilled just before each failure message from the PW last-error
                // message and detail, joined as "message; detail". It must be read straight after
                // the failing call, because any later wrapper call can replace the last error.
                string errorString= "";
                bool bSetSessionSuccess = false;

                // For internal users with isOHDOTDS set, silentAdminPWLogin must succeed first,
                // and the session is then switched to the admin session pointer held in
                // GlobalVars, converted to an unsigned 32-bit value. The && short-circuits, so a
                // failed login skips the switch and gives false. External users, and any run with
                // isOHDOTDS clear, switch to currentSesion instead. Every wrapper call below works
                // in whichever session this picks, which is why it has to come first.
                bSetSessionSuccess = (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && GlobalVars.isOHDOTDS) ? (silentAdminPWLogin() && PWWrappers.aaApi_SetCurrentSession(Convert.ToUInt32(GlobalVars.SOLRIMEXAdminSessionPointer))) : PWWrappers.aaApi_SetCurrentSession(currentSesion);
                // False here skips everything below and goes straight to the session error
                // message, before any PW folder has been read or changed.
                if (bSetSessionSuccess)
                {
                    // The progress value passed is 0 throughout; only the message text changes as
                    // the steps advance.
                    updateProgressBar(0,"Copying Template WorkSet Folder Structure");
                    string worksetName = "";
                    // isNonPID picks the name for the workset root and for every workset-specific
                    // file: WorkSetName when it is set, otherwise PID. For a PID of 12345 the root
                    // becomes workSetLocation + "12345", the cfg 12345.cfg and the pset
                    // 12345.pset.
                    worksetName = (isNonPID) ? WorkSetName : PID; 

                    // newRoot starts at -1 so that a template with no source folder ends the run
                    // at the check below.
                    var newRoot = -1;
                    // nCHR, nSTR, nENG, nSRV and nWLL hold the folder IDs of the Culvert, Bridge,
                    // Engineering, Survey and Wall sub-templates once they are matched by name
                    // below. A value left at -1 means that sub-template was not found: every later
                    // copy that needs it is skipped with an error, while the rest of the run goes
                    // on. nRPT is set again for each survey folder to that folder's Reports
                    // folder.
                    int nCHR = -1;
                    int nSTR = -1;

                    int nENG = -1;
                    int nSRV = -1;
                    int nWLL = -1;
                    int nRPT = -1;

                    // The template's source folder holds the SOLRIMEX_SubTemplate_* child folders
                    // and the template cfg document. A value of -1 means no template location is
                    // set.
                    newRoot = workSetTemplates[selectedWorkSetIndex].sourcefolderID;
                    // A -1 source folder ends the run with the "not specified" message, before
                    // anything is looked up or copied.
                    if (newRoot != -1)
                    {
                        // nw_StrID is the parent folder that receives the copy, resolved from
                        // workSetLocation. srcFolderID is the template workset folder that gets
                        // copied. Both start at -1 and are checked together before any copy.
                        int nw_StrID = -1;
                        int srcFolderID = -1;
                        // aaApi_GetProjectIdByNamePath turns a full folder path into an ID and
                        // returns -1 when the path does not resolve. The code relies on that -1
                        // result at every lookup below.
                        nw_StrID = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation);
                        srcFolderID = workSetTemplates[selectedWorkSetIndex].folderID;

                        var err_Det = PWWrappers.aaApi_GetLastErrorDetail();
                        var err_msg = PWWrappers.aaApi_GetLastErrorMessage();

                        // aaApi_SelectChildProjects returns how many child folders were selected.
                        // The property getters below take only a field and a row index, so they
                        // read rows 0 to num-1 of this selection. A result of zero or below ends
                        // the run with the "Failed to find template WorkArea location" message.
                        var num = PWWrappers.aaApi_SelectChildProjects(newRoot);
                        if (num > 0)
                        {
                            for (int i = 0; i <= num - 1; i++)
                            {
                                // Both sides are upper-cased, so the match ignores case. There is
                                // no break, so if two children share a sub-template name the later
                                // row wins. Children whose names match none of the five are
                                // ignored.
                                string s = PWWrappers.aaApi_GetProjectStringProperty((int)PWConstants.ProjectPropertyStringField.PROJPROP_Name, i);
                                var pID = PWWrappers.aaApi_GetProjectNumericProperty((int)PWConstants.ProjectPropertyNumericField.PROJPROP_ProjectID, i);
                                if (s.ToUpper() == ("SOLRIMEX_SubTemplate_Bridge").ToUpper())
                                {
                                    nSTR = pID;
                                }
                                else if (s.ToUpper() == ("SOLRIMEX_SubTemplate_Culvert").ToUpper())
                                {
                                    nCHR = pID;
                                }
                                else if (s.ToUpper() == ("SOLRIMEX_SubTemplate_Wall").ToUpper())
                                {
                                    nWLL = pID;
                                }
                                else if (s.ToUpper() == ("SOLRIMEX_SubTemplate_Engineering").ToUpper())
                                {
                                    nENG = pID;
                                }
                                else if (s.ToUpper() == ("SOLRIMEX_SubTemplate_Survey").ToUpper())
                                {
                                    nSRV = pID;
                                }
                            }


                            // Both the template workset folder and the destination parent must
                            // resolve. If either is -1, the run ends with "Failed to find template
                            // workset" and nothing is copied, because the fallback search and
                            // every copy below depend on these IDs.
                            if (srcFolderID != -1 && nw_StrID != -1)
                            {
                                // nCopyStatus takes the result of each permission helper below in
                                // turn, so each call replaces the value the last one left.
                                bool nCopyStatus = false;

                                // For templates whose source is anything other than
                                // StandardTemplate, a sub-template not found in the template's own
                                // folder is looked up in workSpaceLocation +
                                // "Standards\\WorksetTemplates". The fallback runs only when at
                                // least one of the five IDs is still -1. For StandardTemplate
                                // sources, missing sub-templates stay at -1.
                                if (workSetTemplates[selectedWorkSetIndex].worksetTemplateSource != worksetTemplateSources.StandardTemplate)
                                {
                                    if (nCHR == -1 || nSTR == -1 || nWLL == -1 || nENG == -1 || nSRV == -1)
                                    {
                                        // workSpaceLocation is joined directly to
                                        // "Standards\\WorksetTemplates", so it must already end
                                        // with a path separator. workSetLocation is joined to
                                        // worksetName the same way throughout.
                                        var nStdFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Standards\\WorksetTemplates");
                                        if (nStdFolder > -1)
                                        {
                                            // The getters read by row index alone, so after this
                                            // select they return the Standards children, not the
                                            // template's. The first loop has therefore finished
                                            // with its rows before this call.
                                            var num2 = PWWrappers.aaApi_SelectChildProjects(nStdFolder);
                                            if (num2 > 0)
                                            {
                                                // The same name tests as the first loop, but each
                                                // assignment is guarded by its own -1 check.
                                                for (int i = 0; i <= num2 - 1; i++)
                                                {
                                                    string s = PWWrappers.aaApi_GetProjectStringProperty((int)PWConstants.ProjectPropertyStringField.PROJPROP_Name, i);
                                                    var pID = PWWrappers.aaApi_GetProjectNumericProperty((int)PWConstants.ProjectPropertyNumericField.PROJPROP_ProjectID, i);
                                                    if (s.ToUpper() == ("SOLRIMEX_SubTemplate_Bridge").ToUpper())
                                                    {
                                                        // Each guard keeps any ID already found in the
                                                        // template's own folder, so the Standards folder
                                                        // only fills gaps. Within the Standards folder the
                                                        // first matching row is kept, because later matches
                                                        // see an ID that is no longer -1.
                                                        if (nSTR == -1)
                                                        {
                                                            nSTR = pID;
                                                        }
                                                    }
                                                    else if (s.ToUpper() == ("SOLRIMEX_SubTemplate_Culvert").ToUpper())
                                                    {
                                                        if (nCHR == -1)
                                                        {
                                                            nCHR = pID;
                                                        }
                                                    }
                                                    else if (s.ToUpper() == ("SOLRIMEX_SubTemplate_Wall").ToUpper())
                                                    {
                                                        if (nWLL == -1)
                                                        {
                                                            nWLL = pID;
                                                        }
                                                    }
                                                    else if (s.ToUpper() == ("SOLRIMEX_SubTemplate_Engineering").ToUpper())
                                                    {
                                                        if (nENG == -1)
                                                        {
                                                            nENG = pID;
                                                        }
                                                    }
                                                    else if (s.ToUpper() == ("SOLRIMEX_SubTemplate_Survey").ToUpper())
                                                    {
                                                        if (nSRV == -1)
                                                        {
                                                            nSRV = pID;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                // nTempWS is passed by ref to every aaApi_CopyProjectWithHierarchy
                                // call and may be rewritten each time. The code finds each copy
                                // afterward by its path rather than through this variable.
                                int nTempWS = 0;

                                // If a folder with the target name already resolves under
                                // workSetLocation, the run ends with "already exists" before
                                // anything is copied, so an existing workset is not copied over.
                                var nDestWS = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName);
                                if (nDestWS == -1)
                                {
                                    // Copies the whole template workset tree into the destination
                                    // parent. The copy keeps the template's folder name, which is
                                    // why the next step finds it by folderName and then renames
                                    // it. This root copy passes PROJCOPY_Admin together with the
                                    // hierarchy setting bits, while the sub-template copies below
                                    // pass only the hierarchy bits. A failed copy goes to the
                                    // cleanup branch at the end of this block.
                                    if (PWWrappers.aaApi_CopyProjectWithHierarchy(srcFolderID, nw_StrID, PWConstants.ProjectCopyFlags.PROJCOPY_Admin | PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, (IntPtr)(0), (IntPtr)(0), ref nTempWS))
                                    {

                                        updateProgressBar(0,"",LogTypes.Message,"Copied WorkArea/WorkSet Template",Colors.White);
                                        // The lookup joins workSetLocation with the template's
                                        // folderName, so it finds the copy only if it landed
                                        // directly under the destination parent with that name. A
                                        // -1 result ends the run without any cleanup.
                                        var iNewWorkSet = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + workSetTemplates[selectedWorkSetIndex].folderName);
                                        if (iNewWorkSet != -1)
                                        {
                                            // Renames the copied root to worksetName, passing -1
                                            // and null for aaApi_ModifyProject's other arguments.
                                            // Every later path is built from workSetLocation +
                                            // worksetName, so none of the steps below can run
                                            // until this rename has worked. If it fails, the
                                            // copied root is deleted.
                                            if (PWWrappers.aaApi_ModifyProject(iNewWorkSet, -1, -1, -1, worksetName, null))
                                            {
                                                updateProgressBar(0,"",LogTypes.Message,$"Renamed Workset to {worksetName}",Colors.White);

                                                // Only PID worksets made by internal users with
                                                // isOHDOTDS set are recorded and given project
                                                // properties. A failure in setPIDProperties is
                                                // logged in orange and the run goes on to the survey
                                                // folders.
                                                if (!isNonPID && GlobalVars.UserType != UserTypes.ExternaltoNorleLor && GlobalVars.isOHDOTDS)
                                                {
                                                    // The name is added before setPIDProperties runs, so
                                                    // it stays in _existingPIDS even if setting the
                                                    // properties then fails.
                                                    _existingPIDS.Add(worksetName);

                                                    //Set Project Properties
                                                    if (setPIDProperties(iNewWorkSet, worksetName))
                                                    {
                                                        updateProgressBar(0, "", LogTypes.Success,"Successfully set Project properties!", Colors.Green);
                                                    }
                                                    else
                                                    {
                                                        updateProgressBar(0, "", LogTypes.Error,"Failed to set Project properties!", Colors.Orange);
                                                    }
                                                    
                                                }

                                                // Survey folders are handled one at a time, in list
                                                // order. An entry with allowdelete set is built as a
                                                // new folder from the Survey sub-template. An entry
                                                // without it makes no copy: its folder is looked up
                                                // in the copied workset by folderName, and only the
                                                // Survey Master file is added.
                                                foreach (var survfldr in SurveyFolders)
                                                {
                                                    // allowdelete picks the branch: set means copy,
                                                    // rename, add the Survey Master and apply
                                                    // permissions; clear means only add the Survey
                                                    // Master to a folder that must already exist.
                                                    if(survfldr.allowdelete)
                                                    {
                                                        // With nSRV at -1 no folder is created for this
                                                        // entry and the else branch logs an error. The loop
                                                        // then moves on to the next entry.
                                                        if (nSRV != -1)
                                                        {
                                                            //Copy Survey Subfolder

                                                            updateProgressBar(0,$"Creating additional survey folder, {survfldr.folderName}");
                                                            // Each copy arrives as SOLRIMEX_SubTemplate_Survey
                                                            // inside the workset. It must be renamed before the
                                                            // next loop pass, or the next copy collides with it
                                                            // or the lookup finds the wrong folder.
                                                            if (PWWrappers.aaApi_CopyProjectWithHierarchy(nSRV, iNewWorkSet, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, (IntPtr)(0), (IntPtr)(0), ref nTempWS))
                                                            {
                                                                // The copy lands under the workset root and keeps
                                                                // the sub-template's name, so it is found at that
                                                                // fixed path. For worksetName 12345 the lookup is
                                                                // workSetLocation +
                                                                // "12345\\SOLRIMEX_SubTemplate_Survey".
                                                                var nSurvSubfolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\SOLRIMEX_SubTemplate_Survey");
                                                                if (nSurvSubfolder != -1)
                                                                {
                                                                    updateProgressBar(0,"",LogTypes.Message,"Finished copying additional survey folder for "+survfldr.folderName,Colors.White);
                                                                    // If this rename fails, the folder keeps its
                                                                    // template name, and the Survey Master and
                                                                    // permission steps for this entry are both skipped.
                                                                    // The failure message asks for a manual rename.
                                                                    if (PWWrappers.aaApi_ModifyProject(nSurvSubfolder, -1, -1, -1, survfldr.folderName, null))
                                                                    {
                                                                        updateProgressBar(0,"",LogTypes.Message,$"Renamed additional survey folder to {survfldr.folderName}",Colors.White);
                                                                        // PWFolderID is set only on this path, after a
                                                                        // successful copy and rename. Entries that were
                                                                        // skipped or failed, and entries without
                                                                        // allowdelete, do not get it here.
                                                                        survfldr.PWFolderID = nSurvSubfolder;

                                                                        //Add template Survey Master if found
                                                                        nRPT = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\" + survfldr.folderName + "\\SurveyData\\Reports");
                                                                        // Without a Reports folder the Survey Master is not
                                                                        // added, but the permission step below still runs
                                                                        // for this folder.
                                                                        if (nRPT != -1)
                                                                        {
                                                                            updateProgressBar(0,"Adding Survey master to " + survfldr.folderName);
                                                                            // The Survey Files standards folder and its
                                                                            // documents are selected again for every survey
                                                                            // folder, not once for the whole run.
                                                                            var nSrvMstFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Standards\\Survey Files");
                                                                            // templateSrvMstrID stays -1 unless a match is
                                                                            // found, and the copy runs only when
                                                                            // fndTmptSrvMstFile is set, so the copy is never
                                                                            // called with -1.
                                                                            var templateSrvMstrID = -1;
                                                                            if (nSrvMstFolder != -1)
                                                                            {
                                                                                // A count of zero leaves fndTmptSrvMstFile false,
                                                                                // and the run logs the "Failed to find template
                                                                                // Survey Master File" message for this folder.
                                                                                var nSrvMstDocs = PWWrappers.aaApi_SelectDocumentsByProjectId(nSrvMstFolder);
                                                                                var fndTmptSrvMstFile = false;
                                                                                if (nSrvMstDocs > 0)
                                                                                {
                                                                                    for (int i = 0; i <= nSrvMstDocs - 1; i++)
                                                                                    {
                                                                                        var s = PWWrappers.aaApi_GetDocumentStringProperty((int)PWConstants.DocumentPropertyField.DOCPROP_Name, i);
                                                                                        var srvMstID = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWConstants.DocumentPropertyField.DOCPROP_DocumentID, i);
                                                                                        // Matched case-insensitively on the document name.
                                                                                        // The loop breaks at the first match, so a second
                                                                                        // document with the same name later in the selection
                                                                                        // is ignored.
                                                                                        if (s.ToUpper() == "XXXXXX_SurveyMaster.xlsm".ToUpper())
                                                                                        {
                                                                                            fndTmptSrvMstFile = true;
                                                                                            templateSrvMstrID = srvMstID;
                                                                                            break;
                                                                                        }
                                                                                    }
                                                                                }
                                                                                if (fndTmptSrvMstFile)
                                                                                {
                                                                                    var newDocID = -1;
                                                                                    // Copies the template workbook into this folder's
                                                                                    // Reports under a workset-specific name, passed as
                                                                                    // both name arguments, with
                                                                                    // DOC_CopyWithoutReferences. For worksetName 12345
                                                                                    // the new document is 12345_SurveyMaster.xlsm. Every
                                                                                    // survey folder gets the same file name, kept apart
                                                                                    // by its own Reports folder.
                                                                                    if (PWWrappers.aaApi_CopyDocument(nSrvMstFolder, templateSrvMstrID, nRPT, ref newDocID, null,
                                                                                        $"{worksetName}_SurveyMaster.xlsm", $"{worksetName}_SurveyMaster.xlsm", null, (uint)PWConstants.DocumentCopyFlags.DOC_CopyWithoutReferences))
                                                                                    {
                                                                                        updateProgressBar(0, "", LogTypes.Message, "Added Survey Master to " + survfldr.folderName, Colors.White);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        // Read right after the failing copy, so the message
                                                                                        // and detail describe that call and not a later one.
                                                                                        errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                        updateProgressBar(0, "", LogTypes.Error, $"Failed to copy survey master file!!!. Survey Master not added to {survfldr.folderName}\n{errorString}", Colors.Red);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    updateProgressBar(0,"",LogTypes.Error,$"Failed to find template Survey Master File!!!. Survey Master not added to {survfldr.folderName}",Colors.Red);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                updateProgressBar(0,"",LogTypes.Error,$"Failed to find template Survey Master File (missing Survey Files folder)!!!. Survey Master not added to {survfldr.folderName}",Colors.Red);
                                                                            }

                                                                        }
                                                                        else
                                                                        {
                                                                            updateProgressBar(0,"",LogTypes.Error,$"Failed to find Reports folder inside newly created {survfldr.folderName} folder, Survey Master not added to {survfldr.folderName}",Colors.Red);
                                                                        }

                                                                        // Permissions are applied only to added survey
                                                                        // folders, and only for internal users with
                                                                        // isOHDOTDS set. They run after the rename whether
                                                                        // or not the Survey Master was added.
                                                                        if (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && GlobalVars.isOHDOTDS)
                                                                        {
                                                                            // applyexternalSurvPermissions gets the new folder's
                                                                            // ID and name along with selMember.
                                                                            // addexternalAdminFolder gets the same selMember but
                                                                            // the workset root path, not the survey folder path.
                                                                            nCopyStatus = applyexternalSurvPermissions(nSurvSubfolder,survfldr.folderName,survfldr.selMember);
                                                                            addexternalAdminFolder(survfldr.selMember, workSetLocation + worksetName);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                        // The message asks for a manual rename and a manual
                                                                        // Survey Master. The folder is left under the name
                                                                        // SOLRIMEX_SubTemplate_Survey.
                                                                        updateProgressBar(0,"",LogTypes.Error,$"Failed to rename SOLRIMEX_SubTemplate_Survey folder to {survfldr.folderName}, Please name  this manually and add survey master file \n{errorString}",Colors.Red);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    updateProgressBar(0,"",LogTypes.Error,$"Failed to find newly created {survfldr.folderName} folder, Survey Master not added to {survfldr.folderName}",Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                errorString = PWWrappers.aaApi_GetLastErrorMessage()+"; "+PWWrappers.aaApi_GetLastErrorDetail();
                                                                // When the copy itself fails nothing is looked up or
                                                                // renamed, and the loop continues with the next
                                                                // survey folder.
                                                                updateProgressBar(0,"",LogTypes.Error,$"Failed to copy SOLRIMEX_SubTemplate_Survey folder to {survfldr.folderName}\n {errorString}",Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template Survey Master File!!!. Survey Master not added to {survfldr.folderName}", Colors.Red);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // This branch makes no copy and no rename, so the
                                                        // folder must already exist in the copied template
                                                        // under folderName. It does not set PWFolderID and
                                                        // makes no permission calls.
                                                        nRPT = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\" + survfldr.folderName + "\\SurveyData\\Reports");
                                                        if (nRPT != -1)
                                                        {
                                                            updateProgressBar(0, "Adding Survey master to " + survfldr.folderName);
                                                            // The same Survey Master lookup and copy as in the
                                                            // added-folder branch. A change to the template file
                                                            // name or the copy name has to be made in both
                                                            // places.
                                                            var nSrvMstFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Standards\\Survey Files");
                                                            var templateSrvMstrID = -1;
                                                            if (nSrvMstFolder != -1)
                                                            {
                                                                // The Survey Files folder is selected again here,
                                                                // for each existing survey folder.
                                                                var nSrvMstDocs = PWWrappers.aaApi_SelectDocumentsByProjectId(nSrvMstFolder);
                                                                var fndTmptSrvMstFile = false;
                                                                if (nSrvMstDocs > 0)
                                                                {
                                                                    for (int i = 0; i <= nSrvMstDocs - 1; i++)
                                                                    {
                                                                        var s = PWWrappers.aaApi_GetDocumentStringProperty((int)PWConstants.DocumentPropertyField.DOCPROP_Name, i);
                                                                        var srvMstID = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWConstants.DocumentPropertyField.DOCPROP_DocumentID, i);
                                                                        if (s.ToUpper() == "XXXXXX_SurveyMaster.xlsm".ToUpper())
                                                                        {
                                                                            fndTmptSrvMstFile = true;
                                                                            templateSrvMstrID = srvMstID;
                                                                            break;
                                                                        }
                                                                    }
                                                                }
                                                                if (fndTmptSrvMstFile)
                                                                {
                                                                    var newDocID = -1;
                                                                    // Same name pattern as the added folders: for
                                                                    // worksetName 12345 the copy is
                                                                    // 12345_SurveyMaster.xlsm in this folder's
                                                                    // SurveyData\Reports.
                                                                    if (PWWrappers.aaApi_CopyDocument(nSrvMstFolder, templateSrvMstrID, nRPT, ref newDocID, null,
                                                                        $"{worksetName}_SurveyMaster.xlsm", $"{worksetName}_SurveyMaster.xlsm", null, (uint)PWConstants.DocumentCopyFlags.DOC_CopyWithoutReferences))
                                                                    {
                                                                        updateProgressBar(0, "", LogTypes.Message, "Added Survey Master to " + survfldr.folderName, Colors.White);
                                                                    }
                                                                    else
                                                                    {
                                                                        errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                        updateProgressBar(0, "", LogTypes.Error, $"Failed to copy survey master file!!!. Survey Master not added to {survfldr.folderName}\n{errorString}", Colors.Red);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find template Survey Master File!!!. Survey Master not added to {survfldr.folderName}", Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to find template Survey Master File (missing Survey Files folder)!!!. Survey Master not added to {survfldr.folderName}", Colors.Red);
                                                            }

                                                        }
                                                        else
                                                        {
                                                            // The message gives the full Reports path that
                                                            // failed to resolve, which shows the folder name
                                                            // that was expected.
                                                            updateProgressBar(0,"",LogTypes.Error,"Failed to find "+workSetLocation + worksetName + "\\" + survfldr.folderName+"\\SurveyData\\Reports. Survey Master not added to workset",Colors.Red);
                                                        }
                                                    }
                                                }

                                                // Engineering folders follow the survey pattern. An
                                                // entry with allowdelete set is copied from the
                                                // Engineering sub-template and renamed. An entry
                                                // without it is found by folderName. In both cases,
                                                // subfolders with allowdelete set are then added as
                                                // Bridge, Culvert or Wall folders under that entry's
                                                // Structures folder.
                                                foreach (var engfldr in EngFolders)
                                                {
                                                    if (engfldr.allowdelete)
                                                    {
                                                        // With nENG at -1 neither the engineering folder nor
                                                        // any of its structure subfolders is created for
                                                        // this entry.
                                                        if (nENG != -1)
                                                        {
                                                            //Copy Engineering Subfolder

                                                            updateProgressBar(0, $"Creating additional engineering folder, {engfldr.folderName}");
                                                            // The engineering copy arrives as
                                                            // SOLRIMEX_SubTemplate_Engineering and must be
                                                            // renamed before the next pass, for the same reason
                                                            // as the survey folders.
                                                            if (PWWrappers.aaApi_CopyProjectWithHierarchy(nENG, iNewWorkSet, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, (IntPtr)(0), (IntPtr)(0), ref nTempWS))
                                                            {
                                                                // Found by the fixed sub-template name directly
                                                                // under the workset root, as with the survey copies.
                                                                // For worksetName 12345 the path ends in
                                                                // "12345\\SOLRIMEX_SubTemplate_Engineering".
                                                                var nENGSubfolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\SOLRIMEX_SubTemplate_Engineering");
                                                                if (nENGSubfolder != -1)
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Message, "Finished copying additional Engineering folder for " + engfldr.folderName, Colors.White);
                                                                    // A failed rename leaves the copy under its template
                                                                    // name. The structure copies and permissions for
                                                                    // this entry are then skipped, because they all sit
                                                                    // inside the success branch.
                                                                    if (PWWrappers.aaApi_ModifyProject(nENGSubfolder, -1, -1, -1, engfldr.folderName, null))
                                                                    {
                                                                        updateProgressBar(0, "", LogTypes.Message, $"Renamed additional Engineering folder to {engfldr.folderName}", Colors.White);
                                                                        // PWFolderID is set only after a successful copy and
                                                                        // rename, as for survey folders.
                                                                        engfldr.PWFolderID = nENGSubfolder;

                                                                        // Structures is looked up under the new folder name,
                                                                        // so the structure copies run only for engineering
                                                                        // folders whose rename worked. If the folder is not
                                                                        // found, one message covers all of this entry's
                                                                        // structures.
                                                                        var nStructureFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\" + engfldr.folderName + "\\Structures");
                                                                        if (nStructureFolder != -1)
                                                                        {
                                                                            // Only subfolders with allowdelete set are copied. A
                                                                            // structType other than Bridge, Culvert or Wall
                                                                            // matches no branch and is skipped without a
                                                                            // message.
                                                                            foreach (var strct in engfldr.subfolders)
                                                                            {
                                                                                // Subfolders without allowdelete are left as they
                                                                                // are. They get no copy and no rename.
                                                                                if (strct.allowdelete)
                                                                                {
                                                                                    //Copy Bridge Subfolder

                                                                                    if (strct.structType == structureTypes.Bridge)
                                                                                    {
                                                                                        //Bridge
                                                                                        if (nSTR != -1)
                                                                                        {
                                                                                            updateProgressBar(0, $"Creating bridge folder, {strct.folderName} in {engfldr.folderName}");
                                                                                            // The bridge template arrives as
                                                                                            // SOLRIMEX_SubTemplate_Bridge under Structures.
                                                                                            // Renaming it right after the copy keeps the next
                                                                                            // bridge copy from finding or colliding with this
                                                                                            // one.
                                                                                            if (PWWrappers.aaApi_CopyProjectWithHierarchy(nSTR, nStructureFolder, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, (IntPtr)(0), (IntPtr)(0), ref nTempWS))
                                                                                            {
                                                                                                updateProgressBar(0, "", LogTypes.Message, $"Finished copying Bridge template for {engfldr.folderName}\\Structures\\{strct.folderName}", Colors.White);
                                                                                                // The path uses engfldr.folderName, the name set by
                                                                                                // the rename above, and the fixed Bridge template
                                                                                                // name inside Structures.
                                                                                                var nTstFolderUsed = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\" + engfldr.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Bridge");
                                                                                                if (nTstFolderUsed != -1)
                                                                                                {

                                                                                                    // The new bridge folder is renamed to the entry's
                                                                                                    // folderName. A failure is logged with a request for
                                                                                                    // a manual rename, and the loop still moves on to
                                                                                                    // the next structure.
                                                                                                    if (PWWrappers.aaApi_ModifyProject(nTstFolderUsed, -1, -1, -1, strct.folderName, null))
                                                                                                    {
                                                                                                        updateProgressBar(0, "", LogTypes.Message, $"Renamed Bridge folder template to {strct.folderName}", Colors.White);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                                        updateProgressBar(0, "", LogTypes.Error, $"Failed to rename SOLRIMEX_SubTemplate_Bridge folder to {strct.folderName}, Please name this manually \n{errorString}", Colors.Red);
                                                                                                    }
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find newly created {strct.folderName} folder", Colors.Red);
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to copy SOLRIMEX_SubTemplate_Bridge folder to {engfldr.folderName}\\Structures\\\n {errorString}", Colors.Red);
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Without a Bridge sub-template every bridge entry
                                                                                            // logs this message and is skipped. Culvert and wall
                                                                                            // entries are not affected.
                                                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template Bridge folder. Bridge  {strct.folderName}  not added to {engfldr.folderName}\\Structures\\", Colors.Red);
                                                                                        }
                                                                                    }

                                                                                    else if (strct.structType == structureTypes.Culvert)
                                                                                    {
                                                                                        //Culvert
                                                                                        if (nCHR != -1)
                                                                                        {
                                                                                            updateProgressBar(0, $"Creating culvert folder, {strct.folderName} in {engfldr.folderName}");
                                                                                            // Culvert copies repeat the bridge steps with nCHR
                                                                                            // as the source and SOLRIMEX_SubTemplate_Culvert as
                                                                                            // the name to look up. Each copy is renamed before
                                                                                            // the loop takes the next structure.
                                                                                            if (PWWrappers.aaApi_CopyProjectWithHierarchy(nCHR, nStructureFolder, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, (IntPtr)(0), (IntPtr)(0), ref nTempWS))
                                                                                            {
                                                                                                updateProgressBar(0, "", LogTypes.Message, $"Finished copying culvert template for {engfldr.folderName}\\Structures\\{strct.folderName}", Colors.White);
                                                                                                // Found by the template's own name inside this
                                                                                                // Structures folder, then renamed to
                                                                                                // strct.folderName. For an engineering folder named
                                                                                                // Eng2 and worksetName 12345, the path ends in
                                                                                                // "12345\\Eng2\\Structures\\SOLRIMEX_SubTemplate_Culvert".
                                                                                                var nTstFolderUsed = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\" + engfldr.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Culvert");
                                                                                                if (nTstFolderUsed != -1)
                                                                                                {

                                                                                                    if (PWWrappers.aaApi_ModifyProject(nTstFolderUsed, -1, -1, -1, strct.folderName, null))
                                                                                                    {
                                                                                                        updateProgressBar(0, "", LogTypes.Message, $"Renamed Culvert folder template to {strct.folderName}", Colors.White);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                                        updateProgressBar(0, "", LogTypes.Error, $"Failed to rename SOLRIMEX_SubTemplate_Culvert folder to {strct.folderName}, Please name this manually \n{errorString}", Colors.Red);
                                                                                                    }
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find newly created {strct.folderName} folder", Colors.Red);
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to copy SOLRIMEX_SubTemplate_Culvert folder to {engfldr.folderName}\\Structures\\\n {errorString}", Colors.Red);
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Logged once per culvert entry when nCHR is -1.
                                                                                            // Nothing is copied for that entry.
                                                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template Culvert folder. Culvert {strct.folderName} not added to {engfldr.folderName}\\Structures\\", Colors.Red);
                                                                                        }
                                                                                    }
                                                                                    else if (strct.structType == structureTypes.Wall)
                                                                                    {
                                                                                        //Wall
                                                                                        if (nWLL != -1)
                                                                                        {
                                                                                            updateProgressBar(0, $"Creating wall folder, {strct.folderName} in {engfldr.folderName}");
                                                                                            // Wall copies use nWLL and the
                                                                                            // SOLRIMEX_SubTemplate_Wall name, and otherwise
                                                                                            // follow the same copy, look-up and rename steps as
                                                                                            // bridges and culverts.
                                                                                            if (PWWrappers.aaApi_CopyProjectWithHierarchy(nWLL, nStructureFolder, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, (IntPtr)(0), (IntPtr)(0), ref nTempWS))
                                                                                            {
                                                                                                updateProgressBar(0, "", LogTypes.Message, $"Finished copying Wall template for {engfldr.folderName}\\Structures\\{strct.folderName}", Colors.White);
                                                                                                var nTstFolderUsed = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\" + engfldr.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Wall");
                                                                                                if (nTstFolderUsed != -1)
                                                                                                {

                                                                                                    if (PWWrappers.aaApi_ModifyProject(nTstFolderUsed, -1, -1, -1, strct.folderName, null))
                                                                                                    {
                                                                                                        updateProgressBar(0, "", LogTypes.Message, $"Renamed Wall folder template to {strct.folderName}", Colors.White);
                                                                                                    }
                                                                                                    else
                                                                                                    {
                                                                                                        errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                                        updateProgressBar(0, "", LogTypes.Error, $"Failed to rename SOLRIMEX_SubTemplate_Wall folder to {strct.folderName}, Please name this manually \n{errorString}", Colors.Red);
                                                                                                    }
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find newly created {strct.folderName} folder", Colors.Red);
                                                                                                }
                                                                                            }
                                                                                            else
                                                                                            {
                                                                                                errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to copy SOLRIMEX_SubTemplate_Wall folder to {engfldr.folderName}\\Structures\\\n {errorString}", Colors.Red);
                                                                                            }
                                                                                        }
                                                                                        else
                                                                                        {
                                                                                            // Logged once per wall entry when nWLL is -1.
                                                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template Wall folder. Wall {strct.folderName} not added to {engfldr.folderName}\\Structures\\", Colors.Red);
                                                                                        }
                                                                                    }
                                                                                }
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            // When Structures cannot be found none of this
                                                                            // entry's structures are added, but the permission
                                                                            // step just below still runs.
                                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find Structures folder, Bridge/Culvert/Wall folders not added to {engfldr.folderName}\\Structures\\", Colors.Red);
                                                                        }

                                                                        // Engineering permissions match the survey ones.
                                                                        // They run only for added folders whose rename
                                                                        // succeeded, for internal users with isOHDOTDS set,
                                                                        // and whether or not the structure subfolders were
                                                                        // added.
                                                                        if (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && GlobalVars.isOHDOTDS)
                                                                        {
                                                                            // As for survey folders, the permission helper gets
                                                                            // the folder itself and addexternalAdminFolder gets
                                                                            // the workset root path, both with selMember.
                                                                            nCopyStatus = applyexternalEngPermissions(nENGSubfolder, engfldr.folderName,engfldr.selMember);
                                                                            addexternalAdminFolder(engfldr.selMember, workSetLocation + worksetName);
                                                                        }
                                                                    }
                                                                    else
                                                                    {
                                                                        errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                        updateProgressBar(0, "", LogTypes.Error, $"Failed to rename SOLRIMEX_SubTemplate_Engineering folder to {engfldr.folderName}, Please name  this manually \n{errorString}", Colors.Red);
                                                                    }
                                                                }
                                                                else
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find newly created {engfldr.folderName} folder", Colors.Red);
                                                                }


                                                            }
                                                            else
                                                            {
                                                                errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to copy SOLRIMEX_SubTemplate_Engineering folder to {engfldr.folderName}\n {errorString}", Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template for additional Engineering folder, {engfldr.folderName} not created", Colors.Red);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // For engineering folders that came with the
                                                        // template only the structure subfolders are added.
                                                        // The folder is not copied, renamed or given
                                                        // permissions here, and its Structures folder must
                                                        // exist under folderName.
                                                        var nStructureFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\" + engfldr.folderName + "\\Structures");
                                                        if (nStructureFolder != -1)
                                                        {
                                                            // This loop repeats the structure copy steps of the
                                                            // added-folder branch. A change to a structure type,
                                                            // template name or message has to be made in both
                                                            // loops.
                                                            foreach (var strct in engfldr.subfolders)
                                                            {
                                                                if (strct.allowdelete)
                                                                {
                                                                    //Copy Bridge Subfolder

                                                                    if (strct.structType == structureTypes.Bridge)
                                                                    {
                                                                        //Bridge
                                                                        if (nSTR != -1)
                                                                        {
                                                                            updateProgressBar(0, $"Creating bridge folder, {strct.folderName} in {engfldr.folderName}");
                                                                            // The bridge copy is renamed before the next
                                                                            // structure is added, so the
                                                                            // SOLRIMEX_SubTemplate_Bridge path only ever points
                                                                            // at the newest copy.
                                                                            if (PWWrappers.aaApi_CopyProjectWithHierarchy(nSTR, nStructureFolder, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, (IntPtr)(0), (IntPtr)(0), ref nTempWS))
                                                                            {
                                                                                updateProgressBar(0, "", LogTypes.Message, $"Finished copying Bridge template for {engfldr.folderName}\\Structures\\{strct.folderName}", Colors.White);
                                                                                // Looked up under the existing engineering folder's
                                                                                // name, in the same way as in the added-folder
                                                                                // branch.
                                                                                var nTstFolderUsed = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\" + engfldr.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Bridge");
                                                                                if (nTstFolderUsed != -1)
                                                                                {

                                                                                    if (PWWrappers.aaApi_ModifyProject(nTstFolderUsed, -1, -1, -1, strct.folderName, null))
                                                                                    {
                                                                                        updateProgressBar(0, "", LogTypes.Message, $"Renamed Bridge folder template to {strct.folderName}", Colors.White);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                        updateProgressBar(0, "", LogTypes.Error, $"Failed to rename SOLRIMEX_SubTemplate_Bridge folder to {strct.folderName}, Please name this manually \n{errorString}", Colors.Red);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find newly created {strct.folderName} folder", Colors.Red);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to copy SOLRIMEX_SubTemplate_Bridge folder to {engfldr.folderName}\\Structures\\\n {errorString}", Colors.Red);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template Bridge folder. Bridge  {strct.folderName}  not added to {engfldr.folderName}\\Structures\\", Colors.Red);
                                                                        }
                                                                    }

                                                                    else if (strct.structType == structureTypes.Culvert)
                                                                    {
                                                                        //Culvert
                                                                        if (nCHR != -1)
                                                                        {
                                                                            updateProgressBar(0, $"Creating culvert folder, {strct.folderName} in {engfldr.folderName}");
                                                                            // Same culvert copy as the branch above, copied into
                                                                            // this existing folder's Structures folder.
                                                                            if (PWWrappers.aaApi_CopyProjectWithHierarchy(nCHR, nStructureFolder, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, (IntPtr)(0), (IntPtr)(0), ref nTempWS))
                                                                            {
                                                                                updateProgressBar(0, "", LogTypes.Message, $"Finished copying culvert template for {engfldr.folderName}\\Structures\\{strct.folderName}", Colors.White);
                                                                                var nTstFolderUsed = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\" + engfldr.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Culvert");
                                                                                if (nTstFolderUsed != -1)
                                                                                {

                                                                                    if (PWWrappers.aaApi_ModifyProject(nTstFolderUsed, -1, -1, -1, strct.folderName, null))
                                                                                    {
                                                                                        updateProgressBar(0, "", LogTypes.Message, $"Renamed Culvert folder template to {strct.folderName}", Colors.White);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                        updateProgressBar(0, "", LogTypes.Error, $"Failed to rename SOLRIMEX_SubTemplate_Culvert folder to {strct.folderName}, Please name this manually \n{errorString}", Colors.Red);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find newly created {strct.folderName} folder", Colors.Red);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to copy SOLRIMEX_SubTemplate_Culvert folder to {engfldr.folderName}\\Structures\\\n {errorString}", Colors.Red);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template Culvert folder. Culvert {strct.folderName} not added to {engfldr.folderName}\\Structures\\", Colors.Red);
                                                                        }
                                                                    }
                                                                    else if (strct.structType == structureTypes.Wall)
                                                                    {
                                                                        //Wall
                                                                        if (nWLL != -1)
                                                                        {
                                                                            updateProgressBar(0, $"Creating wall folder, {strct.folderName} in {engfldr.folderName}");
                                                                            // Same wall copy as the branch above, copied into
                                                                            // this existing folder's Structures folder.
                                                                            if (PWWrappers.aaApi_CopyProjectWithHierarchy(nWLL, nStructureFolder, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, PWConstants.ProjectCopyFlags.PROJCOPY_HierarchySettingBits, (IntPtr)(0), (IntPtr)(0), ref nTempWS))
                                                                            {
                                                                                updateProgressBar(0, "", LogTypes.Message, $"Finished copying Wall template for {engfldr.folderName}\\Structures\\{strct.folderName}", Colors.White);
                                                                                var nTstFolderUsed = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\" + engfldr.folderName + "\\Structures\\SOLRIMEX_SubTemplate_Wall");
                                                                                if (nTstFolderUsed != -1)
                                                                                {

                                                                                    if (PWWrappers.aaApi_ModifyProject(nTstFolderUsed, -1, -1, -1, strct.folderName, null))
                                                                                    {
                                                                                        updateProgressBar(0, "", LogTypes.Message, $"Renamed Wall folder template to {strct.folderName}", Colors.White);
                                                                                    }
                                                                                    else
                                                                                    {
                                                                                        errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                        updateProgressBar(0, "", LogTypes.Error, $"Failed to rename SOLRIMEX_SubTemplate_Wall folder to {strct.folderName}, Please name this manually \n{errorString}", Colors.Red);
                                                                                    }
                                                                                }
                                                                                else
                                                                                {
                                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find newly created {strct.folderName} folder", Colors.Red);
                                                                                }
                                                                            }
                                                                            else
                                                                            {
                                                                                errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to copy SOLRIMEX_SubTemplate_Wall folder to {engfldr.folderName}\\Structures\\\n {errorString}", Colors.Red);
                                                                            }
                                                                        }
                                                                        else
                                                                        {
                                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template Wall folder. Wall {strct.folderName} not added to {engfldr.folderName}\\Structures\\", Colors.Red);
                                                                        }
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        else
                                                        {
                                                            // One message covers all of this entry's structures
                                                            // when its Structures folder does not resolve.
                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find Structures folder, Bridge/Culvert/Wall folders not added to {engfldr.folderName}\\Structures\\", Colors.Red);
                                                        }

                                                    }

                                                }

                                                // Seed and standards documents come next. Each one
                                                // is taken from a folder under
                                                // workSpaceLocation\Standards and copied into a
                                                // subfolder of 990-WorkSetStandards in the new
                                                // workset. Each step stands alone: a missing source
                                                // folder, source document or target folder logs an
                                                // error, and the next step still runs.
                                                updateProgressBar(0, "...Adding seed files to WorkSet, pset");
                                                //Get the Pset for this
                                                var nTemplateStdsFolder1 = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Standards\\Pltcfg");
                                                var psetID = -1;
                                                // psetID starts at -1 and is set only by a name
                                                // match, so -1 after the search means the seed was
                                                // not found.
                                                if (nTemplateStdsFolder1 != -1)
                                                {
                                                    
                                                    // The error messages sit inside the count check, so
                                                    // if the Pltcfg folder holds no documents this step
                                                    // ends without any message.
                                                    var numFndRows1 = PWWrappers.aaApi_SelectDocumentsByProjectId(nTemplateStdsFolder1);
                                                    psetID = -1;
                                                    if (numFndRows1 > 0)
                                                    {
                                                        // Rows are scanned from 0 to numFndRows1-1, and the
                                                        // scan stops at the first document whose upper-cased
                                                        // name matches.
                                                        for (int i = 0; i <= numFndRows1 - 1; i++)
                                                        {
                                                            var s = PWWrappers.aaApi_GetDocumentStringProperty((int)PWConstants.DocumentPropertyField.DOCPROP_Name, i);
                                                            var pID = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWConstants.DocumentPropertyField.DOCPROP_DocumentID, i);
                                                            // SOLRIMEX_Seed.pset is copied into
                                                            // 990-WorkSetStandards\Plotdrv as <workset>.pset.
                                                            // For example, the workset 12345 gets 12345.pset.
                                                            if (s.ToUpper() == "SOLRIMEX_Seed.pset".ToUpper())
                                                            {
                                                                psetID = pID;
                                                                break;
                                                            }
                                                        }

                                                        if (psetID != -1)
                                                        {
                                                            // The Plotdrv target is looked up only after the
                                                            // template pset has been found, so a missing pset is
                                                            // reported before a missing target folder.
                                                            var nTemplatePsetPlotFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\990-WorkSetStandards\\Plotdrv");
                                                            if (nTemplatePsetPlotFolder != -1)
                                                            {
                                                                var newDocID = -1;
                                                                // Passes the same new name for both name arguments
                                                                // and uses DOC_CopyWithoutReferences, as every
                                                                // document copy in this method does.
                                                                if (PWWrappers.aaApi_CopyDocument(nTemplateStdsFolder1, psetID, nTemplatePsetPlotFolder, ref newDocID, null, $"{worksetName}.pset", $"{worksetName}.pset", null, (uint)PWConstants.DocumentCopyFlags.DOC_CopyWithoutReferences))
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Message, $"Added pset file, \\990 - WorkSetStandards\\Plotdrv\\{worksetName}.pset", Colors.White);
                                                                }
                                                                else
                                                                {
                                                                    errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to copy pset file, pset not added to workset \n{errorString}", Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to find \\990-WorkSetStandards\\Plotdrv folder, pset not added to workset", Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template pset file, pset not added to workset", Colors.Red);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find template pset file (missing Standards\\Pltcfg folder), pset not added to workset", Colors.Red);
                                                }

                                                updateProgressBar(0, "...Adding seed files to WorkSet, itl");
                                                //Get the Itl for this
                                                var nTemplateStdsFolder2 = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Standards\\Template Library");
                                                // itlID follows the same -1 convention as psetID.
                                                var itlID = -1;
                                                if (nTemplateStdsFolder2 != -1)
                                                {
                                                    // The same select-then-scan steps as the pset. An
                                                    // empty Template Library folder logs nothing.
                                                    var numFndRows2 = PWWrappers.aaApi_SelectDocumentsByProjectId(nTemplateStdsFolder2);
                                                    itlID = -1;
                                                    if (numFndRows2 > 0)
                                                    {
                                                        for (int i = 0; i <= numFndRows2 - 1; i++)
                                                        {
                                                            var s = PWWrappers.aaApi_GetDocumentStringProperty((int)PWConstants.DocumentPropertyField.DOCPROP_Name, i);
                                                            var pID = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWConstants.DocumentPropertyField.DOCPROP_DocumentID, i);
                                                            // SOLRIMEX_Templates.itl is copied into
                                                            // 990-WorkSetStandards\Template Library as
                                                            // <workset>_Templates.itl.
                                                            if (s.ToUpper() == "SOLRIMEX_Templates.itl".ToUpper())
                                                            {
                                                                itlID = pID;
                                                                break;
                                                            }
                                                        }

                                                        if (itlID != -1)
                                                        {
                                                            // The target is found under the renamed root, so its
                                                            // path depends on worksetName. For 12345 the path
                                                            // ends in "12345\\990-WorkSetStandards\\Template
                                                            // Library".
                                                            var nTemplatePsetPlotFolder1 = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\990-WorkSetStandards\\Template Library");
                                                            if (nTemplatePsetPlotFolder1 != -1)
                                                            {
                                                                var newDocID = -1;
                                                                // For worksetName 12345 the library is copied as
                                                                // 12345_Templates.itl.
                                                                if (PWWrappers.aaApi_CopyDocument(nTemplateStdsFolder2, itlID, nTemplatePsetPlotFolder1, ref newDocID, null, $"{worksetName}_Templates.itl", $"{worksetName}_Templates.itl", null, (uint)PWConstants.DocumentCopyFlags.DOC_CopyWithoutReferences))
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Message, $"Added itl file, \\990 - WorkSetStandards\\Template Library\\{worksetName}_Templates.itl", Colors.White);
                                                                }
                                                                else
                                                                {
                                                                    errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to copy itl file, itl not added to workset \n{errorString}", Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to find \\990-WorkSetStandards\\Template Library folder, itl not added to workset", Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template itl file, itl not added to workset", Colors.Red);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find template itl file (missing Standards\\Template Library folder), itl not added to workset", Colors.Red);
                                                }

                                                updateProgressBar(0, "...Adding seed files to WorkSet, DTY");
                                                //Get the dty for this
                                                var nTemplateStdsFolder3 = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Standards\\Seed\\DTY");
                                                // dtyID keeps the -1 convention: it stays -1 unless
                                                // a document with the chosen name is found.
                                                var dtyID = -1;
                                                if (nTemplateStdsFolder3 != -1)
                                                {
                                                    // The document count is taken before the search name
                                                    // is chosen. The name only decides which selected
                                                    // row is used.
                                                    var numFndRows3 = PWWrappers.aaApi_SelectDocumentsByProjectId(nTemplateStdsFolder3);
                                                    dtyID = -1;
                                                    // Every branch below sets dtySearchStr, so the
                                                    // search never runs on this empty start value. For
                                                    // example, survey feet with OH83-2011-SF searches
                                                    // for seed_OH83-2011-SF.dty, while international
                                                    // feet with OH83-2011-NF still searches for
                                                    // SOLRIMEX_LDP_IntlFt.dty, because the GCS is
                                                    // checked only under survey feet.
                                                    string dtySearchStr = "";
                                                    // The dty template is chosen by units and GCS. For
                                                    // survey feet, No GCS gives SOLRIMEX_LDP_SurvFt.dty
                                                    // when allowSurvFtOpt is set and seed.dty otherwise.
                                                    // The two Ohio GCS names each have their own seed,
                                                    // and any other GCS gives the SurvFt LDP file.
                                                    // International feet always gives
                                                    // SOLRIMEX_LDP_IntlFt.dty. Whichever file is chosen
                                                    // is copied as <workset>_Custom.dty.
                                                    if(isSurvFt)
                                                    {
                                                        // The GCS name is compared with ==, which is exact
                                                        // and case-sensitive, unlike the document name match
                                                        // below. A selectedGCSIndex outside GCSs throws here
                                                        // and ends the run through the catch.
                                                        if (GCSs[selectedGCSIndex] == "No GCS")
                                                        {
                                                            if (allowSurvFtOpt)
                                                            {
                                                                dtySearchStr = "SOLRIMEX_LDP_SurvFt.dty";
                                                                updateProgressBar(0,"",LogTypes.Message,$"SurvFt LDP GCS Selected",Colors.White);
                                                            }
                                                            else
                                                            {
                                                                dtySearchStr = "seed.dty";
                                                                    updateProgressBar(0,"",LogTypes.Message,$"No GCS Selected",Colors.White); 
                                                            }
                                                        }
                                                        else if (GCSs[selectedGCSIndex] == "OH83-2011-NF")
                                                        {
                                                            // Only the two GCS names tested here get their own
                                                            // seed file. Any other name falls through to the LDP
                                                            // survey-feet file.
                                                            dtySearchStr = "seed_OH83-2011-NF.dty";
                                                            updateProgressBar(0,"",LogTypes.Message,$"Ohio North GCS Selected",Colors.White);
                                                        }
                                                        else if (GCSs[selectedGCSIndex] == "OH83-2011-SF")
                                                        {
                                                            dtySearchStr = "seed_OH83-2011-SF.dty";
                                                            updateProgressBar(0,"",LogTypes.Message,$"Ohio South GCS Selected",Colors.White);
                                                        }
                                                        else
                                                        {
                                                            dtySearchStr = "SOLRIMEX_LDP_SurvFt.dty";
                                                            updateProgressBar(0,"",LogTypes.Message,$"SurvFt LDP GCS Selected",Colors.White);
                                                        }
                                                    }
                                                    else
                                                    {
                                                        // Under international feet the GCS does not affect
                                                        // the dty choice at all.
                                                        dtySearchStr = "SOLRIMEX_LDP_IntlFt.dty";
                                                        updateProgressBar(0,"",LogTypes.Message,$"IntlFt LDP GCS Selected",Colors.White);
                                                    }

                                                    // As with the other document steps, an empty DTY
                                                    // folder adds nothing beyond the GCS message logged
                                                    // above.
                                                    if (numFndRows3 > 0)
                                                    {
                                                        for (int i = 0; i <= numFndRows3 - 1; i++)
                                                        {
                                                            var s = PWWrappers.aaApi_GetDocumentStringProperty((int)PWConstants.DocumentPropertyField.DOCPROP_Name, i);
                                                            var pID = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWConstants.DocumentPropertyField.DOCPROP_DocumentID, i);
                                                            // Both sides are upper-cased, so a stored SEED.DTY
                                                            // still matches seed.dty.
                                                            if (s.ToUpper() == dtySearchStr.ToUpper())
                                                            {
                                                                dtyID = pID;
                                                                break;
                                                            }
                                                        }

                                                        if (dtyID != -1)
                                                        {
                                                            // The GCS subfolder must exist in the copied
                                                            // template. If it does not, the dty is not copied,
                                                            // and the sheet seeds are still handled.
                                                            var nTemplatePsetPlotFolder2 = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\990-WorkSetStandards\\GCS");
                                                            if (nTemplatePsetPlotFolder2 != -1)
                                                            {
                                                                var newDocID = -1;
                                                                // For worksetName 12345 the chosen dty, whichever
                                                                // one it is, is always written as 12345_Custom.dty.
                                                                if (PWWrappers.aaApi_CopyDocument(nTemplateStdsFolder3, dtyID, nTemplatePsetPlotFolder2, ref newDocID, null, $"{worksetName}_Custom.dty", $"{worksetName}_Custom.dty", null, (uint)PWConstants.DocumentCopyFlags.DOC_CopyWithoutReferences))
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Message, $"Added dty file, \\990 - WorkSetStandards\\GCS\\{worksetName}_Custom.dty", Colors.White);
                                                                }
                                                                else
                                                                {
                                                                    errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to copy DTY file, DTY not added to workset \n{errorString}", Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to find \\990-WorkSetStandards\\GCS folder, DTY not added to workset", Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template DTY file, DTY not added to workset", Colors.Red);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find template DTY file (missing Standards\\Seed\\DTY folder), DTY not added to workset", Colors.Red);
                                                }

                                                //Get the sheet seeds for this
                                                string[] fileArray = { "SOLRIMEX_SheetSeed2d", "SOLRIMEX_DrawingSeed2d", "SOLRIMEX_Seed2d", "SOLRIMEX_Seed3d" };
                                                // fileExt is added only to the names searched for,
                                                // never to the names the copies get.
                                                string fileExt = "";
                                                // gcs gets the selected GCS name under both units,
                                                // so only fileExt differs between the two branches.
                                                // The design seed step reads gcs again and, for No
                                                // GCS, replaces it.
                                                string gcs = "";
                                                // International feet adds "_IntlFt" to the sheet and
                                                // drawing seed names that are searched for. The
                                                // copies drop it: SOLRIMEX_SheetSeed2d_IntlFt.dgn is
                                                // copied as SOLRIMEX_SheetSeed2d.dgn.
                                                if (isSurvFt)
                                                {
                                                    fileExt = "";
                                                    gcs = GCSs[selectedGCSIndex];
                                                }
                                                else
                                                {
                                                    fileExt = "_IntlFt";
                                                    gcs = GCSs[selectedGCSIndex];
                                                }



                                                // Sheet and drawing seeds come from one shared
                                                // selection of the Sheets folder.
                                                updateProgressBar(0,"...Adding seed files to WorkSet, Sheet seed");

                                                // Both seed searches read rows from this one
                                                // selection. The second scan rescans the same rows,
                                                // so no other select call may come between them.
                                                var nTemplateStdsFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Standards\\Seed\\Sheets");
                                                var dgnID = -1;
                                                if (nTemplateStdsFolder != -1)
                                                {
                                                    var numFndRows = PWWrappers.aaApi_SelectDocumentsByProjectId(nTemplateStdsFolder);
                                                    if (numFndRows > 0)
                                                    {
                                                        dgnID = -1;
                                                        for (int i = 0; i <= numFndRows - 1; i++)
                                                        {
                                                            var s = PWWrappers.aaApi_GetDocumentStringProperty((int)PWConstants.DocumentPropertyField.DOCPROP_Name, i);
                                                            var pID = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWConstants.DocumentPropertyField.DOCPROP_DocumentID, i);
                                                            // With survey feet fileExt is empty, so this
                                                            // searches the plain name SOLRIMEX_SheetSeed2d.dgn.
                                                            if (s.ToUpper() == $"{fileArray[0]}{fileExt}.dgn".ToUpper())
                                                            {
                                                                dgnID = pID;
                                                                break;
                                                            }
                                                        }

                                                        if (dgnID != -1)
                                                        {
                                                            var nSeedFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\990-WorkSetStandards\\Seed");
                                                            if (nSeedFolder != -1)
                                                            {
                                                                var newDocID = -1;
                                                                // The copy is named from the base name alone, with
                                                                // no fileExt and no worksetName, so every workset
                                                                // gets the same sheet seed name in its Seed folder.
                                                                if (PWWrappers.aaApi_CopyDocument(nTemplateStdsFolder, dgnID, nSeedFolder, ref newDocID, null, $"{fileArray[0]}.dgn", $"{fileArray[0]}.dgn", null, (uint)PWConstants.DocumentCopyFlags.DOC_CopyWithoutReferences))
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Message, $"Added {fileArray[0]}.dgn file to \\990 - WorkSetStandards\\Seed\\", Colors.White);
                                                                }
                                                                else
                                                                {
                                                                    errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to copy {fileArray[0]}{fileExt}.dgn file, sheet seed not added to workset \n{errorString}", Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to find \\990-WorkSetStandards\\Seed folder, sheet seed not added to workset", Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template sheet seed file,  sheet seed not added to workset", Colors.Red);
                                                        }

                                                        // dgnID is reset before the second scan so that the
                                                        // sheet seed's ID cannot be taken for the drawing
                                                        // seed.
                                                        dgnID = -1;
                                                        for (int i = 0; i <= numFndRows - 1; i++)
                                                        {
                                                            var s = PWWrappers.aaApi_GetDocumentStringProperty((int)PWConstants.DocumentPropertyField.DOCPROP_Name, i);
                                                            var pID = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWConstants.DocumentPropertyField.DOCPROP_DocumentID, i);
                                                            // Searches SOLRIMEX_DrawingSeed2d plus fileExt.
                                                            // Under international feet that is
                                                            // SOLRIMEX_DrawingSeed2d_IntlFt.dgn, and the copy is
                                                            // named SOLRIMEX_DrawingSeed2d.dgn.
                                                            if (s.ToUpper() == $"{fileArray[1]}{fileExt}.dgn".ToUpper())
                                                            {
                                                                dgnID = pID;
                                                                break;
                                                            }
                                                        }

                                                        if (dgnID != -1)
                                                        {
                                                            // The Seed target folder is looked up again for each
                                                            // copy rather than once for both.
                                                            var nSeedFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\990-WorkSetStandards\\Seed");
                                                            if (nSeedFolder != -1)
                                                            {
                                                                var newDocID = -1;
                                                                if (PWWrappers.aaApi_CopyDocument(nTemplateStdsFolder, dgnID, nSeedFolder, ref newDocID, null, $"{fileArray[1]}.dgn", $"{fileArray[1]}.dgn", null, (uint)PWConstants.DocumentCopyFlags.DOC_CopyWithoutReferences))
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Message, $"Added {fileArray[1]}.dgn file to \\990 - WorkSetStandards\\Seed\\", Colors.White);
                                                                }
                                                                else
                                                                {
                                                                    errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to copy {fileArray[1]}{fileExt}.dgn file, drawing seed not added to workset \n{errorString}", Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to find \\990-WorkSetStandards\\Seed folder, drawing seed not added to workset", Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template drawing seed file,  drawing seed not added to workset", Colors.Red);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find template sheet/drawing files (missing Standards\\Seed\\Sheets folder), sheet/drawing seeds not added to workset", Colors.Red);
                                                }

                                                updateProgressBar(0, "...Adding seed files to WorkSet, Design seeds");
                                                // nTemplateStdsFolder and dgnID are reused from the
                                                // sheet step but set again here, so this step does
                                                // not depend on what the sheet step found.
                                                nTemplateStdsFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSpaceLocation + "Standards\\Seed");
                                                dgnID = -1;
                                                if (nTemplateStdsFolder != -1)
                                                {
                                                    // One selection of Standards\Seed serves both the 2d
                                                    // and the 3d scan.
                                                    var numFndRows2 = PWWrappers.aaApi_SelectDocumentsByProjectId(nTemplateStdsFolder);
                                                    dgnID = -1;
                                                    string suffix = "";
                                                    // With No GCS, the suffix is the units suffix:
                                                    // SOLRIMEX_Seed2d_IntlFt.dgn, or SOLRIMEX_Seed2d.dgn
                                                    // for survey feet. Any other GCS adds its name, for
                                                    // example SOLRIMEX_Seed2d_OH83-2011-NF.dgn. This
                                                    // reuses gcs, which was set above.
                                                    if (GCSs[selectedGCSIndex] == "No GCS")
                                                    {
                                                        gcs = fileExt;
                                                        suffix = $"{gcs}.dgn";
                                                    }
                                                    else if (selectedGCSIndex > 0)
                                                    {
                                                        // Here the GCS name is used as it stands, with no
                                                        // units suffix, so survey and international feet
                                                        // search the same file once a GCS is chosen. For
                                                        // OH83-2011-SF the 3d search is
                                                        // SOLRIMEX_Seed3d_OH83-2011-SF.dgn.
                                                        suffix = $"_{gcs}.dgn";
                                                    }
                                                    // As with the other document steps, an empty Seed
                                                    // folder logs nothing.
                                                    if (numFndRows2 > 0)
                                                    {
                                                        dgnID = -1;
                                                        for (int i = 0; i <= numFndRows2 - 1; i++)
                                                        {
                                                            var s = PWWrappers.aaApi_GetDocumentStringProperty((int)PWConstants.DocumentPropertyField.DOCPROP_Name, i);
                                                            var pID = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWConstants.DocumentPropertyField.DOCPROP_DocumentID, i);
                                                            // suffix already ends in .dgn, unlike the sheet
                                                            // search, which appends the extension in the
                                                            // comparison itself.
                                                            if (s.ToUpper() == $"{fileArray[2]}{suffix}".ToUpper())
                                                            {
                                                                dgnID = pID;
                                                                break;
                                                            }
                                                        }

                                                        if (dgnID != -1)
                                                        {
                                                            var nSeedFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\990-WorkSetStandards\\Seed");
                                                            if (nSeedFolder != -1)
                                                            {
                                                                var newDocID = -1;
                                                                // The 2d design seed is named per workset: for 12345
                                                                // it becomes 12345_DesignSeed2d.dgn in
                                                                // 990-WorkSetStandards\Seed.
                                                                if (PWWrappers.aaApi_CopyDocument(nTemplateStdsFolder, dgnID, nSeedFolder, ref newDocID, null, $"{worksetName}_DesignSeed2d.dgn", $"{worksetName}_DesignSeed2d.dgn", null, (uint)PWConstants.DocumentCopyFlags.DOC_CopyWithoutReferences))
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Message, $"Added 2d design file, \\990 - WorkSetStandards\\Seed\\{worksetName}_DesignSeed2d.dgn", Colors.White);
                                                                }
                                                                else
                                                                {
                                                                    errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to copy 2d design file, 2d design seed not added to workset \n{errorString}", Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to find \\990-WorkSetStandards\\Seed folder, 2d design seed not added to workset", Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template 2d design file, 2d design seed not added to workset", Colors.Red);
                                                        }

                                                        // Reset before the 3d scan of the same selected
                                                        // rows, so the 2d seed's ID is not carried over.
                                                        dgnID = -1;
                                                        for (int i = 0; i <= numFndRows2 - 1; i++)
                                                        {
                                                            var s = PWWrappers.aaApi_GetDocumentStringProperty((int)PWConstants.DocumentPropertyField.DOCPROP_Name, i);
                                                            var pID = PWWrappers.aaApi_GetDocumentNumericProperty((int)PWConstants.DocumentPropertyField.DOCPROP_DocumentID, i);
                                                            // Uses the same suffix as the 2d search, so both
                                                            // design seeds follow the same GCS and units choice.
                                                            if (s.ToUpper() == $"{fileArray[3]}{suffix}".ToUpper())
                                                            {
                                                                dgnID = pID;
                                                                break;
                                                            }
                                                        }

                                                        if (dgnID != -1)
                                                        {
                                                            var nSeedFolder = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + worksetName + "\\990-WorkSetStandards\\Seed");
                                                            if (nSeedFolder != -1)
                                                            {
                                                                var newDocID = -1;
                                                                // For 12345 the 3d seed becomes
                                                                // 12345_DesignSeed3d.dgn, whatever GCS or units
                                                                // suffix the source file carried.
                                                                if (PWWrappers.aaApi_CopyDocument(nTemplateStdsFolder, dgnID, nSeedFolder, ref newDocID, null, $"{worksetName}_DesignSeed3d.dgn", $"{worksetName}_DesignSeed3d.dgn", null, (uint)PWConstants.DocumentCopyFlags.DOC_CopyWithoutReferences))
                                                                {
                                                                    updateProgressBar(0, "", LogTypes.Message, $"Added 3d design file, \\990 - WorkSetStandards\\Seed\\{worksetName}_DesignSeed3d.dgn", Colors.White);
                                                                }
                                                                else
                                                                {
                                                                    errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to copy 3d design file, 3d design seed not added to workset \n{errorString}", Colors.Red);
                                                                }
                                                            }
                                                            else
                                                            {
                                                                updateProgressBar(0, "", LogTypes.Error, $"Failed to find \\990-WorkSetStandards\\Seed folder, 3d design seed not added to workset", Colors.Red);
                                                            }
                                                        }
                                                        else
                                                        {
                                                            updateProgressBar(0, "", LogTypes.Error, $"Failed to find template 3d design file, 3d design seed not added to workset", Colors.Red);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    updateProgressBar(0, "", LogTypes.Error, $"Failed to find template design seed files (missing Standards\\Seed folder), design file seeds not added to workset", Colors.Red);
                                                }

                                                updateProgressBar(0,"...Copying WorkSet CFG file");
                                                //Copy the CFG
                                                var newCFGDocID = -1;
                                                // Copies the template's cfg document, cfgID in the
                                                // template's sourcefolderID, into the new workset
                                                // root as <workset>.cfg, for example 12345.cfg. If
                                                // the copy fails the header edit is skipped, but
                                                // applyCFBs and the permission steps below still
                                                // run.
                                                if (PWWrappers.aaApi_CopyDocument(workSetTemplates[selectedWorkSetIndex].sourcefolderID, workSetTemplates[selectedWorkSetIndex].cfgID, iNewWorkSet, ref newCFGDocID, null, worksetName + ".cfg", worksetName + ".cfg", null, (uint)PWConstants.DocumentCopyFlags.DOC_CopyWithoutReferences))
                                                {
                                                    // Both buffers are sized to 1024 characters, and the
                                                    // same size is passed to each call that fills them.
                                                    var parameters = new System.Text.StringBuilder(1024);
                                                    // Reads the user's local working area setting. That
                                                    // directory is where the cfg is checked out for
                                                    // editing.
                                                    var bSucess = PWWrappers.aaApi_GetUserStringSetting((int)PWConstants.AAUserSettings.USERSETTING_LocalWorkArea, parameters, 1024);
                                                    var strCheckOutDir = parameters.ToString();

                                                    var strpath = new System.Text.StringBuilder(1024);
                                                    // aaApi_CheckOutDocument fills strpath with the
                                                    // local file path. The edit and the check-in happen
                                                    // only when the checkout succeeds.
                                                    if (PWWrappers.aaApi_CheckOutDocument(iNewWorkSet, newCFGDocID, strCheckOutDir, strpath, 1024))
                                                    {
                                                        //Read File
                                                        if ((File.Exists(strpath.ToString())))
                                                        {
                                                            // The whole file is read into a list so that header
                                                            // lines can be inserted at the top and lines
                                                            // appended at the end before a single write.
                                                            var readText = File.ReadAllLines(strpath.ToString());
                                                            var listString = readText.ToList();

                                                            var aInfo = new AssemblyInfo();
                                                            // Each Insert goes to index 0, so the final order is
                                                            // the reverse of these calls: version, then user,
                                                            // then template source, then the template's own
                                                            // lines. A new header line has to be inserted at the
                                                            // right point in this reverse order.
                                                            listString.Insert(0, "#WorkSet Template Source: " + workSetTemplates[selectedWorkSetIndex].worksetTemplateSource.ToString());
                                                            // Records the current operating-system user name
                                                            // from Environment.UserName.
                                                            listString.Insert(0,"#User: "+System.Environment.UserName);
                                                            // aInfo supplies the assembly version written in the
                                                            // top header line.
                                                            listString.Insert(0, "#Create Workset Version: " + aInfo.AssemblyVersion);

                                                            // Only international-feet worksets get the two
                                                            // trailing lines. They go after all of the
                                                            // template's lines, so the include line is the last
                                                            // line written.
                                                            if (!isSurvFt)
                                                            {
                                                                listString.Add("#-----YOU MUST MAKE SURE THE WORKSET SEED FILES ARE ALSO SET TO INTERNATIONAL FEET-----");
                                                                // The include line is written exactly as shown,
                                                                // after the warning line.
                                                                listString.Add("%include $(_USTN_WORKSPACESTANDARDS)Config\\OHDOTCEv02_ConfigSwitch_IntlFt.cfg");
                                                            }
                                                            
                                                            //Write file
                                                            File.WriteAllLines(strpath.ToString(), listString, System.Text.Encoding.UTF8);
                                                        }

                                                        // Check-in runs after any successful checkout,
                                                        // including when the local file was not found and
                                                        // nothing was edited.
                                                        PWWrappers.aaApi_CheckInDocument(iNewWorkSet, newCFGDocID);
                                                    }
                                                    // Logged whenever the cfg copy succeeded, including
                                                    // when the checkout failed and no header was
                                                    // written.
                                                    updateProgressBar(0,"",LogTypes.Message,"Added/updated workset cfg file",Colors.White);
                                                }
                                                else
                                                {
                                                    errorString = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                                                    updateProgressBar(0,"",LogTypes.Error,"Failed to copy template workset cfg file, workset cfg not added to workset!! \n" + errorString,Colors.Red);
                                                }
                                                //Add cfbs to cfg file
                                                applyCFBs(iNewWorkSet,srcFolderID);

                                                // External users get no further steps. Internal
                                                // users get permissions and the optional connected
                                                // project only when isOHDOTDS is set, and a run with
                                                // neither gets nothing more.
                                                if(GlobalVars.UserType == UserTypes.ExternaltoNorleLor)
                                                {
                                                    //Do nothing, extenal user
                                                }
                                                else if (GlobalVars.isOHDOTDS)
                                                {
                                                    //Apply PW users permissions
                                                    updateProgressBar(0,"Applying Northwind PW Permissions to workset");
                                                    // The workset's own permissions come first, from
                                                    // applyOHDOTPWPermissions with the name, the ID and
                                                    // the full workset path.
                                                    nCopyStatus = applyOHDOTPWPermissions(worksetName, iNewWorkSet, workSetLocation+ worksetName);

                                                    updateProgressBar(0,$"Applying/Updating External permissions to workset folder");
                                                    // External access at the PID folder is then set with
                                                    // SubItemAccessFlags.None, and nCopyStatus now holds
                                                    // this result in place of the previous one.
                                                    nCopyStatus = addremoveexternalsatPID(iNewWorkSet, PWConstants.SubItemAccessFlags.None);

                                                    // Survey and engineering permissions are updated
                                                    // last, after the workset-level permissions above.
                                                    updateSurvEngPermissions();

                                                    // A connected project is created only when
                                                    // boolcreateConnectedProject is set.
                                                    if(boolcreateConnectedProject)
                                                    {
                                                        updateProgressBar(0,"...Creating Connected Project");
                                                        // The project name comes from GetPropertyFromEllis
                                                        // with the key PROJECT_NME and worksetName. An empty
                                                        // result falls back to worksetName itself.
                                                        var name = GlobalMethods.GetPropertyFromEllis("PROJECT_NME", worksetName);
                                                        if (name == "")
                                                        {
                                                            name = worksetName;
                                                        }

                                                        // Gets both the display name and the workset name,
                                                        // so when the lookup comes back empty the two are
                                                        // the same.
                                                        createConnectedProject(iNewWorkSet,name,worksetName);
                                                    }                                                

                                                }

                                            }
                                            else
                                            {
                                                // The message asks the user to check whether the
                                                // workset already exists. The copied root, still
                                                // under the template's name, is then deleted so that
                                                // a later run does not find it in the way.
                                                errorString = PWWrappers.aaApi_GetLastErrorMessage()+"; "+PWWrappers.aaApi_GetLastErrorDetail();
                                                updateProgressBar(0,"",LogTypes.Error,$"Failed to rename {workSetTemplates[selectedWorkSetIndex].folderName} folder to {worksetName} please verify that Workset doesn't already exist \n{errorString}",Colors.Red);

                                                //Clean-up: Delete temp template created
                                                if(iNewWorkSet == -1)
                                                {
                                                    //do nothing
                                                }
                                                else if (!PWWrappers.aaApi_DeleteProjectById(iNewWorkSet))
                                                {
                                                    updateProgressBar(0,"",LogTypes.Error,"Failed to delete temp template folder, Please contact your ProjectWise Admin",Colors.Red);
                                                }
                                                else
                                                {
                                                    updateProgressBar(0,"",LogTypes.Error,"Deleted temp template folder",Colors.White);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // No cleanup is tried here, because the copy could not
                                            // be found under its template name.
                                            updateProgressBar(0,"",LogTypes.Error,$"Failed to find newly created workset folder!!, workset not created",Colors.Red);
                                        }
                                    }
                                    else
                                    {
                                        // The copy failed, but the tree is still looked up under
                                        // the template name and deleted if it resolves. The user
                                        // is then asked to run again.
                                        errorString = PWWrappers.aaApi_GetLastErrorMessage()+"; "+PWWrappers.aaApi_GetLastErrorDetail();
                                        updateProgressBar(0,"",LogTypes.Error,$"Failed to copy template workset, {workSetTemplates[selectedWorkSetIndex].folderName}\n {errorString}",Colors.Red);

                                        //Cleanup: Delete Template Copy
                                        var iNewWorkSet = PWWrappers.aaApi_GetProjectIdByNamePath(workSetLocation + workSetTemplates[selectedWorkSetIndex].folderName);
                                        // A -1 result means nothing was found under the template
                                        // name, so there is nothing to delete and nothing is
                                        // logged.
                                        if (iNewWorkSet == -1)
                                        {

                                        }
                                        else if (!PWWrappers.aaApi_DeleteProjectById(iNewWorkSet))
                                        {
                                            updateProgressBar(0,"",LogTypes.Error,"Failed to delete old template folder, Please contact your ProjectWise Admin",Colors.Red);
                                        }
                                        else
                                        {
                                            updateProgressBar(0,"",LogTypes.Error,"    Fixed failed to copy template workset error, Please try creating workset again!",Colors.Red);
                                        }

                                    }
                                }
                                else
                                {
                                    // Reached when workSetLocation + worksetName already resolves.
                                    // Nothing has been copied or changed at this point.
                                    updateProgressBar(0,"",LogTypes.Error,$"Workset folder {worksetName} already exists, process aborted",Colors.Red);
                                }
                            }
                            else
                            {
                                // Reached when the template workset folder or the destination
                                // parent could not be resolved.
                                updateProgressBar(0,"",LogTypes.Error,$"Failed to find template workset, {workSetTemplates[selectedWorkSetIndex].folderName}Workset not created!!",Colors.Red);
                            }

                        }
                        else
                        {
                            // Reached when the template source folder had no child folders.
                            updateProgressBar(0,"",LogTypes.Error,$"Failed to find template WorkArea location, Workset not created!!",Colors.Red);
                        }

                    }
                    else
                    {
                        // Reached when the selected template's sourcefolderID is -1.
                        updateProgressBar(0,"",LogTypes.Error,$"Template WorkArea location not specified, Workset not created!!",Colors.Red);
                    }
                }
                else
                {
                    // Reached when the session could not be set, which includes a failed silent
                    // admin login. No PW folder has been read or changed at this point.
                    errorString = PWWrappers.aaApi_GetLastErrorMessage()+"; "+PWWrappers.aaApi_GetLastErrorDetail();
                    updateProgressBar(0,"",LogTypes.Error,$"Failed to get active session of PW, Workset not created!!",Colors.Red);
                }


            }
            catch (Exception ex)
            {
                // Any exception ends the run here with only ex.Message logged, including an index
                // outside workSetTemplates or GCSs and file errors on the checked-out cfg. Steps
                // already finished are left as they are.
                updateProgressBar(0,"",LogTypes.Error,$"Unknown error during WorkSet Creation\n"+ex.Message.ToString(),Colors.Red);
            }
        }
    }
}

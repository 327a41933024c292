/*
 * Adds folders to an existing workset on disk. For each survey entry and engineering entry that
 * has allowdelete set, it rebuilds the empty directory tree of a template under the modification
 * location, and it puts a survey master workbook into each survey folder it has just made. It then
 * builds bridge, culvert and wall folders under each engineering folder's Structures directory;
 * for engineering entries without the flag, this structure step is the only one that runs.
 * Templates are looked up under workSpaceLocation, in Local first and then in Standards when the
 * selected source is the local one, otherwise in Standards only. Survey entries are handled in one
 * pass, then engineering entries and their structures in a second pass. Progress, warnings and
 * errors go through updateProgressBar, and any exception ends the run with one error line, leaving
 * on disk whatever was already made.
 */
using Newtonsoft.Json;
using VelveZo.Models;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Media;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel: INotifyPropertyChanged
    {
        /// <summary>
        /// Runs the whole update in one synchronous call. It reads its inputs from the view model's
        /// own members (workSpaceLocation, modPIDLocation, isNonPID, WorkSetName, PID,
        /// SurveyFolders, EngFolders, TemplateSources, selectedworkSetTemplateSourceIndex), and its
        /// only results are folders and files on disk and log lines. Targets that already exist are
        /// reported and left alone rather than overwritten, so a second call with the same lists
        /// adds only what is not yet on disk.
        /// </summary>
        internal void ModifyThread(string e)
        {
            // An out-of-range selectedworkSetTemplateSourceIndex, a failed directory call or a
            // failed copy all end in the single catch at the bottom, which stops the rest of the
            // run at that point.
            try
            {
                // Path.GetFileName returns an empty string for a path that ends in a backslash, so
                // the backslash is trimmed first; "W:\Work\ProjA\" gives "ProjA".
                string currentws = Path.GetFileName(workSpaceLocation.TrimEnd('\\'));
                // The plain progress calls like this one pass their text as the second argument
                // with an empty fourth, while the calls that carry a colour leave the second empty
                // and put the text in the fourth; every call here passes 0.0 first.
                updateProgressBar(0.0, "Copying Template WorkSet Folder Structure", LogTypes.Message, "");
                // pid is used only to name the survey master workbook copied into new survey
                // folders.
                string pid = "";
                // cwd is the root under which every new survey, engineering and structure folder
                // is made.
                string cwd = "";
                //If non-pid use the wordset name as the pid for file names within the workset
                //Also copy the modification path and trim the trailing backslash from it
                if (isNonPID)
                {
                    // For example, a modPIDLocation of "P:\Job\Mod\" becomes "P:\Job\Mod", so
                    // every later join adds exactly one backslash itself; TrimEnd strips all
                    // trailing backslashes, not just one.
                    cwd = modPIDLocation;
                    cwd = cwd.TrimEnd('\\');
                    // With a WorkSetName of "ProjA", the workbook copied below is named
                    // "ProjA_SurveyMaster.xlsm".
                    pid = WorkSetName;
                }
                else
                {
                    // cwd is set the same way in both branches; only the source of pid differs.
                    cwd = modPIDLocation;
                    cwd = cwd.TrimEnd('\\');
                    pid = PID;
                }

                //SURVEY FOLDERS
                foreach (SurveyFolder sf in SurveyFolders)
                {
                    // Only flagged survey entries are built; unflagged ones are passed over
                    // completely, survey master included.
                    if (sf.allowdelete)
                    {
                        string templatepath = "";
                        // Both the selected source name and the enum name are upper-cased before
                        // comparing, so any casing of "LocalTemplate" matches; any other source
                        // value means Standards only. workSpaceLocation is joined to the relative
                        // path with no separator, so it must end in a backslash: "W:\WS\" gives
                        // "W:\WS\Local\WorkSetTemplates\...".
                        if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == worksetTemplateSources.LocalTemplate.ToString().ToUpper())
                        {
                            //Local before Standard
                            templatepath = workSpaceLocation + @"Local\WorkSetTemplates\SOLRIMEX_SubTemplate_Survey";
                            // The Local path is kept only when it exists on disk; otherwise
                            // Standards is used, and whether that path exists is tested only in
                            // the check further down.
                            if (!Directory.Exists(templatepath))
                            {
                                //Local not found, go to Standards
                                templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Survey";
                            }
                        }
                        else
                        {
                            //Standard only
                            templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Survey";
                        }


                        // Records whether this pass made the folder, so that the survey master
                        // step below can tell a new folder from one that was already there or
                        // could not be made.
                        bool created = false;
                        // When neither Local nor Standards holds the survey template, nothing is
                        // made for this entry; the error is logged and the loop moves on to the
                        // next survey folder.
                        if (Directory.Exists(templatepath))
                        {
                            // Only the folder's root is tested. If it already exists, its inner
                            // tree is neither compared with the template nor completed.
                            if (!Directory.Exists(cwd + @"\" + sf.folderName))
                            {
                                updateProgressBar(0.0, "Creating additional survey folder, " + sf.folderName, LogTypes.Message, "");
                                // CreateDirectory also makes any missing parent folders, so cwd
                                // itself does not have to exist beforehand.
                                Directory.CreateDirectory(cwd + @"\" + sf.folderName);
                                created = true;
                                //This will copy any directories and subdirs but no files
                                foreach (string dirPath in Directory.GetDirectories(templatepath, "*", SearchOption.AllDirectories))
                                {
                                    // Swaps the template root for the new folder root, so the same
                                    // relative tree is rebuilt under the target. For example, with
                                    // templatepath
                                    // "W:\Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Survey"
                                    // and target "P:\Job\Survey2",
                                    // "...\SOLRIMEX_SubTemplate_Survey\SurveyData\Reports" becomes
                                    // "P:\Job\Survey2\SurveyData\Reports". The match is
                                    // case-sensitive and covers every occurrence in the path.
                                    string p = dirPath.Replace(templatepath, cwd + @"\" + sf.folderName);
                                    // CreateDirectory does nothing for a folder that already
                                    // exists and creates missing parents, so the order in which
                                    // GetDirectories lists nested folders does not matter.
                                    Directory.CreateDirectory(p);
                                }
                                updateProgressBar(0.0, "", LogTypes.Message, "Finished creating additional survey folder, " + sf.folderName, Colors.White);
                            }
                            else
                            {
                                updateProgressBar(0.0, "", LogTypes.Warning, "Could not create additional survey folder since it already exists", Colors.Orange);
                            }

                        }
                        else
                        {
                            // created stays false on this path, so the survey master step below
                            // does nothing and logs nothing more for this entry.
                            updateProgressBar(0.0, "", LogTypes.Error, "Failed to find template for additional survey folder!!!. Could not create additional survey, " + sf.folderName, Colors.Red);
                        }

                        //ADD SURVEY MASTER
                        string smfile = workSpaceLocation + @"Standards\Survey Files\XXXXXX_SurveyMaster.xlsm";
                        // The workbook goes only into a survey folder made above from its template;
                        // one that already existed, or was not made, is left as it is.
                        if (created && File.Exists(smfile))
                        {
                            // With cwd "P:\Job\Mod", a folder "Survey2" and pid "ProjA", the
                            // target is
                            // "P:\Job\Mod\Survey2\SurveyData\Reports\ProjA_SurveyMaster.xlsm".
                            // Because the folder was just rebuilt from directories only, the
                            // target name cannot already be there, so a copy without overwrite
                            // does not clash.
                            updateProgressBar(0.0, "Adding Survey master to " + sf.folderName, LogTypes.Message, "");
                            // File.Copy throws if the template has no SurveyData\Reports; the
                            // catch below then ends the whole run, so folders later in both lists
                            // are not processed, while folders already made stay on disk.
                            File.Copy(smfile, cwd + @"\" + sf.folderName + @"\SurveyData\Reports\" + pid + "_SurveyMaster.xlsm");
                            updateProgressBar(0.0, "", LogTypes.Message, "Added Survey Master to " + sf.folderName, Colors.White);
                        }
                        else if (created)
                        {
                            // Reached only for a folder made in this pass when the workbook is
                            // missing. The master is always taken from Standards\Survey Files,
                            // whichever template source is selected.
                            updateProgressBar(0.0, "", LogTypes.Error, "Failed to find template Survey Master File!!!. Survey Master not added to " + sf.folderName, Colors.Red);
                        }

                    }

                }

                //ENGINEER FOLDERS
                foreach (EngineerFolder ef in EngFolders)
                {
                    // A flagged engineering entry gets its own folder built from the engineering
                    // template and then its structures; an unflagged one goes to the
                    // structures-only branch at the end of the loop.
                    if (ef.allowdelete)
                    {
                        string templatepath = "";
                        // Same Local-then-Standards lookup as for survey folders, here for the
                        // engineering template.
                        if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == worksetTemplateSources.LocalTemplate.ToString().ToUpper())
                        {
                            //Local before Standard
                            templatepath = workSpaceLocation + @"Local\WorkSetTemplates\SOLRIMEX_SubTemplate_Engineering";
                            if (!Directory.Exists(templatepath))
                            {
                                //Local not found, go to standards
                                templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Engineering";
                            }
                        }
                        else
                        {
                            //Standard only
                            templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Engineering";
                        }

                        // This entry's structure folders are built only inside this block, so a
                        // missing engineering template also means none of its structures are made.
                        // That differs from unflagged entries, whose structures do not depend on
                        // this template.
                        if (Directory.Exists(templatepath))
                        {
                            // When the engineering folder already exists, only a warning is
                            // logged, and the code still goes on to build its structures below.
                            if (!Directory.Exists(cwd + @"\" + ef.folderName))
                            {
                                updateProgressBar(0.0, "Creating additional Engineering folder, " + ef.folderName, LogTypes.Message, "");
                                // Unlike survey folders, no workbook is added here, so no created
                                // flag is kept.
                                Directory.CreateDirectory(cwd + @"\" + ef.folderName);
                                //This will copy any directories and subdirs but no files
                                foreach (string dirPath in Directory.GetDirectories(templatepath, "*", SearchOption.AllDirectories))
                                {
                                    // Same root swap as for survey folders, with the engineering
                                    // template as the root that is replaced.
                                    string p = dirPath.Replace(templatepath, cwd + @"\" + ef.folderName);
                                    Directory.CreateDirectory(p);
                                }
                                updateProgressBar(0.0, "", LogTypes.Message, "Finished creating additional engineering folder, " + ef.folderName, Colors.White);
                            }
                            else
                            {
                                updateProgressBar(0.0, "", LogTypes.Warning, "Could not create additional engineering folder since it already exists", Colors.Orange);
                            }

                            //STRUCTURES
                            foreach (Models.Structure structure in ef.subfolders)
                            {
                                // Each structure also needs allowdelete. Its type picks one of
                                // three templates, and a structure of any other type is passed
                                // over with no log line.
                                if (structure.allowdelete)
                                {
                                    if (structure.structType == structureTypes.Bridge)
                                    {
                                        // templatepath still holds the engineering template path
                                        // and is reset here. Each structure rebuilds it from
                                        // scratch, so nothing carries over from the previous
                                        // structure.
                                        templatepath = "";
                                        if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == worksetTemplateSources.LocalTemplate.ToString().ToUpper())
                                        {
                                            //Local before Standard
                                            templatepath = workSpaceLocation + @"Local\WorkSetTemplates\SOLRIMEX_SubTemplate_Bridge";
                                            if (!Directory.Exists(templatepath))
                                            {
                                                //Local not found, go to Standards
                                                templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Bridge";
                                            }
                                        }
                                        else
                                        {
                                            //Standard only
                                            templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Bridge";
                                        }

                                        // With cwd "P:\Job\Mod", engineering folder "Eng1" and
                                        // structure "BR01", the target is
                                        // "P:\Job\Mod\Eng1\Structures\BR01".
                                        if (Directory.Exists(templatepath))
                                        {
                                            if (!Directory.Exists(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName))
                                            {
                                                updateProgressBar(0.0, "Creating bridge folder, " + structure.folderName + " in " + ef.folderName, LogTypes.Message, "");
                                                // Any missing Structures folder is made here as a
                                                // parent of the structure folder.
                                                Directory.CreateDirectory(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                                //This will copy any directories and subdirs but no files
                                                foreach (string dirPath in Directory.GetDirectories(templatepath, "*", SearchOption.AllDirectories))
                                                {
                                                    // For example,
                                                    // "...\SOLRIMEX_SubTemplate_Bridge\Drawings" becomes
                                                    // "P:\Job\Mod\Eng1\Structures\BR01\Drawings".
                                                    string p = dirPath.Replace(templatepath, cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                                    Directory.CreateDirectory(p);
                                                }
                                                updateProgressBar(0.0, "", LogTypes.Message, "Finished creating bridge folder, " + structure.folderName + " in " + ef.folderName, Colors.White);
                                            }
                                            else
                                            {
                                                updateProgressBar(0.0, "", LogTypes.Warning, "Could not create bridge folder, " + structure.folderName + " in " + ef.folderName + " since it already exists", Colors.Orange);
                                            }
                                        }
                                        else
                                        {
                                            // A missing bridge template affects only this
                                            // structure; the loop goes on with the next structure
                                            // in ef.subfolders.
                                            updateProgressBar(0.0, "", LogTypes.Error, "Failed to find template for Bridge folder!!!. Could not create bridge folder, " + structure.folderName + " in " + ef.folderName, Colors.Red);
                                        }

                                    }
                                    else if (structure.structType == structureTypes.Culvert)
                                    {
                                        // Same steps as the bridge case, using the culvert
                                        // template and culvert log texts.
                                        templatepath = "";
                                        if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == worksetTemplateSources.LocalTemplate.ToString().ToUpper())
                                        {
                                            //Local before Standard
                                            templatepath = workSpaceLocation + @"Local\WorkSetTemplates\SOLRIMEX_SubTemplate_Culvert";
                                            if (!Directory.Exists(templatepath))
                                            {
                                                //Local not found, go to Standards
                                                templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Culvert";
                                            }
                                        }
                                        else
                                        {
                                            //Standard only
                                            templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Culvert";
                                        }

                                        // The target sits under the same Structures folder as
                                        // bridges, so a culvert named like an existing bridge is
                                        // reported as already existing and is not built.
                                        if (Directory.Exists(templatepath))
                                        {
                                            if (!Directory.Exists(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName))
                                            {
                                                updateProgressBar(0.0, "Creating culvert folder, " + structure.folderName + " in " + ef.folderName, LogTypes.Message, "");
                                                Directory.CreateDirectory(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                                //This will copy any directories and subdirs but no files
                                                foreach (string dirPath in Directory.GetDirectories(templatepath, "*", SearchOption.AllDirectories))
                                                {
                                                    string p = dirPath.Replace(templatepath, cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                                    Directory.CreateDirectory(p);
                                                }
                                                updateProgressBar(0.0, "", LogTypes.Message, "Finished creating culvert folder, " + structure.folderName + " in " + ef.folderName, Colors.White);
                                            }
                                            else
                                            {
                                                updateProgressBar(0.0, "", LogTypes.Warning, "Could not create culvert folder, " + structure.folderName + " in " + ef.folderName + " since it already exists", Colors.Orange);
                                            }
                                        }
                                        else
                                        {
                                            updateProgressBar(0.0, "", LogTypes.Error, "Failed to find template for Culvert folder!!!. Could not create culvert folder, " + structure.folderName + " in " + ef.folderName, Colors.Red);
                                        }
                                    }
                                    else if (structure.structType == structureTypes.Wall)
                                    {
                                        // Same steps as the bridge case, using the wall template
                                        // and wall log texts.
                                        templatepath = "";
                                        if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == worksetTemplateSources.LocalTemplate.ToString().ToUpper())
                                        {
                                            //Local before Standard
                                            templatepath = workSpaceLocation + @"Local\WorkSetTemplates\SOLRIMEX_SubTemplate_Wall";
                                            if (!Directory.Exists(templatepath))
                                            {
                                                //Local not found, go to Standards
                                                templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Wall";
                                            }
                                        }
                                        else
                                        {
                                            //Standard only
                                            templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Wall";
                                        }

                                        if (Directory.Exists(templatepath))
                                        {
                                            // Only the structure folder's own root is tested; an
                                            // existing folder of any type with this name blocks
                                            // the wall folder.
                                            if (!Directory.Exists(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName))
                                            {
                                                updateProgressBar(0.0, "Creating wall folder, " + structure.folderName + " in " + ef.folderName, LogTypes.Message, "");
                                                Directory.CreateDirectory(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                                //This will copy any directories and subdirs but no files
                                                foreach (string dirPath in Directory.GetDirectories(templatepath, "*", SearchOption.AllDirectories))
                                                {
                                                    string p = dirPath.Replace(templatepath, cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                                    Directory.CreateDirectory(p);
                                                }
                                                updateProgressBar(0.0, "", LogTypes.Message, "Finished creating wall folder, " + structure.folderName + " in " + ef.folderName, Colors.White);
                                            }
                                            else
                                            {
                                                updateProgressBar(0.0, "", LogTypes.Warning, "Could not create wall folder, " + structure.folderName + " in " + ef.folderName + " since it already exists", Colors.Orange);
                                            }
                                        }
                                        else
                                        {
                                            updateProgressBar(0.0, "", LogTypes.Error, "Failed to find template for Wall folder!!!. Could not create wall folder, " + structure.folderName + " in " + ef.folderName, Colors.Red);
                                        }
                                    }


                                }
                            }

                        }
                        else
                        {
                            // ef.subfolders is not visited on this path, so flagged structures
                            // under this entry are neither built nor reported.
                            updateProgressBar(0.0, "", LogTypes.Error, "Failed to find template for additional Engineering folder!!!. Could not create  folder, " + ef.folderName, Colors.Red);
                        }
                    }
                    else
                    {
                        // For an unflagged engineering entry, its own folder is neither created
                        // nor checked. Only its flagged structures are built under
                        // cwd\ef.folderName\Structures, and CreateDirectory makes the engineering
                        // folder as well if it is not on disk.
                        string templatepath = "";
                        //DO THE STRUCTURE FOLDERS ONLY
                        foreach (Models.Structure structure in ef.subfolders)
                        {
                            // Same rule as in the flagged branch: unflagged structures, and types
                            // other than bridge, culvert and wall, are passed over without a
                            // message.
                            if (structure.allowdelete)
                            {
                                if (structure.structType == structureTypes.Bridge)
                                {
                                    // Reset for each structure, as above, so that a previous
                                    // structure's template never carries over.
                                    templatepath = "";
                                    if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == worksetTemplateSources.LocalTemplate.ToString().ToUpper())
                                    {
                                        //Local before Standard
                                        templatepath = workSpaceLocation + @"Local\WorkSetTemplates\SOLRIMEX_SubTemplate_Bridge";
                                        if (!Directory.Exists(templatepath))
                                        {
                                            //Local not found, go to Standards
                                            templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Bridge";
                                        }
                                    }
                                    else
                                    {
                                        //Standard only
                                        templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Bridge";
                                    }

                                    // Unlike the flagged branch, no engineering template is needed
                                    // first; a missing bridge template skips only this structure.
                                    if (Directory.Exists(templatepath))
                                    {
                                        // With cwd "P:\Job\Mod", engineering folder "Eng1" and
                                        // structure "BR02", this tests
                                        // "P:\Job\Mod\Eng1\Structures\BR02".
                                        if (!Directory.Exists(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName))
                                        {
                                            updateProgressBar(0.0, "Creating bridge folder, " + structure.folderName + " in " + ef.folderName, LogTypes.Message, "");
                                            Directory.CreateDirectory(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                            //This will copy any directories and subdirs but no files
                                            foreach (string dirPath in Directory.GetDirectories(templatepath, "*", SearchOption.AllDirectories))
                                            {
                                                // Swaps the bridge template root for the structure
                                                // folder, so the template's subfolders are rebuilt
                                                // beneath it without any files.
                                                string p = dirPath.Replace(templatepath, cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                                Directory.CreateDirectory(p);
                                            }
                                            updateProgressBar(0.0, "", LogTypes.Message, "Finished creating bridge folder, " + structure.folderName + " in " + ef.folderName, Colors.White);
                                        }
                                        else
                                        {
                                            updateProgressBar(0.0, "", LogTypes.Warning, "Could not create bridge folder, " + structure.folderName + " in " + ef.folderName + " since it already exists", Colors.Orange);
                                        }

                                    }
                                    else
                                    {
                                        updateProgressBar(0.0, "", LogTypes.Error, "Failed to find template for Bridge folder!!!. Could not create bridge folder, " + structure.folderName + " in " + ef.folderName, Colors.Red);
                                    }
                                }
                                else if (structure.structType == structureTypes.Culvert)
                                {
                                    // Same steps as the bridge case in this branch, using the
                                    // culvert template.
                                    templatepath = "";
                                    if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == worksetTemplateSources.LocalTemplate.ToString().ToUpper())
                                    {
                                        //Local before Standard
                                        templatepath = workSpaceLocation + @"Local\WorkSetTemplates\SOLRIMEX_SubTemplate_Culvert";
                                        if (!Directory.Exists(templatepath))
                                        {
                                            //Local not found, go to standards
                                            templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Culvert";
                                        }
                                    }
                                    else
                                    {
                                        //Standard only
                                        templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Culvert";
                                    }

                                    if (Directory.Exists(templatepath))
                                    {
                                        if (!Directory.Exists(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName))
                                        {
                                            updateProgressBar(0.0, "Creating culvert folder, " + structure.folderName + " in " + ef.folderName, LogTypes.Message, "");
                                            Directory.CreateDirectory(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                            //This will copy any directories and subdirs but no files
                                            foreach (string dirPath in Directory.GetDirectories(templatepath, "*", SearchOption.AllDirectories))
                                            {
                                                // CreateDirectory ignores folders that already
                                                // exist, so repeated or nested entries from
                                                // GetDirectories are harmless here.
                                                string p = dirPath.Replace(templatepath, cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                                Directory.CreateDirectory(p);
                                            }
                                            updateProgressBar(0.0, "", LogTypes.Message, "Finished creating culvert folder, " + structure.folderName + " in " + ef.folderName, Colors.White);
                                        }
                                        else
                                        {
                                            updateProgressBar(0.0, "", LogTypes.Warning, "Could not create culvert folder, " + structure.folderName + " in " + ef.folderName + " since it already exists", Colors.Orange);
                                        }
                                    }
                                    else
                                    {
                                        updateProgressBar(0.0, "", LogTypes.Error, "Failed to find template for Culvert folder!!!. Could not create culvert folder, " + structure.folderName + " in " + ef.folderName, Colors.Red);
                                    }
                                }
                                else if (structure.structType == structureTypes.Wall)
                                {
                                    // Same steps as the bridge case in this branch, using the wall
                                    // template.
                                    templatepath = "";
                                    if (TemplateSources[selectedworkSetTemplateSourceIndex].ToUpper() == worksetTemplateSources.LocalTemplate.ToString().ToUpper())
                                    {
                                        //Local before Standard
                                        templatepath = workSpaceLocation + @"Local\WorkSetTemplates\SOLRIMEX_SubTemplate_Wall";
                                        if (!Directory.Exists(templatepath))
                                        {
                                            //Loacl not found, go to Standards
                                            templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Wall";
                                        }
                                    }
                                    else
                                    {
                                        //Standard only
                                        templatepath = workSpaceLocation + @"Standards\WorkSetTemplates\SOLRIMEX_SubTemplate_Wall";
                                    }

                                    if (Directory.Exists(templatepath))
                                    {
                                        if (!Directory.Exists(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName))
                                        {
                                            updateProgressBar(0.0, "Creating wall folder, " + structure.folderName + " in " + ef.folderName, LogTypes.Message, "");
                                            Directory.CreateDirectory(cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                            //This will copy any directories and subdirs but no files
                                            foreach (string dirPath in Directory.GetDirectories(templatepath, "*", SearchOption.AllDirectories))
                                            {
                                                // The Replace matches the template root exactly,
                                                // including case, so a path listed in a different
                                                // case would not be rebased.
                                                string p = dirPath.Replace(templatepath, cwd + @"\" + ef.folderName + @"\Structures" + @"\" + structure.folderName);
                                                Directory.CreateDirectory(p);
                                            }
                                            updateProgressBar(0.0, "", LogTypes.Message, "Finished creating wall folder, " + structure.folderName + " in " + ef.folderName, Colors.White);
                                        }
                                        else
                                        {
                                            updateProgressBar(0.0, "", LogTypes.Warning, "Could not create wall folder, " + structure.folderName + " in " + ef.folderName + " since it already exists", Colors.Orange);
                                        }
                                    }
                                    else
                                    {
                                        updateProgressBar(0.0, "", LogTypes.Error, "Failed to find template for Wall folder!!!. Could not create wall folder, " + structure.folderName + " in " + ef.folderName, Colors.Red);
                                    }

                                }
                            }

                        }
                    }
                }

            }
            catch (Exception ex)
            {
                // Only ex.Message is logged, after a line break; the stack trace is not. Nothing
                // made before the failure is removed, and the exception does not pass beyond this
                // method.
                updateProgressBar(0.0, "", LogTypes.Error, "Unknown error during WorkSet Creation/Update\n" + ex.Message.ToString(), Colors.Red);
            }
        }
    }
}

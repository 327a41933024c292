/*
 * Builds a new workset on disk from templates in one long, sequential method. It copies the folder
 * tree of the chosen workset template into a root named after the PID or the workset name. It then
 * adds survey, engineering and structure folders from sub-templates, copies seed files chosen by
 * unit mode and GCS, and writes a workset cfg with its location and PID lines rewritten. Next it
 * launches the selected installed program several times with an add-in, passing results back
 * through text files in the temp folder, to find a configuration that resolves to this workspace
 * and workset and to associate the seed files with it. Most problems are logged through
 * updateProgressBar and the run carries on, while an exception ends its step and blanks the three
 * out values. The method reads view-model state that must be set before the call: locations, the
 * template list, the selected indexes, the folder collections and the unit and GCS choices.
 */
using VelveZo.Models;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Xml;
using System.Xml.XPath;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System.Net.Http;
using System.Diagnostics;
using System.Windows.Forms;
using System.Reflection;

using SimpleImpersonation;
using System.Security.Principal;

using System.Windows.Media;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
                
        //created thread funtion
        internal void createThread(string e, out string strWorkSpaceName, out string strprojName, out string strDestinationPath)
        {
            // projName is declared outside the try so that the folder name, every renamed seed
            // file, the survey masters and the cfg lines all use one value, which ends up as
            // either WorkSetName or PID.
            string projName = "";

            // The outer try covers the whole build. Any exception that the inner association try
            // does not catch lands in the last catch, which blanks all three out values and logs
            // the message. Any folders and files already made stay on disk.
            try
            {
                // workSpaceLocation is used elsewhere with a trailing backslash, so it is trimmed
                // first, because GetFileName returns an empty string for a path that ends in a
                // separator. For example, "D:\Spaces\WS1\" becomes "D:\Spaces\WS1" and gives
                // "WS1", which is later passed to the external program as the workspace name and
                // used to look for WS1.cfg.
                string workName = System.IO.Path.GetFileName(workSpaceLocation.TrimEnd('\\'));
                // The out values are assigned as soon as they are known, so they hold real values
                // when the method finishes normally. Both catch blocks reset them to empty
                // strings.
                strWorkSpaceName = workName;

                // updateProgressBar is called in two shapes here: with a heading in the second
                // argument, or with an empty second argument and a detail text, log type and
                // colour in the later arguments.
                updateProgressBar(0, "Copying Template WorkSet Folder Structure", LogTypes.Message);



                //----------------------------Copy base Work Set
                string strSourcePath = "";
                // template2 is the root of the chosen workset template. Only its folder structure
                // is reproduced in the new workset, not its files.
                string template2 = "";
                // A template marked LocalTemplate is looked for under Local first and falls back
                // to Standards when that folder is missing. Any other source goes straight to
                // Standards. If neither folder exists, Directory.GetDirectories below throws
                // DirectoryNotFoundException and the outer catch ends the run.
                if (workSetTemplates[selectedWorkSetIndex].worksetTemplateSource == worksetTemplateSources.LocalTemplate)
                {
                    // Paths are joined by plain concatenation, so workSpaceLocation must end with
                    // a backslash. For example, "D:\Spaces\WS1\" plus "Local\WorkSetTemplates\"
                    // plus folder "Roads" gives "D:\Spaces\WS1\Local\WorkSetTemplates\Roads".
                    template2 = workSpaceLocation + "Local\\WorkSetTemplates\\" + workSetTemplates[selectedWorkSetIndex].folderName;
                    if (!Directory.Exists(template2))
                    {
                        template2 = workSpaceLocation + "Standards\\WorkSetTemplates\\" + workSetTemplates[selectedWorkSetIndex].folderName;
                    }
                }
                else
                {
                    template2 = workSpaceLocation + "Standards\\WorkSetTemplates\\" + workSetTemplates[selectedWorkSetIndex].folderName;
                }
                

                // destinationPath is the new workset root. It is returned through
                // strDestinationPath and is the base of every folder and file created below, and
                // it has no trailing separator, so each child path adds "\" itself.
                string destinationPath = "";
                // isNonPID picks the name that identifies the workset, and the same choice feeds
                // projName. For example, workSetLocation "D:\Sets\" with PID "P123" gives
                // "D:\Sets\P123" and projName "P123".
                if (isNonPID)
                {
                    destinationPath = workSetLocation + WorkSetName;
                    projName = WorkSetName;
                }
                else
                {
                    destinationPath = workSetLocation + PID;
                    projName = PID;
                }

                strDestinationPath = destinationPath;
                strprojName = projName;

                // An existing workset root is reported as an error, but the method does not
                // return. The survey, engineering, seed and cfg steps below still run against that
                // folder, and any File.Copy onto a file that is already there throws into the
                // outer catch.
                if (Directory.Exists(destinationPath))
                {
                    updateProgressBar(0, "", LogTypes.Error, "Could not create WorkSet folder since it already exists", Colors.Red);
                }
                else
                {
                    //create location
                    Directory.CreateDirectory(destinationPath);


                    //copy all folders
                    foreach (string dirPath in Directory.GetDirectories(template2, "*", SearchOption.AllDirectories))
                        Directory.CreateDirectory(dirPath.Replace(template2, destinationPath));

                    // Only directories have been recreated by now. GetDirectories with
                    // AllDirectories lists every nested folder, and each path has template2
                    // replaced by destinationPath, so "...\Roads\990-WorkSetStandards\Seed"
                    // becomes "D:\Sets\P123\990-WorkSetStandards\Seed". Files in the template are
                    // not copied; the seed files are added separately further down.
                    updateProgressBar(0, "", LogTypes.Message, "Finished copying Template WorkSet folder", Colors.White);


                }// if (Directory.Exists(destinationPath))



                // Every survey folder entry gets a survey master workbook. Entries with
                // allowdelete set first get a new folder built from the survey sub-template.
                // Entries without it are expected to exist already from the base template, since
                // the copy needs their SurveyData\Reports folder.
                foreach (SurveyFolder surveyItem in this.SurveyFolders)
                {
                    // Only flagged entries create folders; both branches then copy the survey
                    // master in the same way.
                    if (surveyItem.allowdelete)
                    {
                        // template3 follows the same Local-then-Standards rule as template2, but
                        // for the fixed survey sub-template folder instead of the selected workset
                        // template.
                        string template3 = "";
                        if (workSetTemplates[selectedWorkSetIndex].worksetTemplateSource == worksetTemplateSources.LocalTemplate)
                        {
                            template3 = workSpaceLocation + "Local\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Survey";
                            if (!Directory.Exists(template3))
                            {
                                template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Survey";
                            }
                        }
                        else
                        {
                            template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Survey";
                        }


                        // Unlike the base template, a missing sub-template is logged and skipped
                        // rather than thrown, and the loop moves on to the survey master copy for
                        // the same entry.
                        if (Directory.Exists(template3))
                        {
                            //check for the existence of the destination path
                            if (!Directory.Exists(destinationPath + "\\" + surveyItem.folderName))
                            {
                                // Each survey folder sits directly under the workset root, e.g.
                                // "D:\Sets\P123" with folder "Survey2" gives
                                // "D:\Sets\P123\Survey2".
                                updateProgressBar(0, "Creating additional survey folder, " + surveyItem.folderName, LogTypes.Message);


                                //If not there create destination folder
                                Directory.CreateDirectory(destinationPath + "\\" + surveyItem.folderName);

                                //Add the subfolders
                                foreach (string dirPath in Directory.GetDirectories(template3, "*", SearchOption.AllDirectories))
                                    Directory.CreateDirectory(dirPath.Replace(template3, destinationPath + "\\" + surveyItem.folderName));

                                // The sub-template's inner folders are reproduced by replacing
                                // template3 with the new folder path, as with the base tree. The
                                // survey master copy below needs a SurveyData\Reports folder to
                                // exist by this route or from the base template.
                                updateProgressBar(0, "", LogTypes.Message, "Finished creating additional survey folder, " + surveyItem.folderName, Colors.White);
                            }
                            else
                            {
                                // An existing survey folder is only a warning, its subfolders are
                                // not rebuilt, and the survey master is still copied into it
                                // below.
                                updateProgressBar(0, "", LogTypes.Warning, "Could not create additional survey folder since it already exists", Colors.Orange);
                            }
                        }
                        else
                        {
                            updateProgressBar(0, "", LogTypes.Error, "Failed to find template for additional survey folder!!!. Could not create additional survey, " + surveyItem.folderName, Colors.Red);
                        }


                        // The survey master source is a fixed workbook under Standards\Survey
                        // Files, whatever the template source. It is renamed with projName, so for
                        // "P123" it lands as "P123_SurveyMaster.xlsm" in that folder's
                        // SurveyData\Reports.
                        string survMaster = workSpaceLocation + "Standards\\Survey Files\\XXXXXX_SurveyMaster.xlsm";
                        if (File.Exists(survMaster))
                        {
                            updateProgressBar(0, "Adding Survey master to " + surveyItem.folderName, LogTypes.Message);
                            // This File.Copy overload does not overwrite. If the target already
                            // exists or the Reports folder is missing, it throws, and the outer
                            // catch stops the whole build, skipping the remaining folders, seed
                            // files, cfg and association.
                            File.Copy(survMaster, destinationPath + "\\" + surveyItem.folderName + "\\SurveyData\\Reports\\" + projName + "_SurveyMaster.xlsm");
                            updateProgressBar(0, "", LogTypes.Message, "Added Survey Master to " + surveyItem.folderName, Colors.White);

                        }
                        else
                        {
                            updateProgressBar(0, "", LogTypes.Error, "Failed to find template Survey Master File!!!. Survey Master not added to " + surveyItem.folderName, Colors.Red);
                        }
                    }
                    else
                    {
                        // Folders that come from the base template still get their own survey
                        // master, with the same source, target pattern and failure handling as the
                        // flagged branch.
                        string survMaster = workSpaceLocation + "Standards\\Survey Files\\XXXXXX_SurveyMaster.xlsm";
                        if (File.Exists(survMaster))
                        {
                            updateProgressBar(0, "Adding Survey master to " + surveyItem.folderName, LogTypes.Message);
                            File.Copy(survMaster, destinationPath + "\\" + surveyItem.folderName + "\\SurveyData\\Reports\\" + projName + "_SurveyMaster.xlsm");
                            updateProgressBar(0, "", LogTypes.Message, "Added Survey Master to " + surveyItem.folderName, Colors.White);

                        }
                        else
                        {
                            updateProgressBar(0, "", LogTypes.Error, "Failed to find template Survey Master File!!!. Survey Master not added to " + surveyItem.folderName, Colors.Red);
                        }
                    }

                }// foreach (SurveyFolder surveyItem in this.SurveyFolders)



                // Engineering entries follow the survey pattern with one more level: each
                // engineering folder holds a Structures subfolder, where bridge, culvert and wall
                // folders are built from their own sub-templates.
                foreach (EngineerFolder engItem in EngFolders)
                {
                    // For flagged entries, structures are processed only when the engineering
                    // sub-template exists, because the structure loop sits inside that check.
                    // Unflagged entries process their structures directly in the else branch
                    // below.
                    if (engItem.allowdelete)
                    {
                        string template3 = "";
                        if (workSetTemplates[selectedWorkSetIndex].worksetTemplateSource == worksetTemplateSources.LocalTemplate)
                        {
                            template3 = workSpaceLocation + "Local\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Engineering";
                            if (!Directory.Exists(template3))
                            {
                                template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Engineering";
                            }
                        }
                        else
                        {
                            template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Engineering";
                        }


                        // If this check fails, neither the engineering folder nor any of its
                        // structures is created, and only one error is logged for the lot.
                        if (Directory.Exists(template3))
                        {
                            //check for the existence of the destination path
                            if (!Directory.Exists(destinationPath + "\\" + engItem.folderName))
                            {
                                updateProgressBar(0, "Creating additional Engineering folder, " + engItem.folderName, LogTypes.Message);

                                //If not there create destination folder
                                Directory.CreateDirectory(destinationPath + "\\" + engItem.folderName);

                                //Add the subfolders
                                foreach (string dirPath in Directory.GetDirectories(template3, "*", SearchOption.AllDirectories))
                                    Directory.CreateDirectory(dirPath.Replace(template3, destinationPath + "\\" + engItem.folderName));


                                updateProgressBar(0, "", LogTypes.Message, "Finished creating additional engineering folder, " + engItem.folderName, Colors.White);
                            }
                            else
                            {
                                // An existing engineering folder is only a warning; the structure
                                // loop below still runs against it.
                                updateProgressBar(0, "", LogTypes.Warning, "Could not create additional engineering folder since it already exists", Colors.Orange);
                            }



                            //Now add additional structures
                            foreach (Structure strItem in engItem.subfolders)
                            {
                                // Only structures with allowdelete set are built; the others are
                                // skipped without a message.
                                if (strItem.allowdelete)
                                {


                                    // structType picks the sub-template. Bridge, Culvert and Wall
                                    // each have one, and any other value matches none of the
                                    // branches and creates nothing.
                                    if (strItem.structType == structureTypes.Bridge)
                                    {


                                        // template3 is reused for the structure sub-template and
                                        // replaces the engineering path. The engineering folder
                                        // was already built from that path above, so nothing later
                                        // reads the old value.
                                        template3 = "";
                                        if (workSetTemplates[selectedWorkSetIndex].worksetTemplateSource == worksetTemplateSources.LocalTemplate)
                                        {
                                            template3 = workSpaceLocation + "Local\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Bridge";
                                            if (!Directory.Exists(template3))
                                            {
                                                template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Bridge";
                                            }
                                        }
                                        else
                                        {
                                            template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Bridge";
                                        }

                                        if (Directory.Exists(template3))
                                        {

                                            // Structure folders go under Structures in the
                                            // engineering folder, e.g.
                                            // "D:\Sets\P123\Eng1\Structures\Br1". CreateDirectory
                                            // also makes any missing parent, so this works even
                                            // when the sub-template had no Structures folder.
                                            string destStructPath = destinationPath + "\\" + engItem.folderName + "\\Structures\\" + strItem.folderName;
                                            //check for the existence of the destination path
                                            if (!Directory.Exists(destStructPath))
                                            {
                                                updateProgressBar(0, "Creating bridge folder, " + strItem.folderName + " in " + engItem.folderName, LogTypes.Message);

                                                //If not there create destination folder
                                                Directory.CreateDirectory(destStructPath);

                                                //Add the subfolders
                                                foreach (string dirPath in Directory.GetDirectories(template3, "*", SearchOption.AllDirectories))
                                                    Directory.CreateDirectory(dirPath.Replace(template3, destStructPath));

                                                updateProgressBar(0, "", LogTypes.Message, "Finished creating bridge folder, " + strItem.folderName + " in " + engItem.folderName, Colors.White);
                                            }
                                            else
                                            {
                                                // An existing structure folder is left untouched and
                                                // only warned about; its subfolders are not rebuilt.
                                                updateProgressBar(0, "", LogTypes.Warning, "Could not create bridge folder, " + strItem.folderName + " in " + engItem.folderName + " since it already exists", Colors.Orange);
                                            }
                                        }
                                        else
                                        {
                                            updateProgressBar(0, "", LogTypes.Error, "Failed to find template for Bridge folder!!!. Could not create bridge folder, " + strItem.folderName + " in " + engItem.folderName, Colors.Red);
                                        }






                                    }//if (strItem.structType == Models.structureTypes.Bridge)
                                    else if (strItem.structType == structureTypes.Culvert)
                                    {



                                        // The Culvert and Wall branches repeat the Bridge steps,
                                        // changing only the sub-template folder name and the
                                        // message wording. A change to one branch usually needs
                                        // the same change in the others, including the copies in
                                        // the unflagged branch further down.
                                        template3 = "";
                                        if (workSetTemplates[selectedWorkSetIndex].worksetTemplateSource == worksetTemplateSources.LocalTemplate)
                                        {
                                            template3 = workSpaceLocation + "Local\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Culvert";
                                            if (!Directory.Exists(template3))
                                            {
                                                template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Culvert";
                                            }
                                        }
                                        else
                                        {
                                            template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Culvert";
                                        }

                                        if (Directory.Exists(template3))
                                        {

                                            string destStructPath = destinationPath + "\\" + engItem.folderName + "\\Structures\\" + strItem.folderName;
                                            //check for the existence of the destination path
                                            if (!Directory.Exists(destStructPath))
                                            {
                                                updateProgressBar(0, "Creating culvert folder, " + strItem.folderName + " in " + engItem.folderName, LogTypes.Message);

                                                //If not there create destination folder
                                                Directory.CreateDirectory(destStructPath);

                                                //Add the subfolders
                                                foreach (string dirPath in Directory.GetDirectories(template3, "*", SearchOption.AllDirectories))
                                                    Directory.CreateDirectory(dirPath.Replace(template3, destStructPath));

                                                updateProgressBar(0, "", LogTypes.Message, "Finished creating culvert folder, " + strItem.folderName + " in " + engItem.folderName, Colors.White);
                                            }
                                            else
                                            {
                                                updateProgressBar(0, "", LogTypes.Warning, "Could not create culvert folder, " + strItem.folderName + " in " + engItem.folderName + " since it already exists", Colors.Orange);
                                            }
                                        }
                                        else
                                        {
                                            updateProgressBar(0, "", LogTypes.Error, "Failed to find template for Culvert folder!!!. Could not create culvert folder, " + strItem.folderName + " in " + engItem.folderName, Colors.Red);
                                        }





                                    }//else if (strItem.structType == Models.structureTypes.Culvert)
                                    else if (strItem.structType == structureTypes.Wall)
                                    {



                                        // Walls use their own sub-template with the same
                                        // Local-then-Standards lookup and the same Structures
                                        // destination rule.
                                        template3 = "";
                                        if (workSetTemplates[selectedWorkSetIndex].worksetTemplateSource == worksetTemplateSources.LocalTemplate)
                                        {
                                            template3 = workSpaceLocation + "Local\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Wall";
                                            if (!Directory.Exists(template3))
                                            {
                                                template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Wall";
                                            }
                                        }
                                        else
                                        {
                                            template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Wall";
                                        }

                                        if (Directory.Exists(template3))
                                        {

                                            string destStructPath = destinationPath + "\\" + engItem.folderName + "\\Structures\\" + strItem.folderName;
                                            //check for the existence of the destination path
                                            if (!Directory.Exists(destStructPath))
                                            {
                                                updateProgressBar(0, "Creating wall folder, " + strItem.folderName + " in " + engItem.folderName, LogTypes.Message);

                                                //If not there create destination folder
                                                Directory.CreateDirectory(destStructPath);

                                                //Add the subfolders
                                                foreach (string dirPath in Directory.GetDirectories(template3, "*", SearchOption.AllDirectories))
                                                    Directory.CreateDirectory(dirPath.Replace(template3, destStructPath));

                                                updateProgressBar(0, "", LogTypes.Message, "Finished creating wall folder, " + strItem.folderName + " in " + engItem.folderName, Colors.White);
                                            }
                                            else
                                            {
                                                updateProgressBar(0, "", LogTypes.Warning, "Could not create wall folder, " + strItem.folderName + " in " + engItem.folderName + " since it already exists", Colors.Orange);
                                            }
                                        }
                                        else
                                        {
                                            updateProgressBar(0, "", LogTypes.Error, "Failed to find template for Wall folder!!!. Could not create wall folder, " + strItem.folderName + " in " + engItem.folderName, Colors.Red);
                                        }




                                    }// else if (strItem.structType == Models.structureTypes.Wall)



                                }//if(strItem.allowdelete)



                            }//foreach (Structure strItem in engItem.subfolders)





                        }
                        else
                        {
                            // This error covers both the engineering folder and all of its
                            // structures, which are skipped together.
                            updateProgressBar(0, "", LogTypes.Error, "Failed to find template for additional Engineering folder!!!. Could not create  folder, " + engItem.folderName, Colors.Red);

                        }//if (Directory.Exists(template3))



                    }
                    else
                    {
                        //if not allow delete

                        string template3 = "";

                        //There might also be structures in this folder!!

                        //Now add additional structures
                        foreach (Structure strItem in engItem.subfolders)
                        {
                            // For engineering folders supplied by the base template, only their
                            // flagged structures are created. If the engineering folder were
                            // absent, CreateDirectory on the structure path would create it as a
                            // parent.
                            if (strItem.allowdelete)
                            {



                                if (strItem.structType == structureTypes.Bridge)
                                {


                                    template3 = "";
                                    if (workSetTemplates[selectedWorkSetIndex].worksetTemplateSource == worksetTemplateSources.LocalTemplate)
                                    {
                                        template3 = workSpaceLocation + "Local\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Bridge";
                                        if (!Directory.Exists(template3))
                                        {
                                            template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Bridge";
                                        }
                                    }
                                    else
                                    {
                                        template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Bridge";
                                    }

                                    if (Directory.Exists(template3))
                                    {

                                        // This branch uses the same destination rule as the
                                        // flagged branch: the engineering folder, then Structures,
                                        // then the structure name.
                                        string destStructPath = destinationPath + "\\" + engItem.folderName + "\\Structures\\" + strItem.folderName;
                                        //check for the existence of the destination path
                                        if (!Directory.Exists(destStructPath))
                                        {
                                            updateProgressBar(0, "Creating bridge folder, " + strItem.folderName + " in " + engItem.folderName, LogTypes.Message);

                                            //If not there create destination folder
                                            Directory.CreateDirectory(destStructPath);

                                            //Add the subfolders
                                            foreach (string dirPath in Directory.GetDirectories(template3, "*", SearchOption.AllDirectories))
                                                Directory.CreateDirectory(dirPath.Replace(template3, destStructPath));


                                            updateProgressBar(0, "", LogTypes.Message, "Finished creating bridge folder, " + strItem.folderName + " in " + engItem.folderName, Colors.White);
                                        }
                                        else
                                        {
                                            updateProgressBar(0, "", LogTypes.Warning, "Could not create bridge folder, " + strItem.folderName + " in " + engItem.folderName + " since it already exists", Colors.Orange);
                                        }
                                    }
                                    else
                                    {
                                        updateProgressBar(0, "", LogTypes.Error, "Failed to find template for Bridge folder!!!. Could not create bridge folder, " + strItem.folderName + " in " + engItem.folderName, Colors.Red);
                                    }






                                }//if (strItem.structType == Models.structureTypes.Bridge)
                                else if (strItem.structType == structureTypes.Culvert)
                                {



                                    // The culvert lookup here matches the flagged branch exactly,
                                    // Local first for LocalTemplate sources and Standards
                                    // otherwise.
                                    template3 = "";
                                    if (workSetTemplates[selectedWorkSetIndex].worksetTemplateSource == worksetTemplateSources.LocalTemplate)
                                    {
                                        template3 = workSpaceLocation + "Local\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Culvert";
                                        if (!Directory.Exists(template3))
                                        {
                                            template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Culvert";
                                        }
                                    }
                                    else
                                    {
                                        template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Culvert";
                                    }

                                    if (Directory.Exists(template3))
                                    {

                                        string destStructPath = destinationPath + "\\" + engItem.folderName + "\\Structures\\" + strItem.folderName;
                                        //check for the existence of the destination path
                                        if (!Directory.Exists(destStructPath))
                                        {
                                            updateProgressBar(0, "Creating culvert folder, " + strItem.folderName + " in " + engItem.folderName, LogTypes.Message);

                                            //If not there create destination folder
                                            Directory.CreateDirectory(destStructPath);

                                            //Add the subfolders
                                            foreach (string dirPath in Directory.GetDirectories(template3, "*", SearchOption.AllDirectories))
                                                Directory.CreateDirectory(dirPath.Replace(template3, destStructPath));


                                            updateProgressBar(0, "", LogTypes.Message, "Finished creating culvert folder, " + strItem.folderName + " in " + engItem.folderName, Colors.White);
                                        }
                                        else
                                        {
                                            updateProgressBar(0, "", LogTypes.Warning, "Could not create culvert folder, " + strItem.folderName + " in " + engItem.folderName + " since it already exists", Colors.Orange);
                                        }
                                    }
                                    else
                                    {
                                        updateProgressBar(0, "", LogTypes.Error, "Failed to find template for Culvert folder!!!. Could not create culvert folder, " + strItem.folderName + " in " + engItem.folderName, Colors.Red);
                                    }





                                }//else if (strItem.structType == Models.structureTypes.Culvert)
                                else if (strItem.structType == structureTypes.Wall)
                                {



                                    // The wall lookup here matches the flagged branch; only the
                                    // enclosing engineering folder differs in how it came to
                                    // exist.
                                    template3 = "";
                                    if (workSetTemplates[selectedWorkSetIndex].worksetTemplateSource == worksetTemplateSources.LocalTemplate)
                                    {
                                        template3 = workSpaceLocation + "Local\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Wall";
                                        if (!Directory.Exists(template3))
                                        {
                                            template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Wall";
                                        }
                                    }
                                    else
                                    {
                                        template3 = workSpaceLocation + "Standards\\WorkSetTemplates\\SOLRIMEX_SubTemplate_Wall";
                                    }

                                    if (Directory.Exists(template3))
                                    {

                                        string destStructPath = destinationPath + "\\" + engItem.folderName + "\\Structures\\" + strItem.folderName;
                                        //check for the existence of the destination path
                                        if (!Directory.Exists(destStructPath))
                                        {
                                            updateProgressBar(0, "Creating wall folder, " + strItem.folderName + " in " + engItem.folderName, LogTypes.Message);

                                            //If not there create destination folder
                                            Directory.CreateDirectory(destStructPath);

                                            //Add the subfolders
                                            foreach (string dirPath in Directory.GetDirectories(template3, "*", SearchOption.AllDirectories))
                                                Directory.CreateDirectory(dirPath.Replace(template3, destStructPath));


                                            updateProgressBar(0, "", LogTypes.Message, "Finished creating wall folder, " + strItem.folderName + " in " + engItem.folderName, Colors.White);
                                        }
                                        else
                                        {
                                            updateProgressBar(0, "", LogTypes.Warning, "Could not create wall folder, " + strItem.folderName + " in " + engItem.folderName + " since it already exists", Colors.Orange);
                                        }
                                    }
                                    else
                                    {
                                        updateProgressBar(0, "", LogTypes.Error, "Failed to find template for Wall folder!!!. Could not create wall folder, " + strItem.folderName + " in " + engItem.folderName, Colors.Red);
                                    }




                                }// else if (strItem.structType == Models.structureTypes.Wall)



                            }//if(strItem.allowdelete)



                        }//foreach (Structure strItem in engItem.subfolders)



                    }// if (engItem.allowdelete)


                }// foreach (EngineerFolder engItem in EngFolders)




                //----------------------------Add seed files
                updateProgressBar(0, "...Adding seed files to WorkSet, pset", LogTypes.Message);



                // Seed files are read from fixed places under Standards in workSpaceLocation,
                // whatever the template source. They all land in 990-WorkSetStandards subfolders,
                // which must come from the base template because File.Copy does not create
                // folders.
                strSourcePath = workSpaceLocation + "Standards\\Pltcfg\\SOLRIMEX_Seed.pset";
                if (File.Exists(strSourcePath))
                {
                    // The plot set is renamed to projName, e.g. "P123.pset". The overload without
                    // an overwrite flag throws if that file already exists.
                    File.Copy(strSourcePath, destinationPath + "\\990-WorkSetStandards\\Plotdrv\\" + projName + ".pset");

                    updateProgressBar(0, "", LogTypes.Message, "Added pset file, \\990 - WorkSetStandards\\Plotdrv\\" + projName + ".pset", Colors.White);
                }
                else
                {
                    updateProgressBar(0, "", LogTypes.Error, "Could not find template pset file, pset not added to workset", Colors.Red);
                }



                updateProgressBar(0, "...Adding seed files to WorkSet, itl", LogTypes.Message);


                //copy the itl template
                strSourcePath = workSpaceLocation + "Standards\\Template Library\\SOLRIMEX_Templates.itl";

                if (File.Exists(strSourcePath))
                {
                    // Passing false behaves like the two-argument overload: an existing target
                    // throws instead of being replaced.
                    File.Copy(strSourcePath, destinationPath + "\\990-WorkSetStandards\\Template Library\\" + projName + "_Templates.itl", false);
                    updateProgressBar(0, "", LogTypes.Message, "Added itl file, \\990 - WorkSetStandards\\Template Library\\" + projName + "_Templates.itl", Colors.White);
                }
                else
                {
                    updateProgressBar(0, "", LogTypes.Error, "Could not find template itl file, Template Library not added to workset", Colors.Red);
                }


                updateProgressBar(0, "...Adding seed files to WorkSet, DTY", LogTypes.Message);

                strSourcePath = workSpaceLocation + "Standards\\Seed\\DTY\\seed.dty";


                // The dty file depends on units and GCS. In survey feet, "No GCS" gives the LDP
                // survey-feet file when allowSurvFtOpt is set and seed.dty otherwise, the two
                // named GCS values get their own seed files, and any other GCS gets the LDP
                // survey-feet file. In international feet the GCS is ignored and the LDP
                // international-feet file is used.
                if (isSurvFt)
                {
                    if (GCSs[selectedGCSIndex] == "No GCS")
                    {
                        if (allowSurvFtOpt)
                        {
                            strSourcePath = workSpaceLocation + "Standards\\Seed\\DTY\\SOLRIMEX_LDP_SurvFt.dty";
                            updateProgressBar(0, "", LogTypes.Message, "SurvFt LDP GCS Selected", Colors.White);
                        }
                        else
                        {
                            strSourcePath = workSpaceLocation + "Standards\\Seed\\DTY\\seed.dty";
                            updateProgressBar(0, "", LogTypes.Message, "No GCS Selected", Colors.White);
                        }
                    }
                    else if (GCSs[selectedGCSIndex] == "OH83-2011-NF")
                    {
                        // This name is compared exactly, while the next one is compared after
                        // upper-casing both sides, so a differently cased entry for this name
                        // falls through to the final else.
                        strSourcePath = workSpaceLocation + "Standards\\Seed\\DTY\\seed_OH83-2011-NF.dty";
                        updateProgressBar(0, "", LogTypes.Message, "Ohio North GCS Selected", Colors.White);
                    }
                    else if (GCSs[selectedGCSIndex].ToUpper() == "OH83-2011-SF".ToUpper())
                    {
                        strSourcePath = workSpaceLocation + "Standards\\Seed\\DTY\\seed_OH83-2011-SF.dty";
                        updateProgressBar(0, "", LogTypes.Message, "Ohio South GCS Selected", Colors.White);
                    }
                    else
                    {
                        strSourcePath = workSpaceLocation + "Standards\\Seed\\DTY\\SOLRIMEX_LDP_SurvFt.dty";
                        updateProgressBar(0, "", LogTypes.Message, "SurvFt LDP GCS Selected", Colors.White);
                    }
                }
                else
                {
                    strSourcePath = workSpaceLocation + "Standards\\Seed\\DTY\\SOLRIMEX_LDP_IntlFt.dty";
                    updateProgressBar(0, "", LogTypes.Message, "IntlFt LDP GCS Selected", Colors.White);
                }


                // Whichever dty was chosen is saved as projName plus "_Custom.dty" in the GCS
                // folder, e.g. "P123_Custom.dty".
                if (File.Exists(strSourcePath))
                {
                    File.Copy(strSourcePath, destinationPath + "\\990-WorkSetStandards\\GCS\\" + projName + "_Custom.dty");

                    updateProgressBar(0, "", LogTypes.Message, "Added dty file, \\990 - WorkSetStandards\\GCS\\" + projName + "_Custom.dty", Colors.White);
                }
                else
                {
                    updateProgressBar(0, "", LogTypes.Error, "Could not find template dty file, dty file not added to workset", Colors.Red);
                }


                // strseed is the filename suffix for the units. It is empty for survey feet and
                // "_IntlFt" for international feet. For example, the sheet seed becomes
                // SOLRIMEX_SheetSeed2d_IntlFt.dgn.
                string strGCS = "";
                string strseed = "";
                if (isSurvFt)
                {
                    strseed = "";
                    // strGCS takes the selected GCS name in both unit modes. It is only used to
                    // build the design seed names below, where "No GCS" replaces it with strseed.
                    strGCS = GCSs[selectedGCSIndex];
                }
                else
                {
                    strseed = "_IntlFt";
                    strGCS = GCSs[selectedGCSIndex];
                }

                updateProgressBar(0, "...Adding seed files to WorkSet, Sheet seed", LogTypes.Message);


                // The sheet and drawing seeds vary only by units, not by GCS. The copy drops the
                // suffix, so both unit modes produce the same fixed target name, with no projName
                // in it.
                strSourcePath = workSpaceLocation + "Standards\\Seed\\Sheets\\SOLRIMEX_SheetSeed2d" + strseed + ".dgn";

                if (File.Exists(strSourcePath))
                {
                    File.Copy(strSourcePath, destinationPath + "\\990-WorkSetStandards\\Seed\\SOLRIMEX_SheetSeed2d.dgn");


                    updateProgressBar(0, "", LogTypes.Message, "Added seed file, \\990 - WorkSetStandards\\Seed\\SOLRIMEX_SheetSeed2d.dgn", Colors.White);
                }
                else
                {
                    updateProgressBar(0, "", LogTypes.Error, "Could not find sheet seed file, dgn file not added to workset", Colors.Red);
                }


                updateProgressBar(0, "...Adding seed files to WorkSet, Drawing seed", LogTypes.Message);


                strSourcePath = workSpaceLocation + "Standards\\Seed\\Sheets\\SOLRIMEX_DrawingSeed2d" + strseed + ".dgn";

                if (File.Exists(strSourcePath))
                {
                    File.Copy(strSourcePath, destinationPath + "\\990-WorkSetStandards\\Seed\\SOLRIMEX_DrawingSeed2d.dgn");

                    updateProgressBar(0, "", LogTypes.Message, "Added seed file, \\990 - WorkSetStandards\\Seed\\SOLRIMEX_DrawingSeed2d.dgn", Colors.White);
                }
                else
                {
                    updateProgressBar(0, "", LogTypes.Error, "Could not find drawing seed file, dgn file not added to workset", Colors.Red);
                }


                updateProgressBar(0, "...Adding seed files to WorkSet, Design seeds", LogTypes.Message);


                // The 2d and 3d design seeds are chosen as a pair but checked and copied
                // separately, so one can be added while the other is reported missing.
                strSourcePath = workSpaceLocation + "Standards\\Seed\\SOLRIMEX_Seed2d" + strseed + ".dgn";

                string strSourcePath2 = workSpaceLocation + "Standards\\Seed\\SOLRIMEX_Seed3d" + strseed + ".dgn";


                // With "No GCS", the design seeds use only the units suffix, matching the defaults
                // above. With a named GCS at index above 0, the GCS name replaces the units
                // suffix. For example, "OH83-2011-NF" gives SOLRIMEX_Seed2d_OH83-2011-NF.dgn in
                // both unit modes. Index 0 with any other name keeps the defaults.
                if (GCSs[selectedGCSIndex] == "No GCS")
                {
                    strGCS = strseed;
                    strSourcePath = workSpaceLocation + "Standards\\Seed\\SOLRIMEX_Seed2d" + strGCS + ".dgn";
                    strSourcePath2 = workSpaceLocation + "Standards\\Seed\\SOLRIMEX_Seed3d" + strGCS + ".dgn";
                }
                else if (selectedGCSIndex > 0)
                {
                    // The GCS name is joined with its own underscore, while strseed already
                    // carries one, so both branches yield names of the form "...Seed2d_IntlFt.dgn"
                    // or "...Seed2d_" plus the GCS name.
                    strSourcePath = workSpaceLocation + "Standards\\Seed\\SOLRIMEX_Seed2d_" + strGCS + ".dgn";
                    strSourcePath2 = workSpaceLocation + "Standards\\Seed\\SOLRIMEX_Seed3d_" + strGCS + ".dgn";
                }




                if (File.Exists(strSourcePath))
                {
                    // Design seeds are renamed with projName, e.g. "P123_DesignSeed2d.dgn" and
                    // "P123_DesignSeed3d.dgn". The association run further down is given this same
                    // Seed folder.
                    File.Copy(strSourcePath, destinationPath + "\\990-WorkSetStandards\\Seed\\" + projName + "_DesignSeed2d.dgn");

                    updateProgressBar(0, "", LogTypes.Message, "Added seed file, \\990 - WorkSetStandards\\Seed\\" + projName + "_DesignSeed2d.dgn", Colors.White);
                }
                else
                {
                    updateProgressBar(0, "", LogTypes.Error, "Could not find 2d design seed file, dgn file not added to workset", Colors.Red);
                }

                if (File.Exists(strSourcePath2))
                {
                    File.Copy(strSourcePath2, destinationPath + "\\990-WorkSetStandards\\Seed\\" + projName + "_DesignSeed3d.dgn");

                    updateProgressBar(0, "", LogTypes.Message, "Added seed file, \\990 - WorkSetStandards\\Seed\\" + projName + "_DesignSeed3d.dgn", Colors.White);
                }
                else
                {
                    updateProgressBar(0, "", LogTypes.Error, "Could not find 3d design seed file, dgn file not added to workset", Colors.Red);
                }




                //Copy and modify the WorkSet cfg file
                updateProgressBar(0, "...Copying WorkSet CFG file", LogTypes.Message);

                // The cfg template is found beside the selected workset template, at its
                // sourcefolderFullPath plus cfgName, and not under workSpaceLocation.
                string strFileSource = workSetTemplates[selectedWorkSetIndex].sourcefolderFullPath + "\\" + workSetTemplates[selectedWorkSetIndex].cfgName;
                if (File.Exists(strFileSource))
                {
                    // The whole file is read into memory, edited in place line by line, and
                    // written to a new location, so the template cfg itself is not changed. An
                    // empty file gives a cfg that holds only the added header lines.
                    string[] strlines = System.IO.File.ReadAllLines(strFileSource);

                    //read file
                    for (int i = 0; !(i > strlines.Length - 1); i++)
                    {
                        // Matching ignores case and replaces the whole line, so anything else on a
                        // matching line is lost. Backslashes become forward slashes, and a
                        // trailing "/" is added. For example, "D:\WS\P123" becomes
                        // "SOLRIMEX_WORKSET_LOC = D:/WS/P123/".
                        if (strlines[i].ToUpper().Contains("SOLRIMEX_WORKSET_LOC = "))
                        {
                            strlines[i] = "SOLRIMEX_WORKSET_LOC = " + destinationPath.Replace("\\", "/") + "/";
                        }

                        if (strlines[i].ToUpper().Contains("SOLRIMEX_PID = "))
                        {
                            strlines[i] = "SOLRIMEX_PID = " + projName;
                        }
                    }

                    // The array is converted to a list so that header lines can be inserted at the
                    // front and trailer lines appended.
                    List<string> linesOfFile = strlines.ToList();


                    AssemblyInfo myAssemblyInfo = new AssemblyInfo();
                    // Each Insert at index 0 goes above the previous one, so the final order is
                    // the reverse of the code: version line first, then user, then template
                    // source, then the edited template lines.
                    linesOfFile.Insert(0, "#WorkSet Template Source: " + workSetTemplates[selectedWorkSetIndex].worksetTemplateSource.ToString());
                    // Environment.UserName is the account that runs this process, recorded as a
                    // comment line in the cfg.
                    linesOfFile.Insert(0, "#User: " + Environment.UserName);
                    linesOfFile.Insert(0, "#Create Workset Version: " + myAssemblyInfo.AssemblyVersion);
                    


                    // International-feet worksets get a warning comment and an %include of a unit
                    // switch cfg appended after all template lines; survey-feet worksets get
                    // neither.
                    if(!isSurvFt)
                    {
                        linesOfFile.Add("#-----YOU MUST MAKE SURE THE WORKSET SEED FILES ARE ALSO SET TO INTERNATIONAL FEET-----");
                        linesOfFile.Add("%include $(_USTN_WORKSPACESTANDARDS)Config\\OHDOTCEv02_ConfigSwitch_IntlFt.cfg");
                    }


                    // The cfg is written to workSetCFGsLocation, not into the workset folder, and
                    // is named projName plus ".cfg". WriteAllLines replaces any existing file of
                    // that name, and Encoding.UTF8 writes a byte order mark at the start.
                    System.IO.File.WriteAllLines(workSetCFGsLocation + projName + ".cfg", linesOfFile, System.Text.Encoding.UTF8);

                    updateProgressBar(0, "", LogTypes.Message, "Added/updated workset cfg file", Colors.White);

                }
                else
                {
                    // A missing cfg template is logged, but the association step below still runs.
                    updateProgressBar(0, "", LogTypes.Error, "Could not find template workset cfg file, workset is MISSING its cfg file!!", Colors.Red);

                }




                // The association step has its own try, so a failure here is reported separately.
                // The folders, seed files and cfg written above remain either way, although this
                // catch still blanks the out values.
                try
                {
                    updateProgressBar(0, "...finding correct CONNECT confiugration to load", LogTypes.Message);

                    // The program picked by selectedProgramIndex is launched with the add-in for
                    // three kinds of job: once to list installed configurations, once for each
                    // candidate configuration to test it, and once to run the association.
                    ConnectPrograms selConnectProduct = InstalledBentleyProducts[selectedProgramIndex];

                    string parms = "";

                    // An empty ConfigPath is read as no product being installed, so the whole
                    // association is skipped with an error.
                    if (selConnectProduct.ConfigPath == "")
                    {
                        updateProgressBar(0, "", LogTypes.Error, "Unable to associate Workset seed files to Workset, No CONNECT product installed, Need to do this step manually", Colors.Red);
                    }
                    else if (File.Exists(workSpaceLocation + "Standards\\Applications\\Addins\\SOLRIMEXAssociateWorkSetToSeed.dll"))
                    {
                        // strConfigs collects candidate configuration roots in the order they are
                        // found. Duplicates are dropped by comparing upper-cased paths, and the
                        // first candidate that passes the check is the one used.
                        List<string> strConfigs = new List<string>();


                        DirectoryInfo di = System.IO.Directory.GetParent(System.IO.Directory.GetParent(workSpaceLocation).FullName);
                        string strFolderLocation = di.FullName;

                        // A first candidate comes from the workspace layout. If di holds a cfg
                        // named after the workspace, e.g. "WS1.cfg", and di itself is named
                        // WORKSPACES in any case, then di's parent with a trailing backslash is
                        // added.
                        if (File.Exists(strFolderLocation + "\\" + workName + ".cfg"))
                        {
                            //check to see if folder name is seed file folder name
                            if (di.Name.ToUpper() == "WORKSPACES")
                            {
                                strConfigs.Add(System.IO.Directory.GetParent(strFolderLocation).FullName + "\\");


                            }
                        }


                        // parms selects the installed-configuration check on the add-in, and the
                        // code reads the answer from initConfigs.txt in the temp folder.
                        parms = " \"-WSMS_ADDINPATH=" + workSpaceLocation + "Standards\\Applications\\Addins\\\" -WAOHDOTAssociateWorkSetToSeed -IMETHODTYPEINSTALLEDCONFIGCHECK";

                        // The old result file is deleted first so that a leftover from an earlier
                        // run cannot be read as this run's answer. File.Delete does not throw when
                        // the file is absent.
                        File.Delete(System.IO.Path.GetTempPath() + "\\initConfigs.txt");
                        Process p = new Process();
                        p.StartInfo.FileName = selConnectProduct.apppath;
                        p.StartInfo.Arguments = parms;
                        p.Start();
                        // WaitForExit blocks until the program closes, so the result file is read
                        // only after the program has finished.
                        p.WaitForExit();
                        p.Dispose();


                        // If no file was written, strConfigs holds at most the derived candidate,
                        // and the count check below decides whether anything can be tested.
                        if (File.Exists(System.IO.Path.GetTempPath() + "\\initConfigs.txt"))
                        {
                            string[] locations = System.IO.File.ReadAllLines(@System.IO.Path.GetTempPath() + "\\initConfigs.txt");



                            if (locations.Count() > 2)
                            {
                                if(File.Exists(locations[2] + "configuration.xml"))                                
                                {                                    
                                    //Get the work space path from the config file
                                    XmlDocument docConfig = new XmlDocument();
                                    // With XmlResolver set to null, Load does not resolve external
                                    // resources such as a DTD that the file refers to.
                                    docConfig.XmlResolver = null;
                                    using (StreamReader sr = new StreamReader(locations[2] + "configuration.xml"))
                                    {
                                        // Load throws on malformed XML; the association catch
                                        // handles that, ending this step.
                                        docConfig.Load(sr);
                                    }

                                    // Only direct children are followed: the root
                                    // ArrayOfConfigurationModel, each ConfigurationModel under it,
                                    // and its Path. An entry missing any of these is skipped.
                                    XmlNode nodeConfigs = docConfig.SelectSingleNode("ArrayOfConfigurationModel");
                                    if (nodeConfigs != null)
                                    {
                                        XmlNodeList nodeConfig = nodeConfigs.SelectNodes("ConfigurationModel");
                                        if (nodeConfig != null)
                                        {
                                            foreach (XmlNode nodeItem in nodeConfig)
                                            {
                                                XmlNode nodePath = nodeItem.SelectSingleNode("Path");
                                                if (nodePath != null)
                                                {
                                                    // Each Path text is added unless the same path,
                                                    // ignoring case, is already in the list.
                                                    string path = nodePath.InnerText;

                                                    //check for the existence of the path
                                                    if (strConfigs.Exists(x => x.ToUpper() == path.ToUpper()))
                                                    {//Found it. Don't add again
                                                    }
                                                    else
                                                    {
                                                        strConfigs.Add(path);
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }


                            //check if seed files are available in configs already. if not add to list to check
                            if (locations.Count() > 0)
                            {
                                //check for the existence of the path
                                if (strConfigs.Exists(x => x.ToUpper() == locations[0].ToUpper()))
                                {//Found it. Don't add again
                                }
                                else
                                {
                                    // locations[0] and locations[1] go after the configuration.xml
                                    // paths, so they are tried last, again skipping
                                    // case-insensitive duplicates.
                                    strConfigs.Add(locations[0]);
                                }
                            }
                            if (locations.Count() > 1)
                            {
                                //check for the existence of the path
                                if (strConfigs.Exists(x => x.ToUpper() == locations[1].ToUpper()))
                                {//Found it. Don't add again
                                }
                                else
                                {
                                    strConfigs.Add(locations[1]);
                                }
                            }
                        }


                        // With no candidates at all, no more programs are launched and the
                        // association is reported as needing manual work.
                        if (strConfigs.Count() > 0)
                        {
                            //Find one that has a config with the correct and seed file						

                            List<string> goodconfig = new List<string>();

                            // Each candidate costs one program launch, and they run one after
                            // another. All candidates are tested even after one passes, but only
                            // the first passing one is used.
                            foreach (string configItem in strConfigs)
                            {
                                File.Delete(System.IO.Path.GetTempPath() + "\\CheckConfig.txt");

                                p = new Process();
                                p.StartInfo.FileName = selConnectProduct.apppath;
                                // The candidate root, workspace name and project name are passed
                                // with the -WR, -WK and -WW prefixes, each quoted so that spaces
                                // in paths stay inside one argument.
                                p.StartInfo.Arguments = " \"-WSMS_ADDINPATH=" + workSpaceLocation + "Standards\\Applications\\Addins\\\" -WAOHDOTAssociateWorkSetToSeed \"-WR" + configItem + "\" \"-WK" + workName + "\" \"-WW" + projName + "\" -IMETHODTYPECONFIGCHECK";
                                p.Start();
                                p.WaitForExit();
                                p.Dispose();

                                if (File.Exists(System.IO.Path.GetTempPath() + "\\CheckConfig.txt"))
                                {
                                    string[] strconfigInfo = System.IO.File.ReadAllLines(System.IO.Path.GetTempPath() + "\\CheckConfig.txt");

                                    // A candidate passes only if CheckConfig.txt has at least four
                                    // lines, line index 1 equals workSpaceLocation, and line index
                                    // 3 equals the workset folder plus a trailing backslash, both
                                    // compared ignoring case. For example, workSetLocation
                                    // "D:\Sets\" and projName "P123" require "D:\SETS\P123\" after
                                    // upper-casing.
                                    if (strconfigInfo.Count() > 3)
                                    {
                                        if (strconfigInfo[1].ToUpper() == workSpaceLocation.ToUpper())
                                        {
                                            if (strconfigInfo[3].ToUpper() == workSetLocation.ToUpper() + projName.ToUpper() + "\\")
                                            {

                                                goodconfig.Add(configItem);
                                            }
                                        }
                                    }



                                }

                            }//foreach (string configItem in strConfigs)


                            //At this point configs have been tested
                            //Find the best match

                            //Was a good config found?
                            if (goodconfig.Count() > 0)
                            {
                                // goodconfig[0] is the earliest passing candidate in strConfigs
                                // order: the derived workspace parent, then the configuration.xml
                                // paths, then the initConfigs lines.
                                updateProgressBar(0, "...associating dgn seed files to workset", LogTypes.Message);


                                File.Delete(System.IO.Path.GetTempPath() + "\\FilesAssociated.txt");
                                p = new Process();
                                p.StartInfo.FileName = selConnectProduct.apppath;
                                // The run step passes the workset's Seed folder, with a trailing
                                // backslash, as the I-prefixed path, together with the chosen
                                // configuration, the workspace name and the project name.
                                p.StartInfo.Arguments = "\"-WSMS_ADDINPATH=" + workSpaceLocation + "Standards\\Applications\\Addins\\\" \"-WR" + goodconfig[0] + "\" \"-WK" + workName + "\" \"-WW" + projName + "\" -WAOHDOTAssociateWorkSetToSeed \"-IPATH" + destinationPath + "\\990-WorkSetStandards\\Seed\\\" -IMETHODTYPERUNASSOCIATE";
                                p.Start();
                                p.WaitForExit();
                                p.Dispose();



                                if (File.Exists(System.IO.Path.GetTempPath() + "\\FilesAssociated.txt"))
                                {
                                    // Every line of FilesAssociated.txt is logged. A line that
                                    // starts with FAILED after trimming, in any case, is logged as
                                    // an error that asks for the manual step, and every other line
                                    // as a plain message; an empty file logs nothing.
                                    string[] strassociatedInfo = System.IO.File.ReadAllLines(System.IO.Path.GetTempPath() + "\\FilesAssociated.txt");

                                    foreach (string assocItem in strassociatedInfo)
                                    {
                                        if (assocItem.Trim().ToUpper().StartsWith("FAILED"))
                                        {
                                            updateProgressBar(0, "", LogTypes.Error, assocItem + " , Need to do this step manually", Colors.Red);
                                        }
                                        else
                                        {
                                            updateProgressBar(0, "", LogTypes.Message, assocItem, Colors.White);
                                        }
                                    }

                                }
                                else
                                {
                                    // A missing result file after the run is treated as a failed
                                    // association.
                                    updateProgressBar(0, "", LogTypes.Error, "Unable to associate Workset seed files to Workset, Need to do this step manually", Colors.Red);

                                }



                            }//if (goodconfig.Count() > 0)
                            else
                            {
                                // Candidates existed, but none matched both the workspace path and
                                // the workset path.
                                updateProgressBar(0, "", LogTypes.Error, "Unable to associate Workset seed files to Workset, Unable to find correct configuration, Need to do this step manually", Colors.Red);
                            }



                        }
                        else
                        {
                            // Reached when no candidates were found at all; the message is the
                            // same one used when none of them passed.
                            updateProgressBar(0, "", LogTypes.Error, "Unable to associate Workset seed files to Workset, Unable to find correct configuration, Need to do this step manually", Colors.Red);
                        }




                    }
                    else
                    {
                        // This branch runs when a product is installed but the add-in DLL is not
                        // in Standards\Applications\Addins.
                        updateProgressBar(0, "", LogTypes.Error, "Unable to associate Workset seed files to Workset. missing SOLRIMEXAssignWorksettoSeed.dll file, Need to do this step manually", Colors.Red);

                    }





                }
                catch (Exception ex)
                {
                    // Exceptions here come from the file, process or XML calls in the association
                    // step. The workset already exists on disk, but the out values are still
                    // blanked.
                    strWorkSpaceName = "";
                    strprojName = "";
                    strDestinationPath = "";

                    updateProgressBar(0, "", LogTypes.Error, "Unknown error accured while associating seed files\n" + ex.Message.ToString(), Colors.Red);
                }


            }
            catch (Exception ex)
            {
                // Reached for failures before the association step, e.g. a missing base template
                // tree or a File.Copy onto an existing file. Any work done before the exception
                // stays on disk.
                strWorkSpaceName = "";
                strprojName = "";
                strDestinationPath = "";

                updateProgressBar(0, "", LogTypes.Error, "Unknown error during WorkSet Creation\n" + ex.Message.ToString(), Colors.Red);
            }// try/catch            
        }//internal void createThread(string e, out string strWorkSpaceName, out string strprojName, out string strDestinationPath)
    }
}

/*
 * Finds the workset templates a new project can be built from and the template sources offered for
 * it. findPWWorkSets asks the server through the PWWrappers calls, and findNonPWWorkSets scans
 * folders on disk. Both look in a local folder first (the server version can use a work-area
 * folder instead). They fall back to workspaceDir + Standards\WorksetTemplates when that stage
 * yields nothing valid, or when IncludeDeliveredWorkSetTemplates is set. A .cfg counts only when a
 * folder with its base name sits beside it and holds the required subfolders. Each method then
 * replaces workSetTemplates, rebuilds TemplateSources, resets selectedworkSetTemplateSourceIndex
 * and returns whether any template was accepted.
 */
using Newtonsoft.Json;
using ODOTPWWrappers;
using VelveZo.Globals;
using VelveZo.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Windows;
using System.Windows.Controls;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Returns true when at least one template passed the folder checks. workspaceDir is joined
        /// directly onto relative names with no separator added, so it must end with a backslash.
        /// For example, W:\Work\ gives W:\Work\Local\WorksetTemplates, while W:\Work would give
        /// W:\WorkLocal\WorksetTemplates, which no lookup would find.
        /// </summary>
        public bool findPWWorkSets(string workspaceDir)
        {
            // Only accepted templates go in here. This collection becomes workSetTemplates after
            // the search, and its count alone decides the return value.
            ObservableCollection<Models.WorkSetTemplate> newworkSetTemplates = new ObservableCollection<Models.WorkSetTemplate>();
           
            // Candidates from the local or work-area folder wait here, with isvalid false, until
            // the child folder matching their cfg name has been checked. Candidates that fail
            // never leave this list.
            List<Models.WorkSetTemplate> templocalworkSetTemplates = new List<Models.WorkSetTemplate>();

            // Any exception from the wrapper calls is logged as an error by the catch below.
            // Templates added before the failure are still published, and TemplateSources is still
            // rebuilt.
            try
            {
                // Reused across stages: it first holds the local or work-area folder id and later
                // the Standards folder id. A value of -1 is treated as folder not found at every
                // use.
                int tempfolderID = -1;

                // This decides whether the Standards folder is searched too. When
                // IncludeDeliveredWorkSetTemplates starts it at true, standard templates are added
                // next to valid local ones. Otherwise it turns true only when the first stage
                // produces nothing usable.
                bool useTemplateDir = false; 
                if (GlobalVars.IncludeDeliveredWorkSetTemplates)
                {
                    useTemplateDir = true;
                }

                // Only one of the two first-stage sources is searched. The local folder wins, and
                // the work-area folder from setting 144 is read only when
                // UseLocalFolderForWorkSetTemplates is off.
                if (GlobalVars.UseLocalFolderForWorkSetTemplates)
                {
                    // If the path does not resolve, the lookup returns -1 and the local scan is
                    // skipped. The candidate list then stays empty, which later forces the
                    // Standards search.
                    tempfolderID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + @"Local\WorksetTemplates");
                    if (tempfolderID != -1)
                    {
                        // This selects the folder's documents. The getters below are called with
                        // positions 0 to count-1 of this selection, so for a count of 3 the loop
                        // reads entries 0, 1 and 2. A count of 0 or less adds nothing.
                        int templocalcount = PWWrappers.aaApi_SelectDocumentsByProjectId(tempfolderID);
                        if (templocalcount > 0)
                        {
                            for (int i = 0; i <= templocalcount - 1; i++)
                            {
                                // The document name comes from string property 21 and is tested
                                // for .CFG. Numeric property 1 of the same entry is stored as
                                // cfgID.
                                string tempcfgName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                int tempcfgID = PWWrappers.aaApi_GetDocumentNumericProperty(1, i);
                                // The test is a case-insensitive substring match, so Road.cfg and
                                // ROAD.CFG both pass. The text may appear anywhere in the name,
                                // not only at its end.
                                if (tempcfgName.ToUpper().Contains(".CFG"))
                                {
                                    // sourcefolderID keeps the parent folder's id, because the
                                    // matching child folder is looked up later by selecting that
                                    // folder's children.
                                    templocalworkSetTemplates.Add(new Models.WorkSetTemplate
                                    {
                                        sourcefolderFullPath = workspaceDir + @"Local\WorksetTemplates",
                                        sourcefolderID = tempfolderID, 
                                        cfgName = tempcfgName, 
                                        cfgID = tempcfgID, 
                                        worksetTemplateSource = Models.worksetTemplateSources.LocalTemplate, 
                                        isvalid =  false
                                    });
                                }
                            }
                        }
                    }
                } else if (GlobalVars.PWUseDSWorkAreatemplatesLoc)
                {
                    // The work-area folder is taken by id from numeric setting 144 rather than by
                    // path. A value of -1 skips this branch and leaves the candidate list empty.
                    tempfolderID = PWWrappers.aaApi_GetNumericSetting(144);
                    if (tempfolderID != -1)
                    {
                        char tempPathComponentSeparator = '\\';
                        System.Text.StringBuilder TempPath = new System.Text.StringBuilder(1024);
                        string templocalpath = "";
                        // This fills the 1024-character buffer with the folder's full path, using
                        // backslashes between components. If it fails, templocalpath stays empty
                        // and the candidates carry an empty sourcefolderFullPath. The matching
                        // below relies on sourcefolderID, not on this path.
                        bool tempresult = PWWrappers.aaApi_GetProjectNamePath2(tempfolderID, false, tempPathComponentSeparator, TempPath, 1024);
                        if (tempresult)
                        {
                            templocalpath = TempPath.ToString();
                        }

                        // Same document scan as the local branch. Only the stored path and the
                        // WorkAreaTemplate source tag differ.
                        int templocalcount = PWWrappers.aaApi_SelectDocumentsByProjectId(tempfolderID);
                        if (templocalcount > 0)
                        {
                            for (int i = 0; i <= templocalcount - 1; i++)
                            {
                                string tempcfgName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                int tempcfgID = PWWrappers.aaApi_GetDocumentNumericProperty(1, i);
                                if (tempcfgName.ToUpper().Contains(".CFG"))
                                {
                                    templocalworkSetTemplates.Add(new Models.WorkSetTemplate
                                    {
                                        sourcefolderFullPath = templocalpath,
                                        sourcefolderID = tempfolderID,
                                        cfgName = tempcfgName,
                                        cfgID = tempcfgID,
                                        worksetTemplateSource = Models.worksetTemplateSources.WorkAreaTemplate,
                                        isvalid = false
                                    });
                                }
                            }
                        }
                    }
                }

                // No .cfg candidate at all, whatever the reason (option off, folder missing, or no
                // matching documents), means the Standards folder has to be searched.
                if (templocalworkSetTemplates.Count == 0 )
                {
                    useTemplateDir = true;
                } else
                {
                    // Turns true only when some candidate passes every folder check. If all
                    // candidates fail, the Standards folder is searched as a fallback.
                    bool worksettemplateAvailable = false;

                    foreach (Models.WorkSetTemplate templocalworkSetTemplate in templocalworkSetTemplates)
                    {
                        // The children of the source folder are selected again for each candidate,
                        // because the name loop below reads from that selection. All candidates
                        // share the same source folder.
                        int tempsubfoldercount = PWWrappers.aaApi_SelectChildProjects(templocalworkSetTemplate.sourcefolderID);
                        if (tempsubfoldercount > 0)
                        {
                            for (int i = 0; i <= tempsubfoldercount - 1; i++)
                            {
                                // For child i of the current selection, this reads its name from
                                // string property 12 and its id from numeric property 1.
                                string uniqueprojectname = PWWrappers.aaApi_GetProjectStringProperty(12, i);
                                int uniqueprojectid = PWWrappers.aaApi_GetProjectNumericProperty(1, i);
                                // A cfgName of Road.cfg gives Road. With both sides upper-cased,
                                // it matches a child folder named ROAD, Road or road.
                                string namenoext = Path.GetFileNameWithoutExtension(templocalworkSetTemplate.cfgName);

                                if (namenoext.ToUpper() == uniqueprojectname.ToUpper())
                                {
                                    char TempPathComponentSeparator = '\\';
                                    string localpath = "";
                                    System.Text.StringBuilder TempPath = new System.Text.StringBuilder(1024);
                                    // This builds the matched child folder's full path as the base
                                    // for the subfolder checks. If the path cannot be built, the
                                    // candidate stays invalid and is not added.
                                    bool result = PWWrappers.aaApi_GetProjectNamePath2(uniqueprojectid, false, TempPathComponentSeparator, TempPath, 1024);
                                    if (result)
                                    {
                                        localpath = TempPath.ToString();
                                    
                                        // This flag turns true as soon as any required subfolder
                                        // lookup returns -1. The template is accepted only if the
                                        // flag is still false after all nine lookups.
                                        bool optionvalidworkarea = false;
                                        int projectID = -1;

                                        // Nine fixed paths are checked under the matched folder:
                                        // 300-Survey, then SurveyData and Reports below it, then
                                        // 400-Engineering, then 990-WorkSetStandards with GCS,
                                        // Plotdrv, Seed and Template Library. Each result
                                        // overwrites projectID, so only the flag keeps the
                                        // outcome.
                                        projectID = PWWrappers.aaApi_GetProjectIdByNamePath(localpath + @"\300-Survey");
                                        if (projectID == -1) { optionvalidworkarea = true; }

                                        projectID = PWWrappers.aaApi_GetProjectIdByNamePath(localpath + @"\300-Survey\SurveyData");
                                        if (projectID == -1) { optionvalidworkarea = true; }

                                        projectID = PWWrappers.aaApi_GetProjectIdByNamePath(localpath + @"\300-Survey\SurveyData\Reports");
                                        if (projectID == -1) { optionvalidworkarea = true; }

                                        projectID = PWWrappers.aaApi_GetProjectIdByNamePath(localpath + @"\400-Engineering");
                                        if (projectID == -1) { optionvalidworkarea = true; }

                                        projectID = PWWrappers.aaApi_GetProjectIdByNamePath(localpath + @"\990-WorkSetStandards");
                                        if (projectID == -1) { optionvalidworkarea = true; }

                                        projectID = PWWrappers.aaApi_GetProjectIdByNamePath(localpath + @"\990-WorkSetStandards\GCS");
                                        if (projectID == -1) { optionvalidworkarea = true; }

                                        projectID = PWWrappers.aaApi_GetProjectIdByNamePath(localpath + @"\990-WorkSetStandards\Plotdrv");
                                        if (projectID == -1) { optionvalidworkarea = true; }

                                        projectID = PWWrappers.aaApi_GetProjectIdByNamePath(localpath + @"\990-WorkSetStandards\Seed");
                                        if (projectID == -1) { optionvalidworkarea = true; }

                                        projectID = PWWrappers.aaApi_GetProjectIdByNamePath(localpath + @"\990-WorkSetStandards\Template Library");
                                        if (projectID == -1) { optionvalidworkarea = true; }

                                        if (!optionvalidworkarea)
                                        {
                                            // folderID and folderName now point at the matched
                                            // child folder, while sourcefolderID still points at
                                            // its parent. The display string joins the name and
                                            // the enum member name, for example Road
                                            // (LocalTemplate).
                                            templocalworkSetTemplate.folderID = uniqueprojectid;
                                            templocalworkSetTemplate.folderName = uniqueprojectname;
                                            templocalworkSetTemplate.isvalid = true;
                                            templocalworkSetTemplate.displaystring = templocalworkSetTemplate.folderName + " (" + templocalworkSetTemplate.worksetTemplateSource.ToString() + ")";
                                            worksettemplateAvailable = true;
                                            newworkSetTemplates.Add(templocalworkSetTemplate);
                                        }
                                    }
                                    // The loop stops at the first child whose name matches,
                                    // whether or not that child passed. A later child with the
                                    // same name in different case is never tried.
                                    break;
                                }
                            }
                        }
                        else
                        {
                        }
                    }

                    // Every candidate failed or had no matching child folder, so delivered
                    // templates become the only possible result.
                    if (!worksettemplateAvailable)
                    {
                        useTemplateDir = true;
                    }
                }
                
                // find templates in the delivery folder
                if (useTemplateDir)
                {
                    // Standard candidates are collected separately. Each valid one is added
                    // straight to the result, and nothing here changes useTemplateDir.
                    List<Models.WorkSetTemplate> tempdeliveredTemplates = new List<Models.WorkSetTemplate>();

                    // tempfolderID is reused for the Standards folder. A value of -1 means no
                    // standard templates are added, and the result keeps whatever the first stage
                    // accepted.
                    tempfolderID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + @"Standards\WorksetTemplates");
                    if (tempfolderID == -1)
                    {
                    }
                    else
                    {
                        // Same document scan and .CFG test as the first stage. Matches are tagged
                        // StandardTemplate and keep the Standards folder as their source.
                        int tempdocumentcount = PWWrappers.aaApi_SelectDocumentsByProjectId(tempfolderID);
                        if (tempdocumentcount > 0)
                        {
                            for (int i = 0; i <= tempdocumentcount - 1; i++)
                            {
                                string tempcfgName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                int tempcfgID = PWWrappers.aaApi_GetDocumentNumericProperty(1, i);
                                if (tempcfgName.ToUpper().Contains(".CFG"))
                                {
                                    tempdeliveredTemplates.Add(new Models.WorkSetTemplate
                                    {
                                        sourcefolderFullPath = workspaceDir + @"Standards\WorksetTemplates",
                                        sourcefolderID = tempfolderID,
                                        cfgName = tempcfgName,
                                        cfgID = tempcfgID,
                                        worksetTemplateSource = Models.worksetTemplateSources.StandardTemplate,
                                        isvalid = false
                                    });
                                }
                            }
                        }

                        // Same matching as the first stage: find a child folder with the cfg's
                        // base name, then run the nine subfolder lookups under its full path.
                        foreach(Models.WorkSetTemplate tempdeliveredTemplate in tempdeliveredTemplates)
                        {
                            // Children of the Standards folder are selected again for each
                            // candidate, since the name loop reads from this selection.
                            int tempsubfoldercount = PWWrappers.aaApi_SelectChildProjects(tempdeliveredTemplate.sourcefolderID);
                            if (tempsubfoldercount > 0)
                            {
                                for(int i = 0; i <= tempsubfoldercount - 1; i++)
                                {
                                    string uniqueprojectname = PWWrappers.aaApi_GetProjectStringProperty(12, i);
                                    int uniqueprojectid = PWWrappers.aaApi_GetProjectNumericProperty(1, i);
                                    string namenoext = Path.GetFileNameWithoutExtension(tempdeliveredTemplate.cfgName);

                                    // This compares the cfg base name with the child folder name
                                    // in upper case. For example, Bridge.cfg matches a child
                                    // folder named BRIDGE.
                                    if (namenoext.ToUpper() == uniqueprojectname.ToUpper())
                                    {
                                        char TempPathComponentSeparator = '\\';
                                        string standardpath = "";
                                        System.Text.StringBuilder TempPath = new System.Text.StringBuilder(1024);
                                        bool result = PWWrappers.aaApi_GetProjectNamePath2(uniqueprojectid, false, TempPathComponentSeparator, TempPath, 1024);
                                        if (result)
                                        {
                                            standardpath = TempPath.ToString();

                                            // Same meaning as in the first stage: true means at
                                            // least one required subfolder was not found.
                                            bool optionvalidworkarea = false;
                                            int projectID = -1;

                                            projectID = PWWrappers.aaApi_GetProjectIdByNamePath(standardpath + @"\300-Survey");
                                            if (projectID == -1) { optionvalidworkarea = true; }

                                            projectID = PWWrappers.aaApi_GetProjectIdByNamePath(standardpath + @"\300-Survey\SurveyData");
                                            if (projectID == -1) { optionvalidworkarea = true; }

                                            projectID = PWWrappers.aaApi_GetProjectIdByNamePath(standardpath + @"\300-Survey\SurveyData\Reports");
                                            if (projectID == -1) { optionvalidworkarea = true; }

                                            projectID = PWWrappers.aaApi_GetProjectIdByNamePath(standardpath + @"\400-Engineering");
                                            if (projectID == -1) { optionvalidworkarea = true; }

                                            projectID = PWWrappers.aaApi_GetProjectIdByNamePath(standardpath + @"\990-WorkSetStandards");
                                            if (projectID == -1) { optionvalidworkarea = true; }

                                            projectID = PWWrappers.aaApi_GetProjectIdByNamePath(standardpath + @"\990-WorkSetStandards\GCS");
                                            if (projectID == -1) { optionvalidworkarea = true; }

                                            projectID = PWWrappers.aaApi_GetProjectIdByNamePath(standardpath + @"\990-WorkSetStandards\Plotdrv");
                                            if (projectID == -1) { optionvalidworkarea = true; }

                                            projectID = PWWrappers.aaApi_GetProjectIdByNamePath(standardpath + @"\990-WorkSetStandards\Seed");
                                            if (projectID == -1) { optionvalidworkarea = true; }

                                            projectID = PWWrappers.aaApi_GetProjectIdByNamePath(standardpath + @"\990-WorkSetStandards\Template Library");
                                            if (projectID == -1) { optionvalidworkarea = true; }

                                            // The template is accepted only when all nine lookups
                                            // found their folder. Unlike the first stage, no
                                            // availability flag is set, because no later step here
                                            // depends on it.
                                            if (!optionvalidworkarea)
                                            {
                                                tempdeliveredTemplate.folderID = uniqueprojectid;
                                                tempdeliveredTemplate.folderName = uniqueprojectname;
                                                tempdeliveredTemplate.isvalid = true;
                                                tempdeliveredTemplate.displaystring = tempdeliveredTemplate.folderName + " (" + tempdeliveredTemplate.worksetTemplateSource.ToString() + ")";
                                                newworkSetTemplates.Add(tempdeliveredTemplate);
                                            } 
                                        }
                                        // This ends the search for this cfg at the first name
                                        // match, even if that folder failed the checks.
                                        break;
                                    }
                                }
                            }
                            else
                            {
                            }
                        }
                    }
                }
                else
                {
                }
            }
            catch (Exception ex)
            {
                // Reports the failure through the progress bar call with a red colour, with the
                // exception message on a new line after the fixed text. Lists built so far are
                // kept.
                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to search for WorkSet templates \n" + ex.Message, System.Windows.Media.Colors.Red);
            }

            // The list is published even when the try block failed partway through, so a partial
            // result can become the current list; the error above tells of it.
            this.workSetTemplates = newworkSetTemplates;

            // set up the template sources for a project  //
            bool foundLocal = false;
            // Each found flag makes sure a source is checked and added to TemplateSources at most
            // once, however many templates share that source.
            bool foundWorkArea = false;
            bool foundStandard = false;

            // TemplateSources is rebuilt from scratch on every search. Sources appear in the order
            // their first template appears in workSetTemplates.
            TemplateSources.Clear();
            // The loop goes over the list just published, so a source can only be offered if it
            // supplied at least one accepted template, apart from the fallback below.
            foreach (Models.WorkSetTemplate tempworkSetTemplate in workSetTemplates)
            {
                if (tempworkSetTemplate.worksetTemplateSource == Models.worksetTemplateSources.LocalTemplate)
                {
                    
                    if (!foundLocal)
                    {
                        bool foundBridge = false;
                        bool foundCulvert = false;
                        bool foundWall = false;
                        bool foundEngineering = false;
                        bool foundSurvey = false;

                        // The local source qualifies only if its WorkSetTemplates folder has child
                        // folders ending in _Bridge, _Culvert, _Wall, _Engineering and _Survey.
                        // The names are compared in upper case, so case does not matter.
                        int worksettemplateslocalid = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + @"Local\WorkSetTemplates");
                        int localchildcount = PWWrappers.aaApi_SelectChildProjects(worksettemplateslocalid);

                        // A child count of 0 or below runs the loop zero times, leaving every flag
                        // false, so the source is not added.
                        for (int i = 0; i <= localchildcount - 1; i++)
                        {
                            string subprojectname = PWWrappers.aaApi_GetProjectStringProperty(12, i);
                            if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Bridge".ToUpper())
                            {
                                foundBridge = true;
                            } else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Culvert".ToUpper()){
                                foundCulvert = true;
                            } else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Wall".ToUpper()){
                                foundWall = true;
                            } else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Engineering".ToUpper()){
                                foundEngineering = true;
                            } else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Survey".ToUpper()){
                                foundSurvey = true;
                            }
                        }

                        // All five flags must be true. Writing != false on the middle three gives
                        // the same result as testing them directly.
                        if (foundBridge && foundCulvert != false && foundWall != false && foundEngineering != false && foundSurvey)
                        {
                            // The enum member name is stored as a string, for example
                            // LocalTemplate. Setting foundLocal then stops later local templates
                            // from repeating this check.
                            TemplateSources.Add(Models.worksetTemplateSources.LocalTemplate.ToString());
                            foundLocal = true;
                        }
                    }
                }
                else if (tempworkSetTemplate.worksetTemplateSource == Models.worksetTemplateSources.WorkAreaTemplate)
                {
                    if (!foundWorkArea)
                    {
                        bool foundBridge = false;
                        bool foundCulvert = false;
                        bool foundWall = false;
                        bool foundEngineering = false;
                        bool foundSurvey = false;

                        // This reads the same setting 144 used in the template search, so the
                        // check runs against the same work-area folder the templates came from.
                        int worksettemplatesworkareaid = PWWrappers.aaApi_GetNumericSetting(144);
                        int workareachildcount = PWWrappers.aaApi_SelectChildProjects(worksettemplatesworkareaid);

                        for (int i = 0; i <= workareachildcount - 1; i++)
                        {
                            string subprojectname = PWWrappers.aaApi_GetProjectStringProperty(12, i);
                            if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Bridge".ToUpper())
                            {
                                foundBridge = true;
                            }
                            else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Culvert".ToUpper())
                            {
                                foundCulvert = true;
                            }
                            else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Wall".ToUpper())
                            {
                                foundWall = true;
                            }
                            else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Engineering".ToUpper())
                            {
                                foundEngineering = true;
                            }
                            else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Survey".ToUpper())
                            {
                                foundSurvey = true;
                            }
                        }

                        // Same five-folder rule as for the local source, here applied to the
                        // work-area folder's children.
                        if (foundBridge && foundCulvert != false && foundWall != false && foundEngineering != false && foundSurvey)
                        {
                            TemplateSources.Add(Models.worksetTemplateSources.WorkAreaTemplate.ToString());
                            foundWorkArea = true;
                        }
                    }
                }
                else if (tempworkSetTemplate.worksetTemplateSource == Models.worksetTemplateSources.StandardTemplate)
                {
                    if (!foundStandard)
                    {
                        bool foundBridge = false;
                        bool foundCulvert = false;
                        bool foundWall = false;
                        bool foundEngineering = false;
                        bool foundSurvey = false;

                        // The standard source is checked against the children of the Standards
                        // folder, found again by path because no id from the search is kept here.
                        int worksettemplatesstandardid = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + @"Standards\WorkSetTemplates");
                        int standardchildcount = PWWrappers.aaApi_SelectChildProjects(worksettemplatesstandardid);

                        for (int i = 0; i <= standardchildcount - 1; i++)
                        {
                            string subprojectname = PWWrappers.aaApi_GetProjectStringProperty(12, i);
                            if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Bridge".ToUpper())
                            {
                                foundBridge = true;
                            }
                            else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Culvert".ToUpper())
                            {
                                foundCulvert = true;
                            }
                            else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Wall".ToUpper())
                            {
                                foundWall = true;
                            }
                            else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Engineering".ToUpper())
                            {
                                foundEngineering = true;
                            }
                            else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Survey".ToUpper())
                            {
                                foundSurvey = true;
                            }
                        }

                        // Once added, foundStandard stops the remaining StandardTemplate entries
                        // from repeating the check.
                        if (foundBridge && foundCulvert != false && foundWall != false && foundEngineering != false && foundSurvey)
                        {
                            TemplateSources.Add(Models.worksetTemplateSources.StandardTemplate.ToString());
                            foundStandard = true;
                        }
                    }
                }
            }

            // This runs when no source qualified, including when no template was accepted at all.
            // It checks the Standards folder once more, so StandardTemplate can still be offered
            // even if the method returns false.
            if(TemplateSources.Count < 1)
            {
                bool foundBridge = false;
                bool foundCulvert = false;
                bool foundWall = false;
                bool foundEngineering = false;
                bool foundSurvey = false;

                int worksettemplatesstandardid = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + @"Standards\WorkSetTemplates");
                int standardchildcount = PWWrappers.aaApi_SelectChildProjects(worksettemplatesstandardid);

                for (int i = 0; i <= standardchildcount - 1; i++)
                {
                    string subprojectname = PWWrappers.aaApi_GetProjectStringProperty(12, i);
                    if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Bridge".ToUpper())
                    {
                        foundBridge = true;
                    }
                    else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Culvert".ToUpper())
                    {
                        foundCulvert = true;
                    }
                    else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Wall".ToUpper())
                    {
                        foundWall = true;
                    }
                    else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Engineering".ToUpper())
                    {
                        foundEngineering = true;
                    }
                    else if (subprojectname.ToUpper() == "SOLRIMEX_SubTemplate_Survey".ToUpper())
                    {
                        foundSurvey = true;
                    }
                }

                // Same five-folder rule. If it fails, TemplateSources stays empty.
                if (foundBridge && foundCulvert != false && foundWall != false && foundEngineering != false && foundSurvey)
                {
                    TemplateSources.Add(Models.worksetTemplateSources.StandardTemplate.ToString());
                }
            }

            // Resets the selection to the first entry even when TemplateSources is empty, so any
            // earlier selection does not carry over to the rebuilt list.
            selectedworkSetTemplateSourceIndex = 0;

            // The return value depends only on accepted templates. TemplateSources may still hold
            // StandardTemplate from the fallback when this returns false.
            if (newworkSetTemplates.Count > 0)
            {
                return true;
            } else{
                return false;
            }
        }

        /// <summary>
        /// Disk-based counterpart of findPWWorkSets. It uses the same local-then-Standards order,
        /// the same display string and the same return rule, checks paths with Directory calls, and
        /// never produces WorkAreaTemplate entries.
        /// </summary>
        public bool findNonPWWorkSets(string workspaceDir)
        {
            ObservableCollection<Models.WorkSetTemplate> newworkSetTemplates = new ObservableCollection<Models.WorkSetTemplate>();

            try
            {
                List<Models.WorkSetTemplate> tempdeliveredTemplates = new List<Models.WorkSetTemplate>();

                // As in the server version, IncludeDeliveredWorkSetTemplates adds standard
                // templates next to local ones. Otherwise only an empty or failed local stage
                // turns this true.
                bool useTemplateDir = false;
                if (GlobalVars.IncludeDeliveredWorkSetTemplates)
                {
                    useTemplateDir = true;
                }

                if (GlobalVars.UseLocalFolderForWorkSetTemplates)
                {
                    // A missing local folder falls to the else below and forces the Standards
                    // search.
                    if (Directory.Exists(workspaceDir + @"Local\WorksetTemplates"))
                    {
                        //get cfg files in the folder
                        bool templocalworksetfound = false;
                        // This lists only top-level .cfg files in the folder. Subfolders are never
                        // searched for further cfg files.
                        string[] localcfgs = Directory.GetFiles(workspaceDir + @"Local\WorksetTemplates", "*.cfg", SearchOption.TopDirectoryOnly);

                        // Remove(Length - 4, 4) strips the last four characters, so
                        // ...\WorksetTemplates\Road.cfg becomes ...\WorksetTemplates\Road. A
                        // folder with that name must exist beside the file.
                        foreach (string localcfg in localcfgs)
                        {

                            // remove the cfg extension
                            if (Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4)))
                            {
                                // tempvalidfolder turns true when any required subfolder is
                                // missing, and the template is kept only if it stays false. Eight
                                // paths are checked: 300-Survey, 300-Survey\SurveyData\Reports,
                                // 400-Engineering, and 990-WorkSetStandards with GCS, Plotdrv,
                                // Seed and Template Library.
                                bool tempvalidfolder = false;

                                // see if its a valid workarea
                                //check for required subfolders
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\300-Survey"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\300-Survey\SurveyData\Reports"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\400-Engineering"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\990-WorkSetStandards"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\990-WorkSetStandards\GCS"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\990-WorkSetStandards\Plotdrv"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\990-WorkSetStandards\Seed"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\990-WorkSetStandards\Template Library"))
                                {
                                    tempvalidfolder = true;
                                }

                                if(!tempvalidfolder)
                                {
                                    // Disk templates have no server objects, so every id field is
                                    // -1. folderName is the cfg base name (Road) and cfgName the
                                    // file name with extension (Road.cfg).
                                    Models.WorkSetTemplate worksetTemplate = new Models.WorkSetTemplate
                                    {
                                        sourcefolderFullPath = workspaceDir + @"Local\WorksetTemplates",
                                        folderName = Path.GetFileNameWithoutExtension(localcfg),
                                        folderID = -1,
                                        cfgName = Path.GetFileName(localcfg),
                                        cfgID = -1,
                                        worksetTemplateSource = Models.worksetTemplateSources.LocalTemplate,
                                        sourcefolderID = -1,
                                        isvalid = true
                                    };

                                    // Same display form as the server version, for example Road
                                    // (LocalTemplate).
                                    worksetTemplate.displaystring = worksetTemplate.folderName + " (" + worksetTemplate.worksetTemplateSource.ToString() + ")";

                                    newworkSetTemplates.Add(worksetTemplate);

                                    templocalworksetfound = true;
                                }
                            }
                        }

                        // No local cfg passed the folder checks, so the Standards folder is
                        // searched as the fallback.
                        if (!templocalworksetfound)
                        {
                            useTemplateDir = true;
                        }
                    } else
                    {
                        useTemplateDir = true;
                    }
                }

                // Catches the remaining case: with the local option off, nothing was added, so the
                // Standards folder is searched. When local templates were accepted, this does
                // nothing.
                if(newworkSetTemplates.Count < 1)
                {
                    useTemplateDir = true;
                }

                if (useTemplateDir)
                {
                    // A missing Standards folder leaves the list as it is. When the list is still
                    // empty, the method returns false.
                    if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates"))
                    {
                        //get cfg files in the folder
                        string[] localcfgs = Directory.GetFiles(workspaceDir + @"Standards\WorksetTemplates", "*.cfg", SearchOption.TopDirectoryOnly);

                        // Same base-name folder test and eight subfolder checks as the local
                        // stage, here against files under Standards\WorksetTemplates.
                        foreach (string localcfg in localcfgs)
                        {

                            // remove the cfg extension
                            if (Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4)))
                            {
                                bool tempvalidfolder = false;

                                // see if its a valid workarea
                                //check for required subfolders
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\300-Survey"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\300-Survey\SurveyData\Reports"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\400-Engineering"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\990-WorkSetStandards"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\990-WorkSetStandards\GCS"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\990-WorkSetStandards\Plotdrv"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\990-WorkSetStandards\Seed"))
                                {
                                    tempvalidfolder = true;
                                }
                                if (!Directory.Exists(localcfg.Remove(localcfg.Length - 4, 4) + @"\990-WorkSetStandards\Template Library"))
                                {
                                    tempvalidfolder = true;
                                }

                                if (!tempvalidfolder)
                                {
                                    // Accepted standard templates carry the Standards folder as
                                    // their source and -1 for every id, like the local ones.
                                    Models.WorkSetTemplate worksetTemplate = new Models.WorkSetTemplate
                                    {
                                        sourcefolderFullPath = workspaceDir + @"Standards\WorksetTemplates",
                                        folderName = Path.GetFileNameWithoutExtension(localcfg),
                                        folderID = -1,
                                        cfgName = Path.GetFileName(localcfg),
                                        cfgID = -1,
                                        worksetTemplateSource = Models.worksetTemplateSources.StandardTemplate,
                                        sourcefolderID = -1,
                                        isvalid = true
                                    };

                                    worksetTemplate.displaystring = worksetTemplate.folderName + " (" + worksetTemplate.worksetTemplateSource.ToString() + ")";

                                    newworkSetTemplates.Add(worksetTemplate);
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Same error report as the server version. Templates accepted before the exception
                // are still published below.
                updateProgressBar(0, "", Models.LogTypes.Error, "Failed to search for WorkSet templates \n" + ex.Message, System.Windows.Media.Colors.Red);
            }

            // Published even after a logged exception, so a partial list can replace the
            // previous one.
            this.workSetTemplates = newworkSetTemplates;

            // set up the template sources for a project  //
            bool foundLocal = false;
            // No work-area flag is needed here, because this path never creates WorkAreaTemplate
            // entries.
            bool foundStandard = false;

            // Rebuilt from scratch. A source appears only after one of its templates is met in
            // workSetTemplates, apart from the fallback below.
            TemplateSources.Clear();
            foreach (Models.WorkSetTemplate tempworkSetTemplate in workSetTemplates)
            {
                if (tempworkSetTemplate.worksetTemplateSource == Models.worksetTemplateSources.LocalTemplate)
                {

                    if (!foundLocal)
                    {
                        bool foundBridge = false;
                        bool foundCulvert = false;
                        bool foundWall = false;
                        bool foundEngineering = false;
                        bool foundSurvey = false;

                        // All five SOLRIMEX_SubTemplate_* folders must sit directly inside the
                        // source's WorksetTemplates folder for that source to be listed.
                        if (Directory.Exists(workspaceDir + @"Local\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Survey"))
                        {
                            foundSurvey = true;
                        }
                        if (Directory.Exists(workspaceDir + @"Local\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Engineering"))
                        {
                            foundEngineering = true;
                        }
                        if (Directory.Exists(workspaceDir + @"Local\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Bridge"))
                        {
                            foundBridge = true;
                        }
                        if (Directory.Exists(workspaceDir + @"Local\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Culvert"))
                        {
                            foundCulvert = true;
                        }
                        if (Directory.Exists(workspaceDir + @"Local\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Wall"))
                        {
                            foundWall = true;
                        }
                        
                        // All five folders must exist as direct children of the source's
                        // WorksetTemplates folder. The order of the existence checks above does
                        // not affect the result.
                        if (foundBridge && foundCulvert != false && foundWall != false && foundEngineering != false && foundSurvey)
                        {
                            TemplateSources.Add(Models.worksetTemplateSources.LocalTemplate.ToString());
                            foundLocal = true;
                        }
                    }
                }
                else if (tempworkSetTemplate.worksetTemplateSource == Models.worksetTemplateSources.StandardTemplate)
                {
                    if (!foundStandard)
                    {
                        bool foundBridge = false;
                        bool foundCulvert = false;
                        bool foundWall = false;
                        bool foundEngineering = false;
                        bool foundSurvey = false;

                        // Same five-folder rule, checked under the Standards folder for the first
                        // StandardTemplate entry only.
                        if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Survey"))
                        {
                             foundSurvey = true;
                        }
                        if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Engineering"))
                        {
                            foundEngineering = true;
                        }
                        if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Bridge"))
                        {
                            foundBridge = true;
                        }
                        if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Culvert"))
                        {
                            foundCulvert = true;
                        }
                        if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Wall"))
                        {
                            foundWall = true;
                        }

                        if (foundBridge && foundCulvert != false && foundWall != false && foundEngineering != false && foundSurvey)
                        {
                            TemplateSources.Add(Models.worksetTemplateSources.StandardTemplate.ToString());
                            foundStandard = true;
                        }
                    }
                }
            }

            // When no source qualified, including when no template was accepted, the Standards
            // folder is checked directly, so StandardTemplate can still be listed.
            if (TemplateSources.Count < 1)
            {
                bool foundBridge = false;
                bool foundCulvert = false;
                bool foundWall = false;
                bool foundEngineering = false;
                bool foundSurvey = false;

                if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Survey"))
                {
                    foundSurvey = true;
                }
                if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Engineering"))
                {
                    foundEngineering = true;
                }
                if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Bridge"))
                {
                    foundBridge = true;
                }
                if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Culvert"))
                {
                    foundCulvert = true;
                }
                if (Directory.Exists(workspaceDir + @"Standards\WorksetTemplates\" + "SOLRIMEX_SubTemplate_Wall"))
                {
                    foundWall = true;
                }
                // If any of the five folders is missing, TemplateSources stays empty.
                if (foundBridge && foundCulvert != false && foundWall != false && foundEngineering != false && foundSurvey)
                {
                    TemplateSources.Add(Models.worksetTemplateSources.StandardTemplate.ToString());
                }
            }

            // Resets the selection to the first source on every search, even when the list is
            // empty.
            selectedworkSetTemplateSourceIndex = 0;

            // True only when at least one template passed the folder checks in either stage.
            if (newworkSetTemplates.Count > 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }

}

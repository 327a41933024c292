/*
 * Validates a workspace folder and lets the user pick one, either in ProjectWise, through the
 * PWWrappers calls, or on the local file system, depending on isProjectWise. selectWorkSpace
 * stores the chosen path in workSpaceLocation with exactly one trailing backslash.
 * isWorkSpaceLocationValid relies on that backslash, because it builds every sub-path by appending
 * "Standards..." directly to the path. Validation sorts its findings into two kinds. Required seed
 * files decide the boolean result and the message. Optional IntlFt and SurvFt files only set
 * allowIntlFtOpt and allowSurvFtOpt. Both branches also rebuild the SurvFtGCSs and IntlFtGCSs
 * lists from the seed file names.
 */
namespace VelveZo.ViewModels
{
    using FolderSelect;
    using Models;
    using ODOTPWWrappers;
    using SimpleImpersonation;
    using System;
    using System.ComponentModel;
    using System.IO;
    using System.Text;
    using System.Windows.Media;

    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Check if Workspace folder is valid
        /// </summary>
        /// <param name="workspaceDir">Path of workspace folder</param>
        /// <param name="resultLog">Log with results, missing files etc..</param>
        public bool isWorkSpaceLocationValid(string workspaceDir, out Logger resultLog)
        {
            // Only the empty string is rejected here. A null path passes this test; in the
            // file-system branch, Directory.Exists(null) then returns false and the "does not
            // exist" error is produced.
            if (workspaceDir == "")
            {
                string msg = "WorkSpace Location not specified!";
                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                return false;
            }

            // The two branches check the same set of required files. The ProjectWise branch looks
            // them up as documents in folders, and the other branch uses File.Exists on disk
            // paths.
            if(isProjectWise == true)
            {
                try
                {
                    int resultProjectID = -1;
                    // The lookup returns -1 when the folder path is not found. The sub-paths below
                    // are plain concatenations, so a trailing backslash is expected: "Proj\\WS\\"
                    // + "Standards" gives "Proj\\WS\\Standards", while "Proj\\WS" would give
                    // "Proj\\WSStandards" and fail.
                    resultProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir);                    
                    if(resultProjectID == -1)
                    {
                        string msg = "Selected WorkSpace Location does not exist!";
                        resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                        return false;
                    }

                    resultProjectID = -1;
                    // A missing Standards folder ends validation at once, before any file check.
                    // Every later lookup is below this folder.
                    resultProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + "Standards");
                    if (resultProjectID == -1)
                    {
                        string msg = "WorkSpace Location is invalid, it does not contain a folder name Standards!";
                        resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                        return false;
                    }
                  

                    // Required files add an entry to missingFiles and set anyFileMissing, and
                    // either one makes the method return false. The optional files below only set
                    // the flags that follow. They never fail validation.
                    bool anyFileMissing = false;
                    string missingFiles = "";

                    // A single scratch flag is reset to false before each scan and read right
                    // after it. Scans must therefore not be interleaved.
                    bool isFoundFt = false;

                    // Each of these flags starts false and is set to true when its folder or file
                    // is absent, so true means not found. Any true IntlFt flag turns
                    // allowIntlFtOpt off, and any true SurvFt flag turns allowSurvFtOpt off.
                    bool isConfigIntlFtCogFound = false;
                    bool isSeedIntlSheetsFound = false;
                    bool isSeedSurvFtSheetsFound = false;
                    bool isSeedIntlFilesFound = false;
                    bool isSeedSurvFtFilesFound = false;
                    bool isSeedIntlDTYFound = false;
                    bool isSeedSurvFtDTYFound = false;

                    resultProjectID = -1;
                    // The config folder holds only the optional IntlFt switch file. A missing
                    // folder therefore sets the IntlFt flag and adds nothing to missingFiles.
                    resultProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + "Standards\\config");
                    if (resultProjectID == -1)
                    {
                        isConfigIntlFtCogFound = true;
                    }
                    else
                    {
                        // The count comes from selecting this folder's documents. The string reads
                        // by index that follow take their values from that selection, so each
                        // folder's scans stay between its own select call and the next folder's.
                        int resultCount = PWWrappers.aaApi_SelectDocumentsByProjectId(resultProjectID);
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                // Both sides are upper-cased, which makes the match
                                // case-insensitive. The first match breaks out of the loop. A
                                // count of zero or less skips the loop, and the file counts as not
                                // found.
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "OHDOTCEv02_ConfigSwitch_IntlFt.cfg".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        // A missing IntlFt config file only disables the IntlFt option. The
                        // workspace still validates.
                        if (isFoundFt == false)
                        {
                            isConfigIntlFtCogFound = true;
                        }
                    }

                    resultProjectID = -1;
                    // The Pltcfg seed is required. A missing folder and a missing file add the
                    // same entry, so the message reads the same in both cases.
                    resultProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + "Standards\\Pltcfg");
                    if (resultProjectID == -1)
                    {
                        missingFiles += "..\\Standards\\Pltcfg\\SOLRIMEX_Seed.pset, ";
                        anyFileMissing = true;
                    }
                    else
                    {
                        // This is the same select-then-scan pattern as the config folder, with one
                        // file to match.
                        int resultCount = PWWrappers.aaApi_SelectDocumentsByProjectId(resultProjectID);
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_Seed.pset".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            missingFiles += "..\\Standards\\Pltcfg\\SOLRIMEX_Seed.pset, ";
                            anyFileMissing = true;
                        }
                    }

                    resultProjectID = -1;
                    // The template library is required and follows the same pattern: a missing
                    // folder or a missing file adds the .itl entry.
                    resultProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + "Standards\\Template Library");
                    if (resultProjectID == -1)
                    {
                        missingFiles += "..\\Standards\\Template Library\\SOLRIMEX_Templates.itl, ";
                        anyFileMissing = true;
                    }
                    else
                    {
                        int resultCount = PWWrappers.aaApi_SelectDocumentsByProjectId(resultProjectID);
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_Templates.itl".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            missingFiles += "..\\Standards\\Template Library\\SOLRIMEX_Templates.itl, ";
                            anyFileMissing = true;
                        }
                    }

                    resultProjectID = -1;
                    // The DTY folder holds one required file, seed.dty, and two optional ones. If
                    // the folder is absent, seed.dty is reported and both the IntlFt and SurvFt
                    // options are disabled.
                    resultProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + "Standards\\Seed\\DTY");
                    if (resultProjectID == -1)
                    {
                        missingFiles += "..\\Standards\\Seed\\DTY\\seed.dty, ";
                        anyFileMissing = true;
                        isSeedIntlDTYFound = true;
                        isSeedSurvFtDTYFound = true;
                    }
                    else
                    {
                        // One selection serves all three scans in this folder. resultCount and the
                        // indexes stay valid because no other select call happens in between.
                        int resultCount = PWWrappers.aaApi_SelectDocumentsByProjectId(resultProjectID);
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "seed.dty".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            missingFiles += "..\\Standards\\Seed\\DTY\\seed.dty, ";
                            anyFileMissing = true;
                        }

                        // This rescans the same selection for the SurvFt .dty. Finding it or not
                        // affects only the SurvFt option.
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_LDP_SurvFt.dty".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            isSeedSurvFtDTYFound = true;
                        }

                        // This rescans the same selection for the IntlFt .dty. Its absence
                        // disables only the IntlFt option.
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_LDP_IntlFt.dty".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }
                            }
                        }

                        if (isFoundFt == false)
                        {
                            isSeedIntlDTYFound = true;
                        }
                    }


                    resultProjectID = -1;
                    // The Sheets folder has two required seeds and two optional IntlFt seeds. No
                    // SurvFt sheet is looked up inside the folder, so isSeedSurvFtSheetsFound
                    // becomes true only when the whole folder is missing.
                    resultProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + "Standards\\Seed\\Sheets");
                    if (resultProjectID == -1)
                    {
                        missingFiles += "..\\Standards\\Seed\\Sheets\\SOLRIMEX_DrawingSeed2d.dgn, ";
                        missingFiles += "..\\Standards\\Seed\\Sheets\\SOLRIMEX_SheetSeed2d.dgn, ";
                        anyFileMissing = true;
                        isSeedIntlSheetsFound = true;
                        isSeedSurvFtSheetsFound = true;
                    }
                    else
                    {
                        int resultCount = PWWrappers.aaApi_SelectDocumentsByProjectId(resultProjectID);
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_DrawingSeed2d.dgn".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            missingFiles += "..\\Standards\\Seed\\Sheets\\SOLRIMEX_DrawingSeed2d.dgn, ";
                            anyFileMissing = true;
                        }

                        // This is the second required sheet seed. It is checked against the same
                        // selection as the drawing seed above.
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_SheetSeed2d.dgn".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            missingFiles += "..\\Standards\\Seed\\Sheets\\SOLRIMEX_SheetSeed2d.dgn, ";
                            anyFileMissing = true;
                        }

                        // The two IntlFt sheet seeds share one flag, so the absence of either one
                        // disables the IntlFt option.
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_DrawingSeed2d_IntlFt.dgn".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            isSeedIntlSheetsFound = true;
                        }

                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_SheetSeed2d_IntlFt.dgn".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            isSeedIntlSheetsFound = true;
                        }
                    }

                    resultProjectID = -1;
                    // The Seed folder has the two required 2d/3d seeds and their IntlFt variants.
                    // As with Sheets, the SurvFt flag is set here only when the folder itself is
                    // missing.
                    resultProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + "Standards\\Seed");
                    if (resultProjectID == -1)
                    {
                        missingFiles += "..\\Standards\\Seed\\SOLRIMEX_Seed2d.dgn, ";
                        missingFiles += "..\\Standards\\Seed\\SOLRIMEX_Seed3d.dgn, ";
                        anyFileMissing = true;
                        isSeedIntlFilesFound = true;
                        isSeedSurvFtFilesFound = true;
                    }
                    else
                    {
                        int resultCount = PWWrappers.aaApi_SelectDocumentsByProjectId(resultProjectID);
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_Seed2d.dgn".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            missingFiles += "..\\Standards\\Seed\\SOLRIMEX_Seed2d.dgn, ";
                            anyFileMissing = true;
                        }

                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_Seed3d.dgn".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            missingFiles += "..\\Standards\\Seed\\SOLRIMEX_Seed3d.dgn, ";
                            anyFileMissing = true;
                        }

                        // The IntlFt 2d and 3d seeds share isSeedIntlFilesFound, so either one
                        // missing is enough to disable the IntlFt option.
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_Seed2d_IntlFt.dgn".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            isSeedIntlFilesFound = true;
                        }

                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "SOLRIMEX_Seed3d_IntlFt.dgn".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }

                            }
                        }

                        if (isFoundFt == false)
                        {
                            isSeedIntlFilesFound = true;
                        }


                        // The lists are cleared only in this branch, where the Seed folder exists.
                        // When the folder is missing, the GCS lists keep whatever an earlier call
                        // put in them.
                        this.SurvFtGCSs.Clear();
                        this.IntlFtGCSs.Clear();

                        //LOAD GCS
                        if (resultCount > 0)
                        {
                            // The GCS lists are built from the same Seed folder selection. Only
                            // names containing "SEED2D" count, and they are sorted first by the
                            // "_INTLFT" suffix, then by "_SURVFT", then as unsuffixed.
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper().Contains("SEED2D"))
                                {
                                    if (fileName.ToUpper().Contains("_INTLFT"))
                                    {
                                        if (fileName.ToUpper() == "SOLRIMEX_SEED2D_INTLFT.DGN")
                                        {
                                            // Inserting at index 0 puts "No GCS" first, whatever
                                            // the order in which the documents come back.
                                            IntlFtGCSs.Insert(0, "No GCS");
                                        }
                                        else
                                        {
                                            // The GCS name is the upper-cased file name with the
                                            // prefix and extension removed. For example,
                                            // SOLRIMEX_Seed2d_ZoneA_IntlFt.dgn gives
                                            // "ZONEA_INTLFT". The suffix is kept, and Replace
                                            // removes every occurrence, not just the first.
                                            string gcs = fileName.ToUpper().Replace("SOLRIMEX_Seed2d_".ToUpper(), "");
                                            gcs = gcs.ToUpper().Replace(".DGN".ToUpper(), "");
                                            IntlFtGCSs.Add(gcs);
                                        }
                                    }
                                    else
                                    {
                                        if (fileName.ToUpper().Contains("_SURVFT"))
                                        {
                                            // The plain SurvFt seed is skipped rather than listed.
                                            // The unsuffixed SOLRIMEX_Seed2d.dgn further down
                                            // supplies the SurvFt "No GCS" entry.
                                            if (fileName.ToUpper() != "SOLRIMEX_SEED2D_SURVFT.DGN")
                                            {
                                                // The stripping here matches the IntlFt case, so the
                                                // "_SURVFT" suffix stays part of the GCS name.
                                                string gcs = fileName.ToUpper().Replace("SOLRIMEX_Seed2d_".ToUpper(), "");
                                                gcs = gcs.ToUpper().Replace(".DGN".ToUpper(), "");
                                                SurvFtGCSs.Add(gcs);
                                            }
                                        }
                                        else
                                        {
                                            // The unsuffixed SOLRIMEX_Seed2d.dgn is the SurvFt "No
                                            // GCS" choice.
                                            if (fileName.ToUpper() == "SOLRIMEX_SEED2D.DGN")
                                            {
                                                SurvFtGCSs.Insert(0, "No GCS");
                                            }
                                            else
                                            {
                                                // A name without the prefix passes through Replace
                                                // unchanged apart from case. For example,
                                                // OTHER_Seed2d.dgn gives "OTHER_SEED2D".
                                                string gcs = fileName.ToUpper().Replace("SOLRIMEX_Seed2d_".ToUpper(), "");
                                                gcs = gcs.ToUpper().Replace(".DGN".ToUpper(), "");
                                                // Math.Min(1, Count) puts the entry at index 0 when
                                                // the list is empty and at index 1 otherwise, so it
                                                // goes just behind the first entry. Traced with B,
                                                // C, D and then the plain seed: [B], [B,C], [B,D,C],
                                                // then [No GCS,B,D,C]. Later names therefore appear
                                                // ahead of earlier ones after the first slot.
                                                SurvFtGCSs.Insert(Math.Min(1, SurvFtGCSs.Count), gcs);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        // GCSs is pointed at one of the two lists according to isSurvFt. This
                        // happens only when the Seed folder was found.
                        if (isSurvFt)
                        {
                            GCSs = SurvFtGCSs;
                        }
                        else
                        {
                            GCSs = IntlFtGCSs;
                        }

                    }


                    resultProjectID = -1;
                    // The survey master workbook is required, and it follows the same
                    // missing-folder and missing-file handling as the other required files.
                    resultProjectID = PWWrappers.aaApi_GetProjectIdByNamePath(workspaceDir + "Standards\\Survey Files");
                    if (resultProjectID == -1)
                    {
                        missingFiles += "..\\Standards\\Survey Files\\XXXXXX_SurveyMaster.xlsm, ";
                        anyFileMissing = true;
                    }
                    else
                    {
                        int resultCount = PWWrappers.aaApi_SelectDocumentsByProjectId(resultProjectID);
                        isFoundFt = false;
                        if (resultCount > 0)
                        {
                            for (int i = 0; i <= resultCount - 1; i++)
                            {
                                string fileName = PWWrappers.aaApi_GetDocumentStringProperty(21, i);
                                if (fileName.ToUpper() == "XXXXXX_SurveyMaster.xlsm".ToUpper())
                                {
                                    isFoundFt = true;
                                    break;
                                }
                            }
                        }
                        if (isFoundFt == false)
                        {
                            missingFiles += "..\\Standards\\Survey Files\\XXXXXX_SurveyMaster.xlsm, ";
                            anyFileMissing = true;
                        }


                    }

                    bool isWorkSetFound = false;

                    // The work set check is a separate call. A false result adds a plain sentence
                    // to missingFiles rather than a path, and it fails validation like a missing
                    // file.
                    isWorkSetFound = findPWWorkSets(workspaceDir);

                    if (isWorkSetFound == false)
                    {
                        missingFiles += "Couldn't find WorkSetTemplates or WorkSetTemplates have invalid structure, ";
                        anyFileMissing = true;
                    }


                    // The non-short-circuit | evaluates all four flags, which gives the same
                    // result as ||. For example, if only SOLRIMEX_LDP_IntlFt.dty is absent,
                    // isSeedIntlDTYFound is true and the IntlFt option is turned off, while the
                    // method can still return true.
                    if (isConfigIntlFtCogFound | isSeedIntlSheetsFound | isSeedIntlFilesFound | isSeedIntlDTYFound)
                    {
                        allowIntlFtOpt = false;
                    }
                    else
                    {
                        allowIntlFtOpt = true;
                    }

                    // SurvFt depends on three flags. Two of them are set only when a whole folder
                    // is missing, and the third also when SOLRIMEX_LDP_SurvFt.dty is absent.
                    if (isSeedSurvFtSheetsFound | isSeedSurvFtFilesFound | isSeedSurvFtDTYFound)
                    {
                        allowSurvFtOpt = false;
                    }
                    else
                    {
                        allowSurvFtOpt = true;
                    }

                    if (anyFileMissing == true)
                    {
                        // Every entry ends with ", ", so cutting the last two characters removes
                        // the trailing separator. For example, "..\\A, ..\\B, " becomes "..\\A,
                        // ..\\B". The cut is reached only when anyFileMissing is true, which
                        // guarantees at least one entry.
                        missingFiles = missingFiles.Substring(0, missingFiles.Length - 2);
                        string msg = "Failed to validate selected WorkSpace Location these seed files could not be found, " + missingFiles;
                        // Missing seed files are logged as a Message with a red brush. Structural
                        // failures use the Error type.
                        resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.Red };
                        return false;
                    }

                    string msg2 = "Selected WorkSpace location validated!";
                    // On success a white Message log is still returned, so callers always receive
                    // a log from this method.
                    resultLog = new Logger { Type = LogTypes.Message, message = msg2, BrushColor = Brushes.White };
                    return true;

                }
                catch (Exception ex)
                {
                    // Any exception from the ProjectWise calls or the string handling is reported
                    // with its message and gives false. The option flags and GCS lists keep
                    // whatever was set before the throw.
                    string msg = "A problem occured when validating selected WorkSpace location\n" + ex.Message.ToString();
                    resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                    return false;
                }
            }
            else
            {
                try
                {
                    // The file-system branch checks folders first. A missing workspace or
                    // Standards folder returns an Error log before any file check.
                    if (Directory.Exists(workspaceDir))
                    {
                        bool anyFileMissing = false;
                        string missingFiles = "";

                        // Unlike the file checks below, this test adds its own leading backslash.
                        // With the usual trailing-backslash path it produces a doubled separator
                        // before Standards.
                        if (Directory.Exists(workspaceDir + "\\Standards"))
                        {
                            // These eight required files are the same set the ProjectWise branch
                            // checks. Each missing one appends its entry and sets anyFileMissing.
                            if (!File.Exists(workspaceDir + "Standards\\Pltcfg\\SOLRIMEX_Seed.pset"))
                            {
                                missingFiles += "..\\Standards\\Pltcfg\\SOLRIMEX_Seed.pset, ";
                                anyFileMissing = true;
                            }

                            if (!File.Exists(workspaceDir + "Standards\\Template Library\\SOLRIMEX_Templates.itl"))
                            {
                                missingFiles += "..\\Standards\\Template Library\\SOLRIMEX_Templates.itl, ";
                                anyFileMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\Seed\\DTY\\seed.dty"))
                            {
                                missingFiles += "..\\Standards\\Seed\\DTY\\seed.dty, ";
                                anyFileMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\Seed\\Sheets\\SOLRIMEX_DrawingSeed2d.dgn"))
                            {
                                missingFiles += "..\\Standards\\Seed\\Sheets\\SOLRIMEX_DrawingSeed2d.dgn, ";
                                anyFileMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\Seed\\Sheets\\SOLRIMEX_SheetSeed2d.dgn"))
                            {
                                missingFiles += "..\\Standards\\Seed\\Sheets\\SOLRIMEX_SheetSeed2d.dgn, ";
                                anyFileMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\Seed\\SOLRIMEX_Seed2d.dgn"))
                            {
                                missingFiles += "..\\Standards\\Seed\\SOLRIMEX_Seed2d.dgn, ";
                                anyFileMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\Seed\\SOLRIMEX_Seed3d.dgn"))
                            {
                                missingFiles += "..\\Standards\\Seed\\SOLRIMEX_Seed3d.dgn, ";
                                anyFileMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\Survey Files\\XXXXXX_SurveyMaster.xlsm"))
                            {
                                missingFiles += "..\\Standards\\Survey Files\\XXXXXX_SurveyMaster.xlsm, ";
                                anyFileMissing = true;
                            }

                            // One flag covers all six optional IntlFt files in Config, Sheets,
                            // Seed and DTY. Any one of them missing disables the IntlFt option, as
                            // the four separate flags do in the ProjectWise branch.
                            bool isSeedIntlSheetsMissing = false;
                            if (!File.Exists(workspaceDir + "Standards\\Config\\OHDOTCEv02_ConfigSwitch_IntlFt.cfg"))
                            {
                                isSeedIntlSheetsMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\Seed\\Sheets\\SOLRIMEX_DrawingSeed2d_IntlFt.dgn"))
                            {
                                isSeedIntlSheetsMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\Seed\\Sheets\\SOLRIMEX_SheetSeed2d_IntlFt.dgn"))
                            {
                                isSeedIntlSheetsMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\Seed\\SOLRIMEX_Seed2d_IntlFt.dgn"))
                            {
                                isSeedIntlSheetsMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\Seed\\SOLRIMEX_Seed3d_IntlFt.dgn"))
                            {
                                isSeedIntlSheetsMissing = true;
                            }
                            if (!File.Exists(workspaceDir + "Standards\\seed\\DTY\\SOLRIMEX_LDP_IntlFt.dty"))
                            {
                                isSeedIntlSheetsMissing = true;
                            }

                            if (isSeedIntlSheetsMissing)
                            {
                                allowIntlFtOpt = false;
                            }
                            else
                            {
                                allowIntlFtOpt = true;
                            }

                            // Here SurvFt depends on a single file, the SurvFt .dty. In the
                            // ProjectWise branch, a missing Sheets or Seed folder also disables
                            // it.
                            bool isSeedSurvFtSheetsMissing = false;
                            if (!File.Exists(workspaceDir + "Standards\\seed\\DTY\\SOLRIMEX_LDP_SurvFt.dty"))
                            {
                                isSeedSurvFtSheetsMissing = true;
                            }

                            if (isSeedSurvFtSheetsMissing)
                            {
                                allowSurvFtOpt = false;
                            }
                            else
                            {
                                allowSurvFtOpt = true;
                            }

                            //LOAD GCS
                            this.SurvFtGCSs.Clear();
                            // Both lists are cleared every time the Standards folder exists, so
                            // repeated validation does not pile up entries.
                            this.IntlFtGCSs.Clear();

                            // Directory.GetFiles without a search option lists only the top
                            // folder. Files in Seed\\Sheets and Seed\\DTY are therefore not part
                            // of the GCS scan.
                            if (Directory.Exists(workspaceDir + "Standards\\seed"))
                            {
                                foreach (string file in Directory.GetFiles(workspaceDir + "Standards\\seed"))
                                {
                                    // Path.GetFileName removes the directory part, so the
                                    // comparisons below see only names such as
                                    // SOLRIMEX_Seed2d_IntlFt.dgn.
                                    string fileName = Path.GetFileName(file);
                                    if (fileName.ToUpper().Contains("SEED2D"))
                                    {
                                        if (fileName.ToUpper().Contains("_INTLFT"))
                                        {
                                            if (fileName.ToUpper() == "SOLRIMEX_SEED2D_INTLFT.DGN")
                                            {
                                                // Inserting it at index 0 keeps "No GCS" first, whatever
                                                // the enumeration order.
                                                IntlFtGCSs.Insert(0, "No GCS");
                                            }
                                            else
                                            {
                                                // The same prefix and extension stripping is used as
                                                // in the ProjectWise branch, so both branches
                                                // produce identical GCS names for identical files.
                                                string gcs = fileName.ToUpper().Replace("SOLRIMEX_Seed2d_".ToUpper(), "");
                                                gcs = gcs.ToUpper().Replace(".DGN".ToUpper(), "");
                                                IntlFtGCSs.Add(gcs);
                                            }
                                        }
                                        else
                                        {
                                            if (fileName.ToUpper().Contains("_SURVFT"))
                                            {
                                                // The plain SurvFt seed is left out of the list. The
                                                // unsuffixed seed below provides "No GCS" for
                                                // SurvFt.
                                                if (fileName.ToUpper() != "SOLRIMEX_SEED2D_SURVFT.DGN")
                                                {
                                                    string gcs = fileName.ToUpper().Replace("SOLRIMEX_Seed2d_".ToUpper(), "");
                                                    gcs = gcs.ToUpper().Replace(".DGN".ToUpper(), "");
                                                    SurvFtGCSs.Add(gcs);
                                                }
                                            }
                                            else
                                            {
                                                if (fileName.ToUpper() == "SOLRIMEX_SEED2D.DGN")
                                                {
                                                    SurvFtGCSs.Insert(0, "No GCS");
                                                }
                                                else
                                                {
                                                    string gcs = fileName.ToUpper().Replace("SOLRIMEX_Seed2d_".ToUpper(), "");
                                                    gcs = gcs.ToUpper().Replace(".DGN".ToUpper(), "");
                                                    // The Math.Min(1, Count) insert keeps any "No GCS"
                                                    // entry at index 0 and places each new unsuffixed
                                                    // GCS directly behind it.
                                                    SurvFtGCSs.Insert(Math.Min(1, SurvFtGCSs.Count), gcs);
                                                }
                                            }
                                        }
                                    }
                                }
                            }

                            bool isWorkSetFound = false;

                            // This is the file-system counterpart of the ProjectWise work set
                            // check. A false result fails validation with a descriptive entry.
                            isWorkSetFound = findNonPWWorkSets(workspaceDir);

                            if (isWorkSetFound == false)
                            {
                                missingFiles += "Couldn't find WorkSetTemplates or WorkSetTemplates have invalid structure, ";
                                anyFileMissing = true;
                            }

                            if (anyFileMissing == true)
                            {
                                // This is the same trailing ", " removal as in the ProjectWise
                                // branch. It is safe because anyFileMissing implies at least one
                                // entry.
                                missingFiles = missingFiles.Substring(0, missingFiles.Length - 2);
                                string msg = "Failed to validate selected WorkSpace Location these seed files could not be found, " + missingFiles;
                                resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.Red };
                                return false;
                            }

                            string msg2 = "Selected WorkSpace location validated!";
                            resultLog = new Logger { Type = LogTypes.Message, message = msg2, BrushColor = Brushes.White };
                            return true;
                        }
                        else
                        {
                            // Without Standards, no file is checked and the option flags and GCS
                            // lists are left untouched.
                            string msg = "WorkSpace Location is invalid, it does not contain a folder name Standards!";
                            resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                            return false;
                        }
                    }
                    else
                    {
                        // This is also the result for a null path, because Directory.Exists
                        // returns false for it.
                        string msg = "Selected WorkSpace Location does not exist!";
                        resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                        return false;
                    }
                }
                catch (Exception ex)
                {
                    // File system exceptions, such as access errors, become an Error log and a
                    // false result instead of propagating to the caller.
                    string msg = "A problem occured when validating selected WorkSpace location\n" + ex.Message.ToString();
                    resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                    return false;
                }

            }
        }

        /// <summary>
        /// Select WorkSpace Folder
        /// </summary>
        public bool selectWorkSpace(out Logger resultLog, IntPtr hWnd)
        {
            // Any exception in either branch is turned into an Error log. On success resultLog is
            // null, so callers must handle a null log.
            try
            {

                if (isProjectWise)
                {
                    // A ProjectWise selection needs an active login. Without one, an Error is
                    // returned before any ProjectWise call is made.
                    if (isPWLogedIn)
                    {
                        //Set current session
                        PWWrappers.aaApi_SetCurrentSession(currentSesion);

                        // The title text is built in a StringBuilder and passed to the dialog as a
                        // string.
                        StringBuilder strTitleText = new StringBuilder(1024);
                        strTitleText.Append("Select NorleLor's CONNECT WorkSpace Folder");

                        // The stored folder ID is the dialog's starting folder. It is passed by
                        // ref, so it is overwritten with the folder the user picks.
                        int lastSelectedFolderID = getLastSelectedFolderID();

                        // The numeric flag is passed to the dialog exactly as it stands. The
                        // return value is compared against the PWConstants abort and cancel codes.
                        int resultInt = PWWrappers.aaApi_SelectProjectDlg2(IntPtr.Zero, strTitleText.ToString(), null, 268435456u, IntPtr.Zero, ref lastSelectedFolderID);
                        // Abort and cancel give the same white Message log and false, so neither
                        // is reported as an error.
                        if (resultInt == (int)ODOTPWWrappers.PWConstants.IDABORT)
                        {
                            //Failed to select dialog
                            string msg = "WorkSpace Selection Canceled or Failed to execute the operation";
                            resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };
                            return false;
                        }

                        if (resultInt == (int)ODOTPWWrappers.PWConstants.IDCANCEL)
                        {
                            string msg = "WorkSpace Selection Canceled or Failed to execute the operation";
                            resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };
                            return false;
                        }

                        //No error
                        
                        //save for nex time
                        saveLastSelectedFolderID(lastSelectedFolderID);

                        // Get selected folder and project path
                        char separator = '\\';
                        // The buffer capacity of 1024 matches the length argument passed to
                        // aaApi_GetProjectNamePath2.
                        StringBuilder strBuilder = new StringBuilder(1024);
                        // The folder path is built with backslash separators, so it has the same
                        // shape the validator concatenates onto.
                        bool resultGetFolderPath = PWWrappers.aaApi_GetProjectNamePath2(lastSelectedFolderID, false, separator, strBuilder, 1024);

                        if (resultGetFolderPath == true)
                        {
                            // The appended backslash lets isWorkSpaceLocationValid append
                            // "Standards" directly. The selected folder ID was already saved
                            // before the path lookup, even if that lookup fails.
                            workSpaceLocation = (strBuilder.ToString() + "\\");
                            resultLog = null;
                            return true;
                        }
                        else
                        {
                            //Failed to get folder path
                            string PWMsg = PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                            // The ProjectWise error message and error detail are joined with "; "
                            // and added after the explanation.
                            string msg = "Failed to get selected ProjectWise Folder's Path\n" + PWMsg;
                            resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                            return false;
                        }
                    }
                    else
                    {
                        // workSpaceLocation is left unchanged when not logged in.
                        string msg = "Not Logged into ProjectWise, cannot select WorkSpace Location!";
                        resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                        return false;
                    }
                }
                else
                {
                    FolderSelectDialog folderDialog = new FolderSelectDialog
                    {
                        Title = "Select NorleLor's CONNECT WorkSpace Folder",
                    };
                    // A previous selection, if any, becomes the dialog's starting folder.
                    if (workSpaceLocation != null)
                    {
                        folderDialog.InitialDirectory = workSpaceLocation;
                    }

                    // The dialog is shown with IntPtr.Zero as its owner. A false return means the
                    // user closed it without choosing.
                    if (folderDialog.ShowDialog(IntPtr.Zero))
                    {
                        // TrimEnd removes every trailing backslash before one is added back, which
                        // guarantees exactly one. For example, "C:\\WS\\\\" becomes "C:\\WS\\",
                        // and the root "C:\\" stays "C:\\".
                        workSpaceLocation = folderDialog.FileName.TrimEnd(new Char[] { '\\' }) + "\\";
                        resultLog = null;
                        return true;
                    }
                    else
                    {
                        // Cancelling keeps the previous workSpaceLocation and returns a white
                        // Message rather than an Error.
                        string msg = "WorkSpace Selection Canceled";
                        resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the dialogs or ProjectWise calls end up here, and
                // workSpaceLocation may already have been changed if the failure came after the
                // assignment.
                string msg = "A problem occured when selecting a WorkSpace\n" + ex.Message.ToString();
                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                return false;
            }
        }
    }
}

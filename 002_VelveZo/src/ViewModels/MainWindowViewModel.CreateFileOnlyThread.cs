/*
 * Creates a new WorkSet folder and copies only the template's contract folder tree into it, driven
 * by the WorkSpace and WorkSet values bound on the main view model. Setting workSpaceLocation
 * loads and validates the WorkSpace settings, derives the CFG and WorkSet locations, selects a
 * default template and may load existing PIDs. createFileOnlyThread then builds its paths from
 * workSpaceLocation, workSetTemplates[selectedWorkSetIndex] and workSetLocation. The WorkSpace
 * must therefore be chosen, and its templates loaded, before the worker runs.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;
using VelveZo.Globals;
using VelveZo.Models;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region Properties

        private string _workSpaceLocation;
        private ObservableCollection<Models.WorkSetTemplate> _workSetTemplates;
        /// <summary>
        /// Index into workSetTemplates that createFileOnlyThread reads directly, so it must be in
        /// range when the worker runs.
        /// </summary>
        private int _selectedWorkSetIndex;
        private string _workSetLocation;

        /// <summary>
        /// Choosing a WorkSpace reads its settings file, then validates it, which lists its
        /// templates, template sources and coordinate systems; the settings give the CFG and
        /// WorkSet locations.
        /// </summary>
        public string workSpaceLocation
        {
            get { return _workSpaceLocation; }
            set
            {
                _workSpaceLocation = value;
                OnPropertyChanged("workSpaceLocation");

                // One Logger variable is reused, so each result is added to the log in call order.
                Logger log;
                getWorkSpaceSettings(value, out log);
                _log.Add(log);
                // The validation result only colours the border at the end; the remaining steps
                // run even when it is false.
                bool valid = isWorkSpaceLocationValid(value, out log);
                _log.Add(log);

                // The settings' locations, if any, with the trailing backslash the workers append to.
                if (GlobalVars.workSetCFGsLoc != "")
                {
                    workSetCFGsLocation = GlobalVars.workSetCFGsLoc.TrimEnd('\\') + "\\";
                }
                if (GlobalVars.workSetLoc != "")
                {
                    workSetLocation = GlobalVars.workSetLoc.TrimEnd('\\') + "\\";
                }
                // Matches template folder names to the settings' template name without regard to
                // case, so "Default" matches "DEFAULT"; with no match, the first template is
                // selected.
                Models.WorkSetTemplate defaultTemplate = workSetTemplates.FirstOrDefault(x => x.folderName.ToUpper() == GlobalVars.workSetTemplateName.ToUpper());
                selectedWorkSetIndex = defaultTemplate == null ? 0 : workSetTemplates.IndexOf(defaultTemplate);
                // Re-running the units setter points GCSs at the reloaded list and selects its first entry.
                isSurvFt = isSurvFt;

                if (isProjectWise && GlobalVars.isOHDOTDS)
                {
                    List<string> existing;
                    string failure;
                    // On failure the error is logged and create mode is switched off, but
                    // _existingPIDS is still assigned whatever the out parameter returned.
                    if (!getOHDOTPWExistingPIDs(out existing, out failure))
                    {
                        _log.Add(new Logger { Type = LogTypes.Error, message = failure, BrushColor = Brushes.Red });
                        isModeCreate = false;
                    }
                    _existingPIDS = existing;
                }
                workSetBorderBrush = valid ? Brushes.Green : Brushes.Red;
            }
        }

        public ObservableCollection<Models.WorkSetTemplate> workSetTemplates
        {
            get { return _workSetTemplates; }
            set { _workSetTemplates = value; OnPropertyChanged("workSetTemplates"); }
        }

        public int selectedWorkSetIndex
        {
            get { return _selectedWorkSetIndex; }
            set { _selectedWorkSetIndex = value; OnPropertyChanged("selectedWorkSetIndex"); }
        }

        public string workSetLocation
        {
            get { return _workSetLocation; }
            set { _workSetLocation = value; OnPropertyChanged("workSetLocation"); }
        }

        #endregion Properties

        //Copys the contract folders of the template WorkSet to the new WorkSet creation name
        internal void createFileOnlyThread(string e)
        {
            try
            {
                string workSpace = Path.GetFileName(this.workSpaceLocation.TrimEnd(new char[] { Path.DirectorySeparatorChar }));

                updateProgressBar(0, "Copying Template WorkSet Folder Structure", Models.LogTypes.Message);
                string errorFilePath = "";

                //this is the full path to the selected WorkSet template in the standards
                string sourcePath = this.workSpaceLocation + @"Standards\WorkSetTemplates\" + this.workSetTemplates[selectedWorkSetIndex].folderName;
                string destPath = "";

                // Non-PID WorkSets are named by WorkSetName, all others by PID; workSetLocation
                // already ends with a backslash from the workSpaceLocation setter.
                if (isNonPID)
                {
                    destPath = this.workSetLocation + WorkSetName;
                    errorFilePath = WorkSetName;
                }
                else
                {
                    destPath = this.workSetLocation + PID;
                    errorFilePath = PID;
                }

                // An existing folder stops the run, so nothing is merged into a WorkSet that is
                // already there.
                if (Directory.Exists(destPath))
                {
                    updateProgressBar(0, "", Models.LogTypes.Error, $"Could not create WorkSet folder since it already exists", Colors.Red);
                    return;
                }
                else
                {
                    Directory.CreateDirectory(destPath);
                }

                //Create the folder structure
                foreach (string dirPath in Directory.GetDirectories(sourcePath, "*", SearchOption.AllDirectories))
                {
                    //Copy only the contract folders of the WorkSet Template
                    if (dirPath.ToUpper().Contains("600-CONTRACTS"))
                    {
                        // Swaps the template prefix for the destination, e.g.
                        // "...\Bridge\600-Contracts\Plans" becomes
                        // "C:\Sets\12345\600-Contracts\Plans"; CreateDirectory also makes missing
                        // parents, so enumeration order does not matter.
                        string dpath = dirPath.Replace(sourcePath, destPath);
                        Directory.CreateDirectory(dpath);
                    }
                }

                updateProgressBar(0, "", Models.LogTypes.Message, $"Finished copying Template WorkSet folder", Colors.White);
            }
            catch (Exception ex)
            {
                // Any failure is reported through the progress log, and folders already created
                // stay in place.
                updateProgressBar(0, "", Models.LogTypes.Error, $"Unknown error during WorkSet Creation\n{ex.Message.ToString()}", Colors.Red);
            }
        }
    }
}

using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Media;
using Application = System.Windows.Application;
using MessageBox = System.Windows.MessageBox;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        #region Properties

        public string workSpaceLocation { get; set; }

        public ObservableCollection<Models.WorkSetTemplate> workSetTemplates { get; set; }

        public int selectedWorkSetIndex { get; set; }

        public string workSetLocation { get; set; }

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
                        string dpath = dirPath.Replace(sourcePath, destPath);
                        Directory.CreateDirectory(dpath);
                    }
                }

                updateProgressBar(0, "", Models.LogTypes.Message, $"Finished copying Template WorkSet folder", Colors.White);
            }
            catch (Exception ex)
            {
                updateProgressBar(0, "", Models.LogTypes.Error, $"Unknown error during WorkSet Creation\n{ex.Message.ToString()}", Colors.Red);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using ODOTPWWrappers;
using VelveZo.Globals;
using VelveZo.Models;

namespace VelveZo.ViewModels
{
    /// <summary>
    /// The state of the window and the glue that starts the view model, loads what the user
    /// picks, signs in to ProjectWise and runs the workers of the other parts.
    /// </summary>
    public partial class MainWindowViewModel : INotifyPropertyChanged
    {
        private static readonly char[] invalidNameChars = { '\\', '/', ':', '*', '?', '"', '<', '>', '|' };

        public event PropertyChangedEventHandler PropertyChanged;

        #region Backing fields
        private Brush _ProjectBorderBrush;
        private Brush _SurvBorderBrush;
        private Brush _EngBorderBrush;
        private bool _allowIntlFtOpt;
        private bool _allowSurvFtOpt;
        private bool _allowCreate;
        private bool _boolcreateConnectedProject;
        private bool _connectedProjectExists;
        private bool _isIndeterminate;
        private bool _isNonPID;
        private bool _isPIDValid;
        private bool _isSurvFt;
        private bool _isUnitsEnabled;
        private bool _showProgress;
        private Thickness _SurvBorderThickness;
        private Thickness _EngBorderThickness;
        private ObservableCollection<SurveyFolder> _SurveyFolders;
        private ObservableCollection<EngineerFolder> _EngFolders;
        private string _createName;
        private string _PID;
        private string _PIDErrorMsg;
        private string _ProgressText;
        private string _WorkSetName;
        private ObservableCollection<string> _curcounties;
        private ObservableCollection<string> _GCSs;
        private ObservableCollection<string> _IntlFtGCSs;
        private ObservableCollection<string> _SurvFtGCSs;
        private ObservableCollection<DistrictCounty> _DistrictInfo;
        private int _selectedCountyIndex;
        private int _selectedDistrictIndex;
        private int _selectedGCSIndex;

        private bool _isProjectWise;
        private bool _isFileOnly;
        private string _workSetCFGsLocation;
        private string _modPIDLocation;
        private Brush _workSetBorderBrush;
        private Thickness _ProjectBorderThickness;
        private ObservableCollection<string> _TemplateSources;
        private int _selectedworkSetTemplateSourceIndex;
        private ObservableCollection<ConnectPrograms> _InstalledBentleyProducts;
        private int _selectedProgramIndex;
        private ObservableCollection<connectedUser> _connectedUsers;
        private ObservableCollection<External> _externalList;
        #endregion

        /// <summary>
        /// Project folders that already exist in the agency's datasource; a new PID or WorkSet name
        /// must not be one of them.
        /// </summary>
        private List<string> _existingPIDS = new List<string>();

        public bool isPWLogedIn;
        public uint currentSesion;
        public worksetTemplateSources modifiedModeWorkSetTemplateSource = worksetTemplateSources.NotSpecified;

        /// <summary>
        /// The results shown in the window and copied by Copy.
        /// </summary>
        public ObservableCollection<Logger> _log { get; private set; }

        /// <summary>
        /// Created by the window's resources. Every list the window or a worker reads exists from
        /// here on; a new WorkSet starts with the non-deletable 300-Survey and 400-Engineering
        /// folders that every template holds.
        /// </summary>
        public MainWindowViewModel()
        {
            _log = new ObservableCollection<Logger>();
            // Some workers add to the log from their own thread.
            BindingOperations.EnableCollectionSynchronization(_log, _log);
            SurvFtGCSs = new ObservableCollection<string>();
            IntlFtGCSs = new ObservableCollection<string>();
            TemplateSources = new ObservableCollection<string>();
            workSetTemplates = new ObservableCollection<WorkSetTemplate>();
            connectedUsers = new ObservableCollection<connectedUser>();
            externalList = new ObservableCollection<External>();
            SurveyFolders = new ObservableCollection<SurveyFolder> { new SurveyFolder { folderprefix = "300", foldermain = "-Survey" } };
            EngFolders = new ObservableCollection<EngineerFolder> { new EngineerFolder { folderprefix = "400", foldermain = "-Engineering" } };

            workSetBorderBrush = Brushes.White;
            SurvBorderBrush = Brushes.White;
            EngBorderBrush = Brushes.White;
            ProjectBorderBrush = Brushes.White;

            DistrictInfo = GlobalVars.DistrictsInfo;
            selectedDistrictIndex = 0;
            GlobalVars.foundConnectPrograms = GlobalMethods.findConnectInstalls();
            InstalledBentleyProducts = GlobalVars.foundConnectPrograms;
            selectedProgramIndex = 0;

            allowSurvFtOpt = true;
            allowIntlFtOpt = true;
            isUnitsEnabled = true;
            isSurvFt = true;
            isModeCreate = GlobalVars.isModeCreate;
            isProjectWise = GlobalVars.isPW;
        }

        #region Properties
        public bool isProjectWise
        {
            get { return _isProjectWise; }
            set
            {
                _isProjectWise = value;
                OnPropertyChanged("isProjectWise");
                if (value && !isPWLogedIn)
                {
                    PWLogin();
                }
            }
        }

        public string PWDataSourceName
        {
            get { return GlobalVars.PWDataSourceName; }
        }

        public bool isModeCreate
        {
            get { return GlobalVars.isModeCreate; }
            set
            {
                GlobalVars.isModeCreate = value;
                createName = value ? "Create" : "Modify";
                OnPropertyChanged("isModeCreate");
                OnPropertyChanged("showcreateConnectedProjectchkbox");
                OnPropertyChanged("showConnectedProjAlreadyExistsLbl");
                updateAllowCreate();
            }
        }

        /// <summary>
        /// Creates only the 600-Contracts folders of the template (the "Check for File" box).
        /// </summary>
        public bool isFileOnly
        {
            get { return _isFileOnly; }
            set { _isFileOnly = value; OnPropertyChanged("isFileOnly"); }
        }

        public string workSetCFGsLocation
        {
            get { return _workSetCFGsLocation; }
            set { _workSetCFGsLocation = value; OnPropertyChanged("workSetCFGsLocation"); }
        }

        /// <summary>
        /// Green once the chosen WorkSpace (create) or WorkSet (modify) is valid, red when it is
        /// not; the PID border and the Create button follow it.
        /// </summary>
        public Brush workSetBorderBrush
        {
            get { return _workSetBorderBrush; }
            set { _workSetBorderBrush = value; OnPropertyChanged("workSetBorderBrush"); updateAllowCreate(); }
        }

        public Thickness ProjectBorderThickness
        {
            get { return _ProjectBorderThickness; }
            set { _ProjectBorderThickness = value; OnPropertyChanged("ProjectBorderThickness"); }
        }

        public ObservableCollection<string> TemplateSources
        {
            get { return _TemplateSources; }
            set { _TemplateSources = value; OnPropertyChanged("TemplateSources"); }
        }

        public int selectedworkSetTemplateSourceIndex
        {
            get { return _selectedworkSetTemplateSourceIndex; }
            set { _selectedworkSetTemplateSourceIndex = value; OnPropertyChanged("selectedworkSetTemplateSourceIndex"); }
        }

        public ObservableCollection<ConnectPrograms> InstalledBentleyProducts
        {
            get { return _InstalledBentleyProducts; }
            set { _InstalledBentleyProducts = value; OnPropertyChanged("InstalledBentleyProducts"); }
        }

        public int selectedProgramIndex
        {
            get { return _selectedProgramIndex; }
            set { _selectedProgramIndex = value; OnPropertyChanged("selectedProgramIndex"); }
        }

        public ObservableCollection<connectedUser> connectedUsers
        {
            get { return _connectedUsers; }
            set { _connectedUsers = value; OnPropertyChanged("connectedUsers"); }
        }

        /// <summary>
        /// The external members of the WorkSet; any change to the list is shown in
        /// strExternalList.
        /// </summary>
        public ObservableCollection<External> externalList
        {
            get { return _externalList; }
            set
            {
                if (_externalList != null)
                {
                    ((INotifyPropertyChanged)_externalList).PropertyChanged -= curLinks_PropertyChanged;
                }
                _externalList = value;
                ((INotifyPropertyChanged)_externalList).PropertyChanged += curLinks_PropertyChanged;
                OnPropertyChanged("externalList");
                OnPropertyChanged("strExternalList");
            }
        }

        /// <summary>
        /// The names of the external members that stay on the WorkSet, comma separated.
        /// </summary>
        public string strExternalList
        {
            get { return string.Join(", ", externalList.Where(x => x.status != externStatus.Remove).Select(x => x.displayName)); }
        }

        /// <summary>
        /// Choosing the WorkSet to modify loads its survey and engineering folders, its external
        /// members and its template source, and takes its PID or WorkSet name from the folder name.
        /// </summary>
        public string modPIDLocation
        {
            get { return _modPIDLocation; }
            set
            {
                _modPIDLocation = value;
                OnPropertyChanged("modPIDLocation");

                ObservableCollection<SurveyFolder> survFolders;
                ObservableCollection<EngineerFolder> engFolders;
                int worksetFolderID;
                Logger log;
                modifiedModeWorkSetTemplateSource = worksetTemplateSources.NotSpecified;
                bool valid = isModifyPIDLocValid(value, out survFolders, out engFolders, out worksetFolderID, out log);
                _log.Add(log);
                if (valid)
                {
                    SurveyFolders = survFolders;
                    EngFolders = engFolders;
                    if (!isProjectWise)
                    {
                        externalList = new ObservableCollection<External>();
                    }
                    string name = Path.GetFileName(value.TrimEnd('\\'));
                    isNonPID = !name.All(char.IsDigit);
                    if (isNonPID)
                    {
                        WorkSetName = name;
                    }
                    else
                    {
                        PID = name;
                    }
                }
                workSetBorderBrush = valid ? Brushes.Green : Brushes.Red;
                validateSurveyFolders();
                validateEngFolders();
            }
        }
        #endregion

        #region ProjectWise sign-in
        /// <summary>
        /// Signs the user in to ProjectWise and records the session and the datasource, and
        /// whether that is the agency's datasource.
        /// </summary>
        private void PWLogin()
        {
            uint session = 0;
            isPWLogedIn = PWWrappers.aaApi_LoginDlg(IntPtr.Zero, ref session);
            if (isPWLogedIn)
            {
                currentSesion = session;
                var dataSource = new StringBuilder(1024);
                GlobalVars.PWDataSourceName = PWWrappers.aaApi_GetActiveDatasourceName(dataSource, 1024) ? dataSource.ToString() : "";
                GlobalVars.isOHDOTDS = GlobalVars.PWDataSourceName != "" && GlobalVars.PWDataSourceName.ToUpper() == GlobalVars.SOLRIMEXDefaultPWDataSourceName.ToUpper();
                _log.Add(new Logger { Type = LogTypes.Message, message = "Logged into ProjectWise datasource " + GlobalVars.PWDataSourceName, BrushColor = Brushes.White });
            }
            else
            {
                string msg = "Failed to log into ProjectWise\n" + PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                _log.Add(new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red });
            }
            OnPropertyChanged("PWDataSourceName");
        }

        /// <summary>
        /// Logs the agency's admin account in to the user's datasource, with the credentials of the
        /// agency's script file, and keeps that session for the workers. The session is made
        /// once and reused.
        /// </summary>
        public bool silentAdminPWLogin()
        {
            if (GlobalVars.gotSOLRIMEXAdminSession && GlobalVars.isSOLRIMEXAdminPWLogedIn)
            {
                return true;
            }

            string userName;
            string password;
            Logger credentialsLog;
            if (!GlobalMethods.getIxletecScriptCredentials(out userName, out password, out credentialsLog))
            {
                updateProgressBar(0, "", credentialsLog.Type, credentialsLog.message, Colors.Red);
                return false;
            }
            GlobalVars.SOLRIMEXAdminPWUserName = userName;
            GlobalVars.SOLRIMEXAdminPWPassword = password;

            uint session = 0;
            bool loggedIn = PWWrappers.aaApi_Login(GlobalVars.PWDataSourceName, GlobalVars.SOLRIMEXAdminPWUserName, GlobalVars.SOLRIMEXAdminPWPassword, ref session);
            GlobalVars.SOLRIMEXAdminSessionPointer = loggedIn ? session : 0;
            GlobalVars.gotSOLRIMEXAdminSession = loggedIn;
            GlobalVars.isSOLRIMEXAdminPWLogedIn = loggedIn;
            if (!loggedIn)
            {
                string msg = "Failed to log the admin account into ProjectWise\n" + PWWrappers.aaApi_GetLastErrorMessage() + "; " + PWWrappers.aaApi_GetLastErrorDetail();
                updateProgressBar(0, "", LogTypes.Error, msg, Colors.Red);
            }
            return loggedIn;
        }
        #endregion

        #region Validation
        /// <summary>
        /// A PID is a number that is not yet a WorkSet.
        /// </summary>
        public bool ValidatePID(string pid, out string errorMsg, out Logger resultLog)
        {
            if (string.IsNullOrEmpty(pid))
            {
                errorMsg = "PID can't be nothing";
            }
            else if (!pid.All(char.IsDigit))
            {
                errorMsg = "PID can only contain numbers";
            }
            else if (checkPIDDuplicate(pid))
            {
                errorMsg = "PID Already Exists";
            }
            else
            {
                errorMsg = "";
                resultLog = new Logger { Type = LogTypes.Message, message = "PID " + pid + " is valid", BrushColor = Brushes.White };
                return true;
            }
            resultLog = new Logger { Type = LogTypes.Error, message = errorMsg, BrushColor = Brushes.Red };
            return false;
        }

        /// <summary>
        /// True when a WorkSet of that name exists: among the datasource's projects, or as a folder
        /// in the WorkSet location on a file share.
        /// </summary>
        public bool checkPIDDuplicate(string name)
        {
            if (_existingPIDS.Exists(x => x.ToUpper() == name.ToUpper()))
            {
                return true;
            }
            return !isProjectWise && !string.IsNullOrEmpty(workSetLocation) && Directory.Exists(workSetLocation + name);
        }

        private static bool isValidFolderList(IEnumerable<string> names, IEnumerable<string> suffixes)
        {
            var upperNames = names.Select(x => x.ToUpper()).ToList();
            return upperNames.Distinct().Count() == upperNames.Count && !suffixes.Any(x => x.IndexOfAny(invalidNameChars) >= 0);
        }

        /// <summary>
        /// Survey folder names must differ and hold no character a folder name can't.
        /// </summary>
        public void validateSurveyFolders()
        {
            bool valid = isValidFolderList(SurveyFolders.Select(x => x.folderName), SurveyFolders.Select(x => x.foldersuffix));
            SurvBorderBrush = valid ? Brushes.White : Brushes.Red;
            updateAllowCreate();
        }

        /// <summary>
        /// Engineering folder names must differ, and so must the structures of each folder; a new
        /// structure needs a number.
        /// </summary>
        public void validateEngFolders()
        {
            bool valid = isValidFolderList(EngFolders.Select(x => x.folderName), EngFolders.Select(x => x.foldersuffix))
                && EngFolders.All(x => isValidFolderList(x.subfolders.Select(y => y.folderName), x.subfolders.Select(y => y.foldersuffix))
                    && x.subfolders.All(y => !y.allowdelete || y.structnum > 0));
            EngBorderBrush = valid ? Brushes.White : Brushes.Red;
            updateAllowCreate();
        }

        /// <summary>
        /// Structures are checked with their engineering folders.
        /// </summary>
        public void validateStructureFolders()
        {
            validateEngFolders();
        }

        private void updateAllowCreate()
        {
            allowCreate = workSetBorderBrush == Brushes.Green && SurvBorderBrush != Brushes.Red && EngBorderBrush != Brushes.Red
                && (isPIDValid || !isModeCreate);
        }

        private void folder_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "folderName")
            {
                validateSurveyFolders();
                validateEngFolders();
            }
        }
        #endregion

        #region Folders
        /// <summary>
        /// Adds a survey folder numbered after the highest one, for example 301-Survey after
        /// 300-Survey; its suffix is the user's to choose.
        /// </summary>
        public bool addSurvFolder()
        {
            var folder = new SurveyFolder { foldermain = "-Survey" };
            if (!numberNewFolder(folder, SurveyFolders, 300))
            {
                return false;
            }
            SurveyFolders.Add(folder);
            return true;
        }

        /// <summary>
        /// Adds an engineering folder numbered after the highest one, for example 401-Engineering.
        /// </summary>
        public bool addEngFolder()
        {
            var folder = new EngineerFolder { foldermain = "-Engineering" };
            if (!numberNewFolder(folder, EngFolders, 400))
            {
                return false;
            }
            EngFolders.Add(folder);
            return true;
        }

        /// <summary>
        /// Gives a new folder the prefix after the highest of its list, within first to first + 99,
        /// and leaves its suffix, removal and sharing to the user.
        /// </summary>
        private bool numberNewFolder(SurveyFolder folder, IEnumerable<SurveyFolder> folders, int first)
        {
            int next = folders.Select(x => { int n; return int.TryParse(x.folderprefix, out n) ? n : first; }).DefaultIfEmpty(first - 1).Max() + 1;
            if (next > first + 99)
            {
                _log.Add(new Logger { Type = LogTypes.Error, message = "No more " + folder.foldermain.TrimStart('-') + " folders can be added", BrushColor = Brushes.Red });
                return false;
            }
            folder.folderprefix = next.ToString();
            folder.allowdelete = true;
            folder.canChangeSuffix = true;
            folder.canEditAccess = true;
            folder.PropertyChanged += folder_PropertyChanged;
            return true;
        }

        /// <summary>
        /// Adds a bridge to the folder's structures; the user then picks its type and number.
        /// </summary>
        public bool addStructure(EngineerFolder engFolder)
        {
            var structure = new Structure { allowdelete = true, structType = structureTypes.Bridge, folderprefix = "SFN_", selStructurTypeIndex = 0 };
            structure.PropertyChanged += folder_PropertyChanged;
            engFolder.subfolders.Add(structure);
            return true;
        }

        public bool removeCurSurvFolder(SurveyFolder folder)
        {
            return folder.allowdelete && SurveyFolders.Remove(folder);
        }

        public bool removeCurEngFolder(EngineerFolder folder)
        {
            return folder.allowdelete && EngFolders.Remove(folder);
        }

        public bool removeCurStructFolder(EngineerFolder engFolder, Structure structure)
        {
            return structure.allowdelete && engFolder.subfolders.Remove(structure);
        }

        /// <summary>
        /// Lets the user choose the external member a survey or engineering folder is shared with,
        /// and the members' access to it; the chosen member is kept on the folder.
        /// </summary>
        public bool SharedAccessDialog(object folder)
        {
            Logger log;
            bool sentGA;
            External member = openSharedAccessFolderView(folder, out log, out sentGA);
            _log.Add(log);
            if (member == null)
            {
                return false;
            }
            ((SurveyFolder)folder).selMember = member;
            return true;
        }
        #endregion

        #region ProjectWise access
        /// <summary>
        /// The user lists on the folder's access control list, with their access to it.
        /// </summary>
        public List<External> getexternalsfromProj(int folderId)
        {
            var externals = new List<External>();
            IntPtr buffer = PWWrappers.aaApi_SelectAccessControlDataBuffer(16, (int)PWConstants.AcObjectType.Project, folderId);
            int count = PWWrappers.aaApi_DmsDataBufferGetCount(buffer);
            for (int i = 0; i < count; i++)
            {
                int memberId = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)PWConstants.PWAccessControlProperty.MemberID, i);
                int memberType = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)PWConstants.PWAccessControlProperty.MemberType, i);
                int accessMask = PWWrappers.aaApi_DmsDataBufferGetNumericProperty(buffer, (int)PWConstants.PWAccessControlProperty.AccessMask, i);
                // A list with entries for several workflow states is listed once. Selecting it
                // makes its name readable at index 0.
                if (memberType == (int)PWConstants.MemberType.UserList && !externals.Exists(x => x.memberID == memberId) && PWWrappers.aaApi_SelectUserList(memberId) > 0)
                {
                    string name = PWWrappers.aaApi_GetUserListStringProperty(PWConstants.UserListProperty.UserListName, 0);
                    externals.Add(new External
                    {
                        memberID = memberId,
                        memberType = memberType,
                        memberName = name,
                        displayName = name,
                        Access = accessMask == (int)PWConstants.AccessControlFlags.Read ? "Read" : "Read_Write",
                        status = externStatus.Current,
                        canEditAccess = true
                    });
                }
            }
            if (count > 0)
            {
                PWWrappers.aaApi_DmsDataBufferFree(buffer);
            }
            return externals;
        }

        /// <summary>
        /// Gives the WorkSet its own user list, "&lt;name&gt; Project Users", in place of the
        /// template's "[TEMPLATE] Project Users"; the template's list becomes a member of it, so its
        /// users keep their access.
        /// </summary>
        public bool applyOHDOTPWPermissions(string worksetName, int folderId, string fullPath)
        {
            int projectUsers = createUserList(worksetName);
            if (projectUsers < 0)
            {
                updateProgressBar(0, "", LogTypes.Error, "Failed to create or find the user list " + worksetName + " Project Users, permissions not applied to " + fullPath, Colors.Red);
                return false;
            }
            int templateUsers = createUserList("[TEMPLATE]");
            bool filled = templateUsers < 0 || fillUserList(projectUsers, templateUsers);
            return assignedAccessList(folderId, projectUsers) && filled;
        }
        #endregion

        #region Create / Modify
        /// <summary>
        /// Checks what the workers take for granted and returns the first thing missing, or "".
        /// </summary>
        private string checkBeforeRun()
        {
            if (string.IsNullOrEmpty(workSpaceLocation) || !workSpaceLocation.EndsWith("\\") || (isModeCreate && workSetBorderBrush != Brushes.Green))
            {
                return "Select a valid WorkSpace";
            }
            if (isProjectWise && !isPWLogedIn)
            {
                return "Not Logged into ProjectWise";
            }
            if (SurvBorderBrush == Brushes.Red || EngBorderBrush == Brushes.Red)
            {
                return "Survey, engineering or structure folders are not valid";
            }
            if (isModeCreate)
            {
                if (selectedWorkSetIndex < 0 || selectedWorkSetIndex >= workSetTemplates.Count)
                {
                    return "Select a WorkSet Template";
                }
                if (string.IsNullOrEmpty(workSetLocation) || !workSetLocation.EndsWith("\\"))
                {
                    return "Select the WorkSet Location";
                }
                if (!isProjectWise && !isFileOnly && (string.IsNullOrEmpty(workSetCFGsLocation) || !workSetCFGsLocation.EndsWith("\\")))
                {
                    return "Select the WorkSet CFG Folder";
                }
                if (!isFileOnly && (selectedGCSIndex < 0 || selectedGCSIndex >= GCSs.Count))
                {
                    return "Select the GCS";
                }
                if (!isPIDValid)
                {
                    return isNonPID ? "Enter a valid WorkSet Name" : "Enter a valid PID";
                }
            }
            else
            {
                if (string.IsNullOrEmpty(modPIDLocation) || workSetBorderBrush != Brushes.Green)
                {
                    return "Select a valid WorkSet to modify";
                }
                if (selectedworkSetTemplateSourceIndex < 0 || selectedworkSetTemplateSourceIndex >= TemplateSources.Count)
                {
                    return "Select the Template Location";
                }
            }
            return "";
        }

        /// <summary>
        /// Creates or modifies the WorkSet with the worker that fits the mode, ProjectWise or file
        /// share, and the file-only choice. The worker runs off the UI thread and reports through
        /// updateProgressBar.
        /// </summary>
        public async Task<bool> createModify()
        {
            string problem = checkBeforeRun();
            if (problem != "")
            {
                _log.Add(new Logger { Type = LogTypes.Error, message = problem, BrushColor = Brushes.Red });
                return false;
            }

            bool create = isModeCreate;
            bool projectWise = isProjectWise;
            bool fileOnly = isFileOnly;
            string name = isNonPID ? WorkSetName : PID;
            string createdName = name;
            bool success = true;
            int logStart = _log.Count;

            allowCreate = false;
            showProgress = true;
            isIndeterminate = true;
            ProgressText = (create ? "Creating WorkSet " : "Modifying WorkSet ") + name;
            try
            {
                await Task.Run(() =>
                {
                    if (create && projectWise)
                    {
                        if (fileOnly) { createFileOnlyPWThread(""); } else { createPWThread(""); }
                    }
                    else if (create)
                    {
                        if (fileOnly)
                        {
                            createFileOnlyThread("");
                        }
                        else
                        {
                            string workSpaceName;
                            string destination;
                            createThread("", out workSpaceName, out createdName, out destination);
                        }
                    }
                    else if (projectWise)
                    {
                        ModifyPWThread("");
                    }
                    else
                    {
                        ModifyThread("");
                    }
                });
                // createThread returns an empty name when it failed.
                success = createdName != "";
            }
            catch (Exception ex)
            {
                _log.Add(new Logger { Type = LogTypes.Error, message = "Unknown error during WorkSet " + (create ? "creation" : "modification") + "\n" + ex.Message, BrushColor = Brushes.Red });
                success = false;
            }

            // The other workers log their failure as an error and return.
            bool errors = _log.Skip(logStart).Any(x => x.Type == LogTypes.Error);
            string outcome = (create ? "Creating WorkSet " : "Modifying WorkSet ") + name + (!success ? " failed" : errors ? " ended with errors" : " finished");
            success = success && !errors;
            _log.Add(new Logger { Type = success ? LogTypes.Success : LogTypes.Error, message = outcome, BrushColor = success ? Brushes.Green : Brushes.Red });
            ProgressText = outcome;
            showProgress = false;
            isIndeterminate = false;

            if (create)
            {
                // The new WorkSet now exists, so the same name no longer passes.
                if (isNonPID) { WorkSetName = WorkSetName; } else { PID = PID; }
            }
            else
            {
                // Reloading turns the folders just added into existing ones.
                modPIDLocation = modPIDLocation;
            }
            updateAllowCreate();
            return success;
        }
        #endregion
    }
}

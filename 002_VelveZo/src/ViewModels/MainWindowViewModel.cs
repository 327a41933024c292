/*
 * Holds the bindable state behind the workset creation window; each setter raises PropertyChanged,
 * and many also validate input and push results into other properties. Entering a PID or workset
 * name runs checks that set isPIDValid, PIDErrorMsg and ProjectBorderBrush. The ProjectBorderBrush
 * setter then picks a border thickness and reruns validateSurveyFolders and validateEngFolders.
 * When the user type, isProjectWise and GlobalVars.isOHDOTDS allow it, a valid PID or a chosen
 * district and county also derive workSetLocation, preselect an entry in GCSs and fill
 * connectedUsers. Several setters store their backing field only after these side effects, so the
 * code they call still sees the old value. The remaining methods open help targets or dialogs,
 * report through GlobalMethods.sendGA, and return their outcome as a Logger.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using VelveZo.Globals;
using VelveZo.Models;
using System.Collections.ObjectModel;
using System.IdentityModel.Claims;
using System.Windows.Media;
using System.Diagnostics;
using System.Windows.Media.Media3D;
using System.Security.Cryptography;
using DataTable = System.Data.DataTable;
using System.Data;
using VelveZo.Views;

namespace VelveZo.ViewModels
{
    public partial class MainWindowViewModel :INotifyPropertyChanged
    {
        /// <summary>
        /// Border colour of the project name field; the validation in the PID and WorkSetName
        /// setters is what usually assigns it.
        /// </summary>
        public Brush ProjectBorderBrush
        {
            get { return _ProjectBorderBrush; }
            set
            {
                // Brushes are compared by reference, so only the shared Brushes.White instance
                // counts as white and gets the thin 1-unit border; any other brush, such as red or
                // green, gets 3 units.
                if (value == Brushes.White)
                {
                    ProjectBorderThickness = new Thickness { Bottom = 1, Left = 1, Right = 1, Top = 1 };
                }
                else
                {
                    ProjectBorderThickness = new Thickness { Bottom = 3, Left = 3, Right = 3, Top = 3 };
                }

                // The field and notification come after the thickness change, and the folder
                // validations run last, so they already see the new brush.
                _ProjectBorderBrush = value;
                OnPropertyChanged("ProjectBorderBrush");
                validateSurveyFolders();
                validateEngFolders();
            }
        }

        public bool allowIntlFtOpt
        {
            get { return _allowIntlFtOpt; }
            set { _allowIntlFtOpt = value; OnPropertyChanged("allowIntlFtOpt"); }
        }
        public bool allowSurvFtOpt
        {
            get { return _allowSurvFtOpt; }
            set { _allowSurvFtOpt = value; OnPropertyChanged("allowSurvFtOpt"); }
        }

        public Thickness SurvBorderThickness
        {
            get { return _SurvBorderThickness; }
            set { _SurvBorderThickness = value; OnPropertyChanged("SurvBorderThickness"); }
        }
        public Brush SurvBorderBrush
        {
            get { return _SurvBorderBrush; }
            set
            {
                if (value == Brushes.White)
                {
                    SurvBorderThickness = new Thickness { Bottom = 1, Left = 1, Right = 1, Top = 1 };
                }
                else
                {
                    SurvBorderThickness = new Thickness { Bottom = 3, Left = 3, Right = 3, Top = 3 };
                }
                _SurvBorderBrush = value;
                OnPropertyChanged("SurvBorderBrush");
            }
        }

        public Thickness EngBorderThickness
        {
            get { return _EngBorderThickness; }
            set { _EngBorderThickness = value; OnPropertyChanged("EngBorderThickness"); }
        }
        public Brush EngBorderBrush
        {
            get { return _EngBorderBrush; }
            set
            {
                if (value == Brushes.White)
                {
                    EngBorderThickness = new Thickness { Bottom = 1, Left = 1, Right = 1, Top = 1 };
                }
                else
                {
                    EngBorderThickness = new Thickness { Bottom = 3, Left = 3, Right = 3, Top = 3 };
                }
                _EngBorderBrush = value;
                OnPropertyChanged("EngBorderBrush");
            }
        }
        /// <summary>
        /// Replacing the whole collection raises SurveyFolders; changes made inside the existing
        /// collection are reported by ObservableCollection itself.
        /// </summary>
        public ObservableCollection<SurveyFolder> SurveyFolders
        {
            get { return _SurveyFolders; }
            set { _SurveyFolders = value; OnPropertyChanged("SurveyFolders"); }
        }



        public ObservableCollection<EngineerFolder> EngFolders
        {
            get { return _EngFolders; }
            set { _EngFolders = value; OnPropertyChanged("EngFolders"); }
        }


        /// <summary>
        /// Switching between PID and non-PID mode copies the current text into the other field, so
        /// what the user typed carries over and is checked by the other field's rules. Assigning
        /// the value it already has changes nothing but still raises the notification.
        /// </summary>
        public bool isNonPID
        {
            get { return _isNonPID; }
            set
            {
                if(_isNonPID && !value)
                    {
                    // The flag is cleared before PID is assigned, so the PID setter runs with
                    // non-PID mode already off.
                    _isNonPID = value;
                    PID = WorkSetName;
                }
                else if (!_isNonPID && value)
                {
                    // The flag is set first, and this order matters: the WorkSetName assignment
                    // and the selectedCountyIndex reassignment below must see non-PID mode as on,
                    // or the county branch would skip the location update.
                    _isNonPID = value;
                    WorkSetName = PID;

                    if (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && isProjectWise && GlobalVars.isOHDOTDS)
                    {
                        // Reassigning the current index to itself reruns the selectedCountyIndex
                        // setter, which now rebuilds workSetLocation and the GCS choice for the
                        // non-PID location.
                        selectedCountyIndex = _selectedCountyIndex;
                        // Connected users are reset to at most one entry: the active user as
                        // ProjectManager, added only when the email lookup returns a non-empty
                        // string.
                        connectedUsers = new ObservableCollection<connectedUser>();
                        var active_email = GlobalMethods.getActiveUserEmail();
                        if(active_email!="")
                        {
                            connectedUsers.Add(new connectedUser {email = active_email, role = connectedRoles.ProjectManager });
                        }
                        
                    }
                }

                OnPropertyChanged("isNonPID");
            }
        }

        /// <summary>
        /// PID entry point. Only in create mode does it validate and derive the location, GCS
        /// choice and connected users; otherwise it just sets the border. _PID is stored at the
        /// end, so PID still returns the previous value while these steps run.
        /// </summary>
        public string PID
        {
            get { return _PID; }
            set
            {
                if(isModeCreate)
                {
                    // ValidatePID supplies both the flag and the message; the Logger it returns is
                    // not used here.
                    bool _isPIDValid = ValidatePID(value, out string _PIDErrorMsg, out Logger resultLog);
                    isPIDValid = _isPIDValid;
                    PIDErrorMsg = _PIDErrorMsg;

                    if(_isPIDValid)
                    {

                        if (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && isProjectWise && GlobalVars.isOHDOTDS)
                        {

                            // District and county are looked up by the entered PID and formatted
                            // before they are joined into the path.
                            string districtNumber = GlobalMethods.GetPropertyFromEllis("DISTRICT_NBR", value);
                            string district = GlobalMethods.formatDistrict(districtNumber);

                            string county = GlobalMethods.GetPropertyFromEllis("LOCALE_LONG_NME", value);
                            string strCounty = GlobalMethods.formatCounty(county);

                            // Builds base + district + backslash + county + backslash; with base
                            // "W\", district "D" and county "C" the result is "W\D\C\".
                            this.workSetLocation = GlobalVars.workSetLoc + district + "\\" + strCounty + "\\";                            


                            // In survey feet, a county-specific entry is tried first. For county
                            // "Adams" the name sought is "ADAMS_SURVFT". If none exists, the
                            // shared north or south entry is used, depending on NorthGCSCounties;
                            // index 0 is the last fallback.
                            if (isSurvFt)
                            {
                                string _countyStr = GCSs.FirstOrDefault(x => x == strCounty.ToUpper() + "_SurvFt".ToUpper());
                                if(_countyStr != null)
                                {
                                    selectedGCSIndex = GCSs.IndexOf(_countyStr);
                                }
                                else
                                {
                                    // This membership test uses the formatted county as is, with
                                    // no case conversion.
                                    if (GlobalVars.NorthGCSCounties.Contains(strCounty))
                                    {
                                        _countyStr = GCSs.FirstOrDefault(x => x == "OH83-2011-NF");
                                        if (_countyStr != null)
                                        {
                                            selectedGCSIndex = GCSs.IndexOf(_countyStr);
                                        }
                                        else
                                        {
                                            selectedGCSIndex = 0;
                                        }
                                    }
                                    else
                                    {
                                        _countyStr = GCSs.FirstOrDefault(x => x == "OH83-2011-SF");
                                        if (_countyStr != null)
                                        {
                                            selectedGCSIndex = GCSs.IndexOf(_countyStr);
                                        }
                                        else
                                        {
                                            selectedGCSIndex = 0;
                                        }
                                    }
                                }
                                
                                

                            }
                            else
                            {
                                // International feet has no north/south fallback: either the
                                // county's "_INTLFT" entry is found or the first entry is
                                // selected.
                                string _countyStr = GCSs.FirstOrDefault(x => x == strCounty.ToUpper() + "_IntlFt".ToUpper());
                                if (_countyStr != null)
                                {
                                    selectedGCSIndex = GCSs.IndexOf(_countyStr);
                                }
                                else
                                {
                                    selectedGCSIndex = 0;
                                }
                            }
                            // The connected user list is rebuilt from the PID lookup and replaces
                            // whatever non-PID mode had put there.
                            var _connectedUsers = GlobalMethods.GetConnectedUsersFromPID(value);
                            connectedUsers = new ObservableCollection<connectedUser>(_connectedUsers);

                        }
                        

                        // A valid PID gives a green border only while workSetBorderBrush is green;
                        // otherwise the border stays white, so the workset field's state gates
                        // this colour.
                        if(workSetBorderBrush == Brushes.Green)
                        {
                            ProjectBorderBrush = Brushes.Green;
                        }
                        else
                        {
                            ProjectBorderBrush = Brushes.White;
                        }

                    }
                    else
                    {
                        if (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && isProjectWise && GlobalVars.isOHDOTDS)
                        {
                            // An invalid PID drops the district and county part, leaving
                            // workSetLocation at the base location.
                            this.workSetLocation = GlobalVars.workSetLoc;
                        }
                            if (workSetBorderBrush == Brushes.Green)
                        {
                            ProjectBorderBrush = Brushes.Red;
                        }
                        else
                        {
                            ProjectBorderBrush = Brushes.White;
                        }
                            
                    }
                }
                else
                {
                    // Outside create mode the PID is not validated, and the border can only become
                    // red or white, never green.
                    if (workSetBorderBrush == Brushes.Green)
                    {
                        ProjectBorderBrush = Brushes.Red;
                    }
                    else
                    {
                        ProjectBorderBrush = Brushes.White;
                    }
                }      
                    

                _PID = value;
                OnPropertyChanged("PID");
            }
        }


        /// <summary>
        /// Validates a workset name and reports through the same isPIDValid, PIDErrorMsg and
        /// ProjectBorderBrush as PID, so whichever setter ran last decides what is shown. Null and
        /// empty strings get the same message.
        /// </summary>
        public string WorkSetName
        {
            get { return _WorkSetName; }
            set
            {
                if (value != null)
                {
                    if (value.Length > 0)
                    {
                        bool pidxists;
                        bool invalidChar = false;
                        string anychar = "";
                        if (!isModeCreate)
                        {
                            pidxists = false;
                        }
                        else
                        {
                            // The duplicate check runs only in create mode; in other modes a name
                            // is never reported as existing.
                            pidxists = checkPIDDuplicate(value);

                        }
                        // When the name is a duplicate, the character scan is skipped, so the
                        // duplicate message wins over any bad character.
                        if (!pidxists)
                        {
                            // Characters are tested in this fixed order and only the first match
                            // is reported; for "a:b?c" the message names ":" even though "?" is
                            // also present.
                            if (value.Contains('\\'))
                            {
                                anychar = @"\";
                                invalidChar = true;
                            }
                            else if (value.Contains('/'))
                            {
                                anychar = @"/";
                                invalidChar = true;
                            }
                            else if (value.Contains(':'))
                            {
                                anychar = ":";
                                invalidChar = true;
                            }
                            else if (value.Contains('*'))
                            {
                                anychar = "*";
                                invalidChar = true;
                            }
                            else if (value.Contains('?'))
                            {
                                anychar = "?";
                                invalidChar = true;
                            }
                            else if (value.Contains('"'))
                            {
                                anychar = "\"";
                                invalidChar = true;
                            }
                            else if (value.Contains('<'))
                            {
                                anychar = "<";
                                invalidChar = true;
                            }
                            else if (value.Contains('>'))
                            {
                                anychar = ">";
                                invalidChar = true;
                            }
                            else if (value.Contains('|'))
                            {
                                anychar = "|";
                                invalidChar = true;
                            }
                            else
                            {
                                invalidChar = false;
                            }
                        }
                        // Each outcome below colours the border by the same rule: red on failure
                        // or green on success only while workSetBorderBrush is green, otherwise
                        // white.
                        if (invalidChar)
                        {
                            isPIDValid = false;
                            PIDErrorMsg = "WorkSet Name can't contain " + anychar;
                            if (workSetBorderBrush == Brushes.Green)
                            {
                                ProjectBorderBrush = Brushes.Red;
                            }
                            else
                            {
                                ProjectBorderBrush = Brushes.White;
                            }
                        }
                        else if (pidxists)
                        {
                            isPIDValid = false;
                            PIDErrorMsg = "WorkSet Name Already Exists";
                            if (workSetBorderBrush == Brushes.Green)
                            {
                                ProjectBorderBrush = Brushes.Red;
                            }
                            else
                            {
                                ProjectBorderBrush = Brushes.White;
                            }
                        }
                        else
                        {
                            isPIDValid = true;
                            PIDErrorMsg = "";
                            if (workSetBorderBrush == Brushes.Green)
                            {
                                ProjectBorderBrush = Brushes.Green;
                            }
                            else
                            {
                                ProjectBorderBrush = Brushes.White;
                            }
                        }


                    }
                    else
                    {
                        isPIDValid = false;
                        PIDErrorMsg = "WorkSet Name can't be nothing";
                        if (workSetBorderBrush == Brushes.Green)
                        {
                            ProjectBorderBrush = Brushes.Red;
                        }
                        else
                        {
                            ProjectBorderBrush = Brushes.White;
                        }
                    }
                }
                else
                {
                    isPIDValid = false;
                    PIDErrorMsg = "WorkSet Name can't be nothing";
                    if (workSetBorderBrush == Brushes.Green)
                    {
                        ProjectBorderBrush = Brushes.Red;
                    }
                    else
                    {
                        ProjectBorderBrush = Brushes.White;
                    }
                }
                    
                // The name is stored even when invalid, so the field keeps what the user typed.
                _WorkSetName = value;
                OnPropertyChanged("WorkSetName");
            }
        }


        /// <summary>
        /// Index into GCSs; isSurvFt, PID and selectedCountyIndex reset or recompute it whenever
        /// the list or the county changes.
        /// </summary>
        public int selectedGCSIndex
        {
            get { return _selectedGCSIndex; }
            set { _selectedGCSIndex = value; OnPropertyChanged("selectedGCSIndex"); }
        }

        public string PIDErrorMsg
        {
            get { return _PIDErrorMsg; }
            set { _PIDErrorMsg = value; OnPropertyChanged("PIDErrorMsg"); }
        }


        public bool isPIDValid
        {
            get { return _isPIDValid; }
            set { _isPIDValid = value; OnPropertyChanged("isPIDValid"); }
        }

        /// <summary>
        /// The list currently bound for selection; isSurvFt points it at either SurvFtGCSs or
        /// IntlFtGCSs rather than copying them.
        /// </summary>
        public ObservableCollection<string> GCSs
        {
            get { return _GCSs; }
            set { _GCSs = value; OnPropertyChanged("GCSs"); }
        }

        public ObservableCollection<string> SurvFtGCSs
        {
            get { return _SurvFtGCSs; }
            set {  _SurvFtGCSs = value; OnPropertyChanged("SurvFtGCSs"); }
        }


        public ObservableCollection<string> IntlFtGCSs
        {
            get { return _IntlFtGCSs; }
            set { _IntlFtGCSs = value; OnPropertyChanged("IntlFtGCSs"); }
        }

        public ObservableCollection<DistrictCounty> DistrictInfo
        {
            get { return _DistrictInfo; }
            set { _DistrictInfo = value; OnPropertyChanged("DistrictInfo"); }
        }

        /// <summary>
        /// Counties of the selected district. selectedDistrictIndex sets it to that district's own
        /// collection, not a copy.
        /// </summary>
        public ObservableCollection<string> curcounties
        {
            get { return _curcounties; }
            set
            {
                _curcounties = value;
                OnPropertyChanged("curcounties");
            }
        }

        /// <summary>
        /// An index of -1, as a selector reports when nothing is chosen, is treated as district 0,
        /// so DistrictInfo must hold at least one entry. Any other index must be in range of
        /// DistrictInfo.
        /// </summary>
        public int selectedDistrictIndex
        {
            get { return _selectedDistrictIndex; }
            set
            {
                if(value == -1)
                {
                    _selectedDistrictIndex = 0;
                    this.curcounties = DistrictInfo[0].counties;
                }
                else
                {
                    _selectedDistrictIndex = value;
                    this.curcounties = DistrictInfo[value].counties;
                }

                // The district change is announced before the county is reset, and the reset to 0
                // runs the county setter, which recomputes the location and GCS for the first
                // county of the new list.
                OnPropertyChanged("selectedDistrictIndex");

                selectedCountyIndex = 0;
            }
        }
        /// <summary>
        /// -1 is stored without any recomputation. Any other index must be valid for curcounties,
        /// since the lookups below index into it directly.
        /// </summary>
        public int selectedCountyIndex
        {
            get { return _selectedCountyIndex; }
            set
            {
                if(value == -1)
                {
                    _selectedCountyIndex = -1;
                }
                else
                {
                    _selectedCountyIndex = value;

                    if (GlobalVars.UserType != UserTypes.ExternaltoNorleLor && isProjectWise && isNonPID && GlobalVars.isOHDOTDS)
                    {
                        // Non-PID location: the non-PID base path + district + backslash + county
                        // + backslash, built from DistrictInfo and curcounties rather than from a
                        // PID lookup.
                        this.workSetLocation = GlobalVars.NorleLorDefaultPWNonPIDWorkSetLoc + DistrictInfo[_selectedDistrictIndex].district + "\\" + curcounties[_selectedCountyIndex] + "\\";

                        if (isSurvFt)
                        {
                            // Only the suffix is upper-cased here, so the county text must already
                            // be upper case to match; "ADAMS" matches "ADAMS_SURVFT", while
                            // "Adams" falls through to the north/south fallback.
                            string _countyStr = GCSs.FirstOrDefault(x => x == curcounties[_selectedCountyIndex]  + "_SurvFt".ToUpper());
                            if (_countyStr != null)
                            {
                                selectedGCSIndex = GCSs.IndexOf(_countyStr);
                            }
                            else
                            {
                                // Membership upper-cases each NorthGCSCounties name and compares
                                // it with the county text as it stands.
                                if (GlobalVars.NorthGCSCounties.FirstOrDefault(y=>y.ToUpper() == curcounties[_selectedCountyIndex]) != null)
                                {
                                    _countyStr = GCSs.FirstOrDefault(x => x == "OH83-2011-NF");
                                    if (_countyStr != null)
                                    {
                                        selectedGCSIndex = GCSs.IndexOf(_countyStr);
                                    }
                                    else
                                    {
                                        selectedGCSIndex = 0;
                                    }
                                }
                                else
                                {
                                    _countyStr = GCSs.FirstOrDefault(x => x == "OH83-2011-SF");
                                    if (_countyStr != null)
                                    {
                                        selectedGCSIndex = GCSs.IndexOf(_countyStr);
                                    }
                                    else
                                    {
                                        selectedGCSIndex = 0;
                                    }
                                }
                            }
                        }
                        else
                        {
                            string _countyStr = GCSs.FirstOrDefault(x => x == curcounties[_selectedCountyIndex]  + "_IntlFt".ToUpper());
                            if (_countyStr != null)
                            {
                                selectedGCSIndex = GCSs.IndexOf(_countyStr);
                            }
                            else
                            {
                                selectedGCSIndex = 0;
                            }
                        }
                    }
                }

                OnPropertyChanged("selectedCountyIndex");

            }
        }

        public bool allowCreate
        {
            get { return _allowCreate; }
            set { _allowCreate = value; OnPropertyChanged("allowCreate"); }
        }

        public string createName
        {
            get { return _createName; }
            set { _createName = value; OnPropertyChanged("createName"); }
        }

        public bool showProgress
        {
            get { return _showProgress; }
            set { _showProgress = value; OnPropertyChanged("showProgress"); }
        }

        public string ProgressText
        {
            get { return _ProgressText; }
            set { _ProgressText = value; OnPropertyChanged("ProgressText"); }
        }
        public bool isIndeterminate
        {
            get { return _isIndeterminate; }
            set { _isIndeterminate = value; OnPropertyChanged("isIndeterminate"); }
        }
        /// <summary>
        /// Switches the unit system by pointing GCSs at the matching list and resetting the
        /// selection to its first entry. _isSurvFt is stored after the swap, so any code run by
        /// these setters still reads the old unit.
        /// </summary>
        public bool isSurvFt
        {
            get { return _isSurvFt; }
            set
            {
                if (value == false)
                {
                    // On the international path the index is reset both before and after the list
                    // swap; the survey path resets it only after.
                    selectedGCSIndex = 0;
                    GCSs = IntlFtGCSs;
                    selectedGCSIndex = 0;
                }
                else
                {
                    GCSs = SurvFtGCSs;
                    selectedGCSIndex = 0;
                }
                _isSurvFt = value; 
                OnPropertyChanged("isSurvFt");
                // isIntlFt and canSelectGCS have no setters of their own and are derived from this
                // flag, so they are announced here.
                OnPropertyChanged("isIntlFt");
                OnPropertyChanged("canSelectGCS");
                OnPropertyChanged("SurvFtGCSs");
                OnPropertyChanged("IntlFtGCSs");
                OnPropertyChanged("GCSs");
            }
        }
        /// <summary>
        /// Read-only inverse of isSurvFt; it is refreshed only through the notification raised by
        /// the isSurvFt setter.
        /// </summary>
        public bool isIntlFt
        {
            get { return !_isSurvFt; }
        }
        public bool isUnitsEnabled
        {
            get { return _isUnitsEnabled; }
            set { _isUnitsEnabled = value; OnPropertyChanged("isUnitsEnabled"); }
        }
        /// <summary>
        /// The condition holds for both values of isSurvFt, so this getter returns true.
        /// </summary>
        public bool canSelectGCS
        {
            get
            {
                if(isSurvFt || !isSurvFt)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }
        /// <summary>
        /// Read straight from GlobalVars on each get; no change notification is raised for it.
        /// </summary>
        public bool isODOTInternal
        {
            get { return GlobalVars.isNORVERIOInteral; }
        }
        public bool isODOTAdmin
        {
            get { return GlobalVars.isNORVERIOAdmin; }
        }

        /// <summary>
        /// In create mode the checkbox is always offered. Otherwise it shows only when no connected
        /// project exists, making it the opposite of showConnectedProjAlreadyExistsLbl outside
        /// create mode.
        /// </summary>
        public bool showcreateConnectedProjectchkbox
        {
            get
            {
                if(isModeCreate)
                {
                    return true;
                }
                else
                {
                    if(!connectedProjectExists)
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
        /// <summary>
        /// Shown only outside create mode, and only when connectedProjectExists is true.
        /// </summary>
        public bool showConnectedProjAlreadyExistsLbl
        {
            get
            {
                if (isModeCreate)
                {
                    return false;
                }
                else
                {
                    if (connectedProjectExists)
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
        /// <summary>
        /// Setting this also re-announces both visibility properties, so bound controls re-read
        /// them.
        /// </summary>
        public bool boolcreateConnectedProject
        {
            get { return _boolcreateConnectedProject; }
            set { _boolcreateConnectedProject = value;
                OnPropertyChanged("boolcreateConnectedProject");
                OnPropertyChanged("showConnectedProjAlreadyExistsLbl");
                OnPropertyChanged("showcreateConnectedProjectchkbox");
            }
        }

        /// <summary>
        /// Drives both visibility properties above, so its setter raises their notifications as
        /// well.
        /// </summary>
        public bool connectedProjectExists
        {
            get { return _connectedProjectExists; }
            set { _connectedProjectExists = value; OnPropertyChanged("connectedProjectExists");
                OnPropertyChanged("showConnectedProjAlreadyExistsLbl");
                OnPropertyChanged("showcreateConnectedProjectchkbox");
            }
        }


        /// <summary>
        /// The null check lets properties be set before any view has subscribed.
        /// </summary>
        public void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        /// <summary>
        /// Any change on the sender, whatever the property name, is forwarded as a change of
        /// strExternalList.
        /// </summary>
        private void curLinks_PropertyChanged(Object sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged("strExternalList");
        }

        /// <summary>
        /// The sendGA call runs before the try block, so its result is returned even when opening
        /// the page fails. Success gives a white Message logger and true; an exception gives a red
        /// Error logger with the exception text and false.
        /// </summary>
        public bool openWikiPage(out Logger resultLog, out bool sentGA)
        {
            Logger logger;
            sentGA = GlobalMethods.sendGA("WikiPage", out logger);
            try
            {
                // Process.Start hands the address to the operating system and returns without
                // waiting for it to open.
                Process.Start("https://wiki.example/create-workset");

                string msg = "Opened Wiki Page";
                resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };

                return true;
            }
            catch (Exception ex)
            {
                string msg = "Failed to Open WikiPage" + "\n" + ex.Message.ToString();
                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                return false;                
            }
        }

        /// <summary>
        /// Same pattern as openWikiPage: report through sendGA, start the target, and turn any
        /// exception into a red Error logger and a false result.
        /// </summary>
        public bool openHelpDoc(out Logger resultLog, out bool sentGA)
        {
            Logger logger;
            sentGA = GlobalMethods.sendGA("HelpDoc", out logger);
            try
            {
                Process.Start(@"https://help.example/docs/create-workset.pdf");

                string msg = "Opened Help Doc";
                resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };

                return true;
            }
            catch (Exception ex)
            {
                string msg = "Failed to Open Help Doc" + "\n" + ex.Message.ToString();
                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                return false;
            }
        }

        /// <summary>
        /// Same pattern as openWikiPage, with its own event name and messages.
        /// </summary>
        public bool openHelpVideo(out Logger resultLog, out bool sentGA)
        {
            Logger logger;
            sentGA = GlobalMethods.sendGA("HelpVideo", out logger);
            try
            {
                Process.Start(@"https://help.example/links/create-workset.html");

                string msg = "Opened Help Video";
                resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };

                return true;
            }
            catch (Exception ex)
            {
                string msg = "Failed to Open Help Video" + "\n" + ex.Message.ToString();
                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                return false;
            }
        }

        /// <summary>
        /// Reports through sendGA, then shows the About window modally. The success message is
        /// built only after the window closes, since ShowDialog blocks until then.
        /// </summary>
        public bool openAboutDlg(out Logger resultLog, out bool sentGA)
        {
            Logger logger;
            sentGA = GlobalMethods.sendGA("AboutDlg", out logger);
            try
            {
                Views.About abtdlg = new Views.About();
                abtdlg.ShowDialog();

                string msg = "Opened About Dialog";
                resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };

                return true;
            }
            catch (Exception ex)
            {
                string msg = "Failed to Open About Dialog" + "\n" + ex.Message.ToString();
                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };
                return false;
            }
        }

        /// <summary>
        /// Shows SharedAccessView modally for the given folder, passing this view model in, and
        /// returns the member chosen there. Cancelling, a null selection or any exception returns
        /// null with a red Error logger; success returns the member and a white Message logger
        /// naming it.
        /// </summary>
        public External openSharedAccessFolderView(object selfolder, out Logger resultLog, out bool sentGA)
        {
            Logger logger;
            sentGA = GlobalMethods.sendGA("SharedAccessDlg", out logger);
            try
            {
                External retMember = null;

                var v = new SharedAccessView(this,selfolder);
                v.ShowDialog();

                // The selection is read only when the dialog result is true; any other outcome
                // leaves retMember null and leads to the abort message.
                if (v.DialogResult.Value)
                {
                    retMember = v._SharedAcessViewModel.selMember;
                }

                if (retMember == null)
                {
                    string msg1 = "External Member not selected, process aborted";
                    resultLog = new Logger { Type = LogTypes.Error, message = msg1, BrushColor = Brushes.Red };

                    return null;
                }

                string msg = "Selected External Member " + retMember.displayName;
                resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };

                return retMember;
            }
            catch (Exception ex)
            {
                string msg = "Failed to select External member" + "\n" + ex.Message.ToString();
                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };

                return null;
            }
        }

        /// <summary>
        /// Same flow as openSharedAccessFolderView, but through the CreateExternal dialog and
        /// without a folder argument; callers must handle the null return.
        /// </summary>
        public External openAddExternalFolderView(out Logger resultLog, out bool sentGA)
        {
            Logger logger;
            sentGA = GlobalMethods.sendGA("AddExternalDlg", out logger);
            try
            {
                External retMember = null;

                var v = new CreateExternal(this);
                v.ShowDialog();

                if (v.DialogResult.Value)
                {
                    // The member comes from the dialog's own view model, read only after the
                    // dialog has closed with a true result.
                    retMember = v._CreateExternalViewModel.selMember;
                }

                if (retMember == null)
                {
                    string msg1 = "External Member not selected, process aborted";
                    resultLog = new Logger { Type = LogTypes.Error, message = msg1, BrushColor = Brushes.Red };

                    return null;
                }

                string msg = "Selected External Member " + retMember.displayName;
                resultLog = new Logger { Type = LogTypes.Message, message = msg, BrushColor = Brushes.White };

                return retMember;
            }
            catch (Exception ex)
            {
                string msg = "Failed to select External member" + "\n" + ex.Message.ToString();
                resultLog = new Logger { Type = LogTypes.Error, message = msg, BrushColor = Brushes.Red };

                return null;
            }
        }
    }
}

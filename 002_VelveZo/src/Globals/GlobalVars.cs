/*
 * Holds process-wide settings and state as public static fields of one static class: network and
 * repository folder locations, credential file paths paired with GUIDs, a database connection
 * string, county lookup lists, user-mode flags, work set creation inputs, admin session details
 * and analytics parameters. Every field except the HttpClient is writable, so any code can
 * reassign a value and every later reader sees the change, with no locking and no change
 * notification beyond what the ObservableCollection fields raise. The initializers run once before
 * first use, so the values below are what readers get until something assigns them.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net.Http;

using VelveZo.Models;

namespace VelveZo.Globals
{
    public static class GlobalVars
    {
        /// <summary>
        /// No initializer, so this holds the enum's default (underlying value 0) until assigned.
        /// </summary>
        public static UserTypes UserType;
        public static bool isNORVERIOInteral = false;
        public static bool isNORVERIOAdmin = false;

        public static string NorleLorDomainName = "AGENCY.EXAMPLE";

        /// <summary>
        /// Verbatim UNC folder path ending in a backslash, so a file name can be appended directly
        /// to form a full path.
        /// </summary>
        public static string NorleLorAdminsLocation = @"\\filestore.example\share$\INTERNAL_CIFS\Office_level_aerial\xdrive\CADDServices\Support\AppAdmins\";
        /// <summary>
        /// Relative path with no leading or trailing backslash, unlike the folder paths around it,
        /// so joining it to another path needs a separator.
        /// </summary>
        public static string NorleLorPWCredentialsLocation = @"04 Admin Configuration\Authorization";
        /// <summary>
        /// This group and the two below each pair a full UNC path, a GUID and a bare file name, and
        /// the file name repeats the last segment of the path, so changing one needs the other
        /// changed to match.
        /// </summary>
        public static string NorleLorDefaultCredentialLocation = @"\\fs01.example\idrive\SOLRIMEX_CONNECT\WorkSpaces\SOLRIMEX\Local\DefaultNorleLorPWCredentials.txt";
        public static System.Guid NorleLorPWDefaultCredentialGUID = new System.Guid("8f768e61-4904-4cef-b5c2-4871e9f3e0a9");
        public static string NorleLorCredentialFileName = "DefaultNorleLorPWCredentials.txt";

        public static string NorleLorDefaultCredentialScriptLocation = @"\\fs01.example\idrive\SOLRIMEX_CONNECT\WorkSpaces\SOLRIMEX\Local\DefaultNorleLorScriptCredentials.txt";
        public static System.Guid NorleLorPWDefaultCredentialScriptGUID = new System.Guid("e332cd1b-1cf4-4367-8b8d-32807e7c5009");
        public static string NorleLorCredentialScriptFileName = "DefaultNorleLorScriptCredentials.txt";

        public static string NorleLorDefaultCredentialIMSLocation = @"\\fs01.example\idrive\SOLRIMEX_CONNECT\WorkSpaces\SOLRIMEX\Local\DefaultNorleLorIMSCredentials.txt";
        public static System.Guid NorleLorPWDefaultCredentialIMSGUID = new System.Guid("8e3939e4-314b-4ab3-9c28-fa8ab5393a03");
        public static string NorleLorCredentialIMSFileName = "DefaultNorleLorIMSCredentials.txt";

        /// <summary>
        /// One relative repository path and one drive-letter path, both ending in a backslash so
        /// names can be appended.
        /// </summary>
        public static string NorleLorDefaultPWWorkSpace = @"03 Standards\CADD Standards\CONNECT_Config\WorkSpaces\OHDOTCEv02\";
        public static string NorleLorDefaultWorkSpace = @"X:\CADDServices\SOLRIMEX_CONNECT\WorkSpaces\SOLRIMEX\";

        // norverio database
        public static string connectionString = "Data Source = warehouse-db.example; Initial Catalog = Warehouse; Integrated Security = True";


        /// <summary>
        /// Relative folder names, each ending in a backslash, to be placed under some base
        /// location.
        /// </summary>
        public static string NorleLorDefaultPWNonPIDWorkSetLoc = @"05 Additional Projects\";
        public static string NorleLorDefaultPWSoldWorkSetLoc = @"02 Sold Projects\";
        public static string NorleLorDefaultPWClosedWorkSetLoc = @"00 Closed, Inactive and Cancelled Projects\";

        /// <summary>
        /// Starts empty, and as an ObservableCollection it notifies bound WPF lists on each Add or
        /// Remove.
        /// </summary>
        public static ObservableCollection<ConnectPrograms> foundConnectPrograms = new ObservableCollection<ConnectPrograms>();

        /// <summary>
        /// Not in strict alphabetical order (Crawford precedes Columbiana), so lookups must not
        /// assume sorting; List.Contains compares strings ordinally and is case-sensitive, and
        /// county names share the list with the "_D" entries.
        /// </summary>
        public static List<string> NorthGCSCounties = new List<string>() { "Allen", "Ashland", "Ashtabula", "Auglaize", "Carroll", "Crawford", "Columbiana",
            "Coshocton", "Cuyahoga", "Defiance", "Delaware", "Erie", "Fulton", "Geauga", "Hancock", "Hardin", "Harrison", "Henry", "Huron", "Holmes", "Jefferson",
            "Knox", "Lake", "Logan", "Lorain", "Lucas", "Mahoning", "Marion", "Medina", "Mercer", "Morrow", "Ottawa", "Paulding", "Putnam", "Portage", "Richland",
            "Sandusky", "Seneca", "Shelby", "Stark", "Summit", "Trumbull", "Tuscarawas", "Union", "Van Wert", "Wayne", "Williams", "Wood", "Wyandot",
            "_D01", "_D02", "_D03", "_D04", "_D11", "_D12"};
        /// <summary>
        /// Each entry carries the "_IntlFt" suffix, so a plain county name matches only after the
        /// suffix is appended, for example "Van Wert" becomes "Van Wert_IntlFt", space kept.
        /// </summary>
        public static List<string> IntlFtCounties = new List<string>() {"Adams_IntlFt", "Allen_IntlFt", "Ashland_IntlFt", "Ashtabula_IntlFt", "Athens_IntlFt", "Auglaize_IntlFt",
        "Belmont_IntlFt", "Brown_IntlFt", "Butler_IntlFt", "Carroll_IntlFt", "Champaign_IntlFt", "Clark_IntlFt", "Clermont_IntlFt", "Clinton_IntlFt", "Columbiana_IntlFt",
        "Coshocton_IntlFt","Crawford_IntlFt","Cuyahoga_IntlFt","Darke_IntlFt","Defiance_IntlFt","Delaware_IntlFt",
        "Erie_IntlFt","Fairfield_IntlFt","Fayette_IntlFt","Franklin_IntlFt","Fulton_IntlFt","Gallia_IntlFt",
        "Geauga_IntlFt","Greene_IntlFt","Guernsey_IntlFt","Hamilton_IntlFt","Hancock_IntlFt","Hardin_IntlFt",
        "Harrison_IntlFt","Henry_IntlFt","Highland_IntlFt","Hocking_IntlFt","Holmes_IntlFt","Huron_IntlFt",
        "Jackson_IntlFt","Jefferson_IntlFt","Knox_IntlFt","Lake_IntlFt","Lawrence_IntlFt","Licking_IntlFt",
        "Logan_IntlFt","Lorain_IntlFt","Lucas_IntlFt","Madison_IntlFt","Mahoning_IntlFt","Marion_IntlFt",
        "Medina_IntlFt","Meigs_IntlFt","Mercer_IntlFt","Miami_IntlFt","Monroe_IntlFt","Montgomery_IntlFt",
        "Morgan_IntlFt","Morrow_IntlFt","Muskingum_IntlFt","Noble_IntlFt","Ottawa_IntlFt","Paulding_IntlFt",
        "Perry_IntlFt","Pickaway_IntlFt","Pike_IntlFt","Portage_IntlFt","Preble_IntlFt","Putnam_IntlFt",
        "Richland_IntlFt","Ross_IntlFt","Sandusky_IntlFt","Scioto_IntlFt","Seneca_IntlFt","Shelby_IntlFt",
        "Stark_IntlFt","Summit_IntlFt","Trumbull_IntlFt","Tuscarawas_IntlFt","Union_IntlFt","Van Wert_IntlFt",
        "Vinton_IntlFt","Warren_IntlFt","Washington_IntlFt","Wayne_IntlFt","Williams_IntlFt","Wood_IntlFt","Wyandot_IntlFt" };

        /// <summary>
        /// Holds a single DistrictCounty, "District 01", whose counties are Allen and Ashland.
        /// </summary>
        public static ObservableCollection<DistrictCounty> DistrictsInfo = new ObservableCollection<DistrictCounty>() {
            new DistrictCounty(){ district = "District 01", counties = new ObservableCollection<string>(){"Allen","Ashland"}} };

        /// <summary>
        /// Mode flags start false except allowWorkSpaceSelection, which starts true.
        /// </summary>
        public static bool isSilent = false;
        public static bool isPW = false;
        public static bool isPWlocked = false;
        public static bool allowWorkSpaceSelection = true;
        public static string PWDataSourceName = "";
        public static bool isOHDOTDS = false;


        public static string PWUserName = "";
        public static string PWPassword = "";

        public static string NorleLorWorkSpaceLoc = "";

        /// <summary>
        /// Starts in create mode until reassigned.
        /// </summary>
        public static bool isModeCreate = true;


        public static string workSetTemplateName = "000000_SOLRIMEX_Template";
        public static string modifyPIDPath = "";
        /// <summary>
        /// Each allow flag starts true and each paired location string starts empty.
        /// </summary>
        public static bool allowWorkSetCFGsSel = true;
        public static string workSetCFGsLoc = "";
        public static bool allowWorkSetLocSel = true;
        public static string workSetLoc = "";
        public static bool allowNonPID = true;
        public static bool PWUseDSWorkAreatemplatesLoc = true;
        public static bool UseLocalFolderForWorkSetTemplates = false;

        public static bool IncludeDeliveredWorkSetTemplates = false;
        public static string DefaultCONNECTProduct = "";

        // to create information
        public static bool isNonPID = false;
        public static string WorkSetName = "";
        public static string GCSName = "";
        public static string SOLRIMEXDefaultPWDataSourceName = "pwserver.example:SOLRIMEX";
        public static string SOLRIMEXAdminPWUserName = "";
        public static string SOLRIMEXAdminPWPassword = "";
        public static bool gotSOLRIMEXAdminSession = false;
        /// <summary>
        /// Zero means no admin session has been obtained; read together with
        /// gotSOLRIMEXAdminSession.
        /// </summary>
        public static uint SOLRIMEXAdminSessionPointer = 0;
        /// <summary>
        /// Starts false, alongside gotSOLRIMEXAdminSession and a zero session pointer.
        /// </summary>
        public static bool isSOLRIMEXAdminPWLogedIn = false;


        /// <summary>
        /// A single shared HttpClient, meant for reuse across requests; readonly fixes the
        /// reference, but settings such as DefaultRequestHeaders stay mutable and are shared by
        /// every caller.
        /// </summary>
        public readonly static HttpClient client = new HttpClient();


        /// <summary>
        /// Parameters named for Google Analytics hits: protocol version, tracking ID, app standard,
        /// app name and hit type; AppVersion starts empty until assigned.
        /// </summary>
        public static string googleVersion = "1";
        public static string googleTrackingID = "UA-000000000-0";
        public static string googleAppStandard = "OhioConnect";
        public static string AppName = "CreateWorkSet";
        public static string googleT = "screenview";
        public static string AppVersion = "";

    }
}

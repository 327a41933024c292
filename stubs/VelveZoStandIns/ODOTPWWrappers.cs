// Stand-in for the ProjectWise client API wrappers (namespace ODOTPWWrappers). ProjectWise is a
// document-management host that can't be had here, so this holds only the members 002_VelveZo
// calls and answers as a client with no datasource: every lookup or selection finds nothing
// (-1, 0, "" or IntPtr.Zero), every change, copy and login answers false, the folder dialogs
// answer IDCANCEL, and the last error says that ProjectWise is not available here.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;
using ODOTPWWrappers.Models;

namespace ODOTPWWrappers.Models
{
    internal static class StandIn
    {
        internal const string NotAvailable = "ProjectWise is not available here";
        internal const string NotAvailableDetail = "this build uses a stand-in for the ProjectWise client";
    }
}

namespace ODOTPWWrappers
{
    public static class aaProjectProperty
    {
        public const int ProjectId = 1;
        public const int ProjectDisplayName = 12;
    }

    public static class aaDocumentProperty
    {
        public const int DocID = 1;
    }

    public static class aaDocumentPropertyEx
    {
        public const int DocDisplayName = 21;
    }

    public static class PWConstants
    {
        public const int IDCANCEL = 2;
        public const int IDABORT = 3;

        [Flags]
        public enum ProjectCopyFlags : uint
        {
            PROJCOPY_Admin = 0x1,
            PROJCOPY_HierarchySettingBits = 0x2,
            AAPCP_REGENERATE_NUMBERS = 0x4,
            AAPCP_IGNORE_CLIENT = 0x8,
            AAPCP_IGNORE_PIN = 0x10,
            ePWCopyFlag_CopyFolders = 0x20,
            ePWCopyFlag_CopyACL = 0x40,
            ePWCopyFlag_ForceFolderCopy = 0x80
        }

        public enum SubItemAccessFlags { None = 0 }

        public static class DocumentCopyFlags
        {
            public const uint DOC_CopyWithoutReferences = 524288;
            public const uint AADCP_REGENERATE_NUMBERS = 0x1;
        }

        public enum DocumentPropertyField { DOCPROP_DocumentID = 1, DOCPROP_Name = 21 }

        public static class DocumentProperties
        {
            public const int PWP_Description = 22;
        }

        public static class ProjectProperties
        {
            public const int PJP_ProjectID = 1;
            public const int PJP_Name = 12;
            public const int PJP_TemplateUrl = 144;
        }

        public enum ProjectProperty { ProjectId = 1, ProjectPrefixNumber = 12 }

        public enum ProjectPropertyStringField { PROJPROP_Name = 12 }

        public enum ProjectPropertyNumericField { PROJPROP_ProjectID = 1 }

        public enum PWNumericSettings { ePWNumericSetting_TemplateWorkArea = 144 }

        public enum AAUserSettings { USERSETTING_LocalWorkArea = 170 }

        public enum AcObjectType { Project = 2, Blob = 4 }

        public enum PWDocFlags { DM_ACL_OBJ_FOLDER = 2, DM_ACLENTRY = 2, DM_ACLSUBENTRY = 4 }

        public enum ObjectAccessEntryProperty { WorkflowId = 4, StateId = 5, MemberType = 6, MemberId = 7, AccessMask = 8 }

        public enum PWAccessControlProperty { WorkFlowID = 4, StateID = 5, MemberType = 6, MemberID = 7, AccessMask = 8 }

        public enum MemberType { USERLIST = 3, UserList = 3 }

        public enum AccessControlFlags { Read = 4 }

        public static class UserListProperty
        {
            public const int UserListId = 1;
            public const int UserlistId = 1;
            public const int UserListName = 2;
            public const int UserlistName = 2;
            public const int UL_SZNAME = 2;
        }

        public enum eWorkspaceAssocObjectType_t { eAOT_DmsObject = 1, AssocObjectFolder = 2 }

        public enum eWorkspaceLevelType_t { eLT_Folder = 3 }
    }

    public static class PWWrappers
    {
        [StructLayout(LayoutKind.Sequential)]
        public struct ObjectAccessEntry
        {
            public int workflowId;
            public int stateId;
            public int memberId;
            public int memberType;
            public int accessMask;
        }

        [StructLayout(LayoutKind.Sequential)]
        public struct ObjectAccessSet
        {
            public uint objectType;
            public uint entryCount;
            public IntPtr entries;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct AADMSPROJITEM
        {
            public string lptstrName;
            public string lptstrDesc;
            public int lStorageId;
            public int lTypeId;
            public int lEnvironmentId;
            public int lManagerId;
            public int lParentId;
            public int lProjectId;
            public int lWorkflowId;
            public uint ulFlags;
        }

        // Sign-in: no datasource can be reached, so nobody is logged in.
        public static bool aaApi_LoginDlg(IntPtr hWndParent, ref uint session) { return false; }
        public static bool aaApi_Login(string dataSource, string userName, string password, ref uint session) { return false; }

        // Session and errors
        public static bool aaApi_SetCurrentSession(uint session) { return false; }
        public static string aaApi_GetLastErrorMessage() { return StandIn.NotAvailable; }
        public static string aaApi_GetLastErrorDetail() { return StandIn.NotAvailableDetail; }
        public static int aaApi_GetLastErrorId() { return 0; }
        /// <summary>
        /// The name buffer is never written, so the caller's StringBuilder keeps what it held; the
        /// real call fills it with the active datasource name.
        /// </summary>
        public static bool aaApi_GetActiveDatasourceName(StringBuilder name, int size) { return false; }

        // Folders
        public static int aaApi_GetProjectIdByNamePath(string path) { return -1; }
        public static bool aaApi_GetProjectNamePath2(int projectId, bool useDescription, char separator, StringBuilder path, int size) { return false; }
        public static int aaApi_SelectChildProjects(int parentId) { return 0; }
        public static int aaApi_SelectProject(int projectId) { return 0; }
        public static string aaApi_GetProjectStringProperty(int property, int index) { return ""; }
        public static int aaApi_GetProjectNumericProperty(int property, int index) { return -1; }
        public static bool aaApi_ModifyProject(int projectId, int storageId, int managerId, int workflowId, string name, string description) { return false; }
        public static bool aaApi_DeleteProjectById(int projectId) { return false; }
        public static int aaApi_GetNumericSetting(int setting) { return -1; }
        public static IntPtr aaApi_SelectProjectDataBufferChilds2(int parentId, bool recursive) { return IntPtr.Zero; }
        /// <summary>
        /// Copies nothing and never calls the callback, and newProjectId keeps the caller's value,
        /// whereas a successful real copy writes the new folder's id there.
        /// </summary>
        public static bool aaApi_CopyProjectWithHierarchy(int sourceId, int targetParentId, PWConstants.ProjectCopyFlags projectFlags, PWConstants.ProjectCopyFlags hierarchyFlags, IntPtr callback, IntPtr userData, ref int newProjectId) { return false; }
        public static bool aaApi_CreateProject2(ref AADMSPROJITEM item, int templateProjectId) { return false; }
        public static IntPtr aaOApi_NewInstance(int classId, int a, int[] buffer1, int b, int[] buffer2, int c, bool flag) { return IntPtr.Zero; }
        public static bool aaApi_UpgradeFolderToRichProject(ref AADMSPROJITEM item, IntPtr instance, bool flag) { return false; }
        public static bool SetRichProjectProperties(int projectId, SortedList<string, string> properties) { return false; }
        public static int aaApi_GetCurrentUserId() { return -1; }
        public static int aaApi_GetWorkspaceProfileId(int projectId, int flags) { return -1; }
        public static int aaApi_SelectWorkflowsForProject(int projectId) { return 0; }
        public static int aaApi_GetStorageIdByProjectNamePath(string path) { return -1; }
        public static int aaApi_SelectStoragesForProject(int projectId) { return 0; }
        public static int aaApi_GetStorageId(int index) { return -1; }
        public static bool aaApi_SetProjectWorkflow(int projectId, int workflowId) { return false; }

        // Documents
        public static int aaApi_SelectDocumentsByProjectId(int projectId) { return 0; }
        public static string aaApi_GetDocumentStringProperty(int property, int index) { return ""; }
        public static int aaApi_GetDocumentNumericProperty(int property, int index) { return -1; }
        /// <summary>
        /// Fetches no file and never writes path, unlike the real copy-out, which places the
        /// document's file in workDir.
        /// </summary>
        public static bool aaApi_CopyOutDocument(int projectId, int documentId, string workDir, StringBuilder path, int size) { return false; }
        public static bool aaApi_GUIDCopyOutDocument(ref Guid documentGuid, string workDir, StringBuilder path, int size) { return false; }
        public static bool aaApi_CopyDocument(int sourceProjectId, int sourceDocumentId, int targetProjectId, ref int newDocumentId, string workDir, string name, string fileName, string description, ulong flags) { return false; }
        public static bool aaApi_CheckOutDocument(int projectId, int documentId, string workDir, StringBuilder path, int size) { return false; }
        public static bool aaApi_CheckInDocument(int projectId, int documentId) { return false; }
        public static bool aaApi_GetUserStringSetting(int setting, StringBuilder value, int size) { return false; }

        // Data buffers
        public static int aaApi_DmsDataBufferGetCount(IntPtr buffer) { return 0; }
        public static int aaApi_DmsDataBufferGetNumericProperty(IntPtr buffer, int property, int index) { return -1; }
        public static string aaApi_DmsDataBufferGetStringProperty(IntPtr buffer, int property, int index) { return ""; }
        /// <summary>
        /// Frees nothing and answers false; each buffer this stub hands out is IntPtr.Zero, whereas
        /// the real call releases a buffer returned by a select.
        /// </summary>
        public static bool aaApi_DmsDataBufferFree(IntPtr buffer) { return false; }

        // Access control
        public static IntPtr aaApi_SelectAccessControlDataBuffer(uint flags, int objectType, int objectId, int a = 0, int b = 0, int c = 0, uint d = 0) { return IntPtr.Zero; }
        public static bool aaApi_ApplyAccessControlList(int objectType, int objectId, int flags, int setCount, IntPtr sets, int subItemFlags) { return false; }
        public static bool aaApi_CopyAccessControl(IntPtr buffer, int sourceType, int sourceId, int a, int b, int c, int targetType, int targetId, int d) { return false; }

        // User lists
        public static int aaApi_SelectUserList(int userListId) { return 0; }
        public static int aaApi_SelectAllUserLists() { return 0; }
        public static string aaApi_GetUserListStringProperty(int property, int index) { return ""; }
        public static int aaApi_GetUserListNumericProperty(int property, int index) { return -1; }
        /// <summary>
        /// Makes no user list and leaves newUserListId as passed, whereas a successful real call
        /// writes the new list's id there.
        /// </summary>
        public static bool aaApi_CreateUserList(ref int newUserListId, int type, int flags, string name, string description) { return false; }
        public static bool aaApi_AddUserListMember(int userListId, int memberType, int memberId) { return false; }

        // SQL
        public static int aaApi_SqlSelect(string sql, IntPtr buffer, ref int columnCount) { return 0; }
        public static string aaApi_SqlSelectGetData(int row, int column) { return ""; }

        // Dialogs
        public static int aaApi_SelectProjectDlg2(IntPtr hWndParent, string title, string root, uint flags, IntPtr reserved, ref int projectId) { return PWConstants.IDCANCEL; }

        // Managed workspaces
        public static IntPtr workspace_selectDmsAssocObjectByID(PWConstants.eWorkspaceAssocObjectType_t type, ref Guid guid, int itemId) { return IntPtr.Zero; }
        public static IntPtr workspace_selectConfBlocksByAssocObject(int assocId) { return IntPtr.Zero; }
        public static IntPtr workspace_selectConfBlocksByLevel(PWConstants.eWorkspaceLevelType_t level) { return IntPtr.Zero; }
        public static int workspace_getItemCountInDataBuffer(IntPtr buffer) { return 0; }
        public static string workspace_getDataBufferStringProperty(IntPtr buffer, int property, int index) { return ""; }
        public static int workspace_getDataBufferNumericProperty(IntPtr buffer, int property, int index) { return -1; }
        /// <summary>
        /// Creates no association and leaves newAssocId as passed, whereas a successful real call
        /// writes the new association's id there.
        /// </summary>
        public static bool workspace_createDmsAssocObject(PWConstants.eWorkspaceAssocObjectType_t type, ref Guid guid, int itemId, uint flags, ref int newAssocId) { return false; }
        public static bool workspace_linkDmsAssocObjToConfBlock(int assocId, int confBlockId, int order) { return false; }
    }
}

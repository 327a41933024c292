// Replacement for the FolderSelect dialog library: it hands on to WinForms' FolderBrowserDialog.
using System;
using System.Windows.Forms;

namespace FolderSelect
{
    public class FolderSelectDialog
    {
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string FileName { get; private set; }

        /// <summary>
        /// Shows the dialog; true when a folder was chosen, which FileName then holds.
        /// The callers pass IntPtr.Zero as the owner.
        /// </summary>
        public bool ShowDialog(IntPtr hWndOwner)
        {
            using (var dialog = new FolderBrowserDialog { Description = Title, SelectedPath = InitialDirectory ?? "" })
            {
                if (dialog.ShowDialog() != DialogResult.OK)
                {
                    return false;
                }
                FileName = dialog.SelectedPath;
                return true;
            }
        }
    }
}

/*
 * Code-behind for the main window that turns menu and button clicks into calls on one view model
 * taken from the window's resources. The constructor stores that view model in a static field and
 * makes it the DataContext, so XAML bindings and every handler share the same instance. Menu
 * handlers always append the Logger they get back to the view model's _log list, while the
 * selection handlers append it only on failure; the copy handler later flattens that list into
 * clipboard text. Folder handlers find the clicked item through the sender's DataContext, then
 * call the view model's matching validation method. Dialog handlers pass the same view model into
 * modal windows owned by this one.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

using VelveZo.Models;
using VelveZo.ViewModels;

namespace VelveZo.Views
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// Static, so it holds the view model of the most recently constructed MainWindow; it is
        /// assigned in the constructor and every handler depends on it having been set first.
        /// </summary>
        public static MainWindowViewModel _MainWindowViewModel;


        public MainWindow()
        {
            InitializeComponent();

            // The lookup must follow InitializeComponent, because the resource exists only once
            // the XAML has loaded; a resource of another type under this key makes the cast throw.
            _MainWindowViewModel = (MainWindowViewModel)this.Resources["MainWindowViewModel"];
            this.DataContext = _MainWindowViewModel;

        }



        #region "Header"
        private void MenuItemWikiPage_Click(object sender, RoutedEventArgs e)
        {
            bool success;
            Logger log;
            bool wasExecuted;

            // success and wasExecuted are not read; the returned log is appended on every click
            // with no null check, unlike the selection handlers below.
            success = _MainWindowViewModel.openWikiPage(out log, out wasExecuted);

            _MainWindowViewModel._log.Add(log);
        }


        private void MenuItemPDF_Click(object sender, RoutedEventArgs e)
        {
            bool success;
            Logger log;
            bool wasExecuted;

            // Same steps as the wiki page handler, calling the help document method instead.
            success = _MainWindowViewModel.openHelpDoc(out log, out wasExecuted);

            _MainWindowViewModel._log.Add(log);
        }

        private void MenuItemVideo_Click(object sender, RoutedEventArgs e)
        {
            bool success;
            Logger log;
            bool wasExecuted;

            // Same steps as the wiki page handler, calling the help video method instead.
            success = _MainWindowViewModel.openHelpVideo(out log, out wasExecuted);

            _MainWindowViewModel._log.Add(log);
        }

        private void MenuItemAbout_Click(object sender, RoutedEventArgs e)
        {
            bool success;
            Logger log;
            bool wasExecuted;

            // Same steps as the wiki page handler, calling the about dialog method instead.
            success = _MainWindowViewModel.openAboutDlg(out log, out wasExecuted);

            _MainWindowViewModel._log.Add(log);
        }

        #endregion


        #region "Worksheets"


        #region "WorkSpaceTemplates"
        private void BtnSelectWorkSpace_Click(object sender, RoutedEventArgs e)
        {
            // new IntPtr() equals IntPtr.Zero, and it stays zero unless isProjectWise is true, so
            // the view model receives a real window handle only in that mode.
            IntPtr handleWindow = new IntPtr();

            if (_MainWindowViewModel.isProjectWise == true)
            {
                // GetWindow(this) returns this window itself, and WindowInteropHelper.Handle gives
                // its Win32 handle, which exists here because the window is already shown when a
                // button can be clicked.
                Window windowOwner = System.Windows.Window.GetWindow(this);
                System.Windows.Interop.WindowInteropHelper windowClassHand = new System.Windows.Interop.WindowInteropHelper(windowOwner);
                handleWindow = windowClassHand.Handle;
            }

            bool success;
            Logger log;

            success = _MainWindowViewModel.selectWorkSpace(out log, handleWindow);
            // A log is recorded only on failure and only when one is returned, so a successful
            // selection adds nothing to the results.
            if (success == false)
            {
                if (log != null)
                {
                    _MainWindowViewModel._log.Add(log);
                }
            }
        }


        private void BtnSelectWorkSetCFGs_Click(object sender, RoutedEventArgs e)
        {
            // Same handle and logging steps as the workspace button, calling selectWorkSetCFGLoc.
            IntPtr handleWindow = new IntPtr();

            if (_MainWindowViewModel.isProjectWise == true)
            {
                Window windowOwner = System.Windows.Window.GetWindow(this);
                System.Windows.Interop.WindowInteropHelper windowClassHand = new System.Windows.Interop.WindowInteropHelper(windowOwner);
                handleWindow = windowClassHand.Handle;
            }

            bool success;
            Logger log;

            success = _MainWindowViewModel.selectWorkSetCFGLoc(out log, handleWindow);
            if (success == false)
            {
                if (log != null)
                {
                    _MainWindowViewModel._log.Add(log);
                }
            }
        }
        #endregion


        #region "modifyLocation"
        private void BtnSelectWorkSetLoc_Click(object sender, RoutedEventArgs e)
        {
            // Same handle and logging steps as the workspace button, calling selectWorkSetLoc.
            IntPtr handleWindow = new IntPtr();

            if (_MainWindowViewModel.isProjectWise == true)
            {
                Window windowOwner = System.Windows.Window.GetWindow(this);
                System.Windows.Interop.WindowInteropHelper windowClassHand = new System.Windows.Interop.WindowInteropHelper(windowOwner);
                handleWindow = windowClassHand.Handle;
            }

            bool success;
            Logger log;

            success = _MainWindowViewModel.selectWorkSetLoc(out log, handleWindow);
            if (success == false)
            {
                if (log != null)
                {
                    _MainWindowViewModel._log.Add(log);
                }
            }
        }
        #endregion


        #region "modifyWorkSetLocation"
        private void BtnSelect_Click(object sender, RoutedEventArgs e)
        {
            // Same handle and logging steps as the workspace button, calling selectmodWorkSetLoc.
            IntPtr handleWindow = new IntPtr();

            if (_MainWindowViewModel.isProjectWise == true)
            {
                Window windowOwner = System.Windows.Window.GetWindow(this);
                System.Windows.Interop.WindowInteropHelper windowClassHand = new System.Windows.Interop.WindowInteropHelper(windowOwner);
                handleWindow = windowClassHand.Handle;
            }

            bool success;
            Logger log;

            success = _MainWindowViewModel.selectmodWorkSetLoc(out log, handleWindow);
            if (success == false)
            {
                if (log != null)
                {
                    _MainWindowViewModel._log.Add(log);
                }
            }
        }
        #endregion
        #endregion


        #region "Project Info"

        #region "SurveyFolders"
        private void BtnAddSurvFolder_Click(object sender, RoutedEventArgs e)
        {
            bool success;

            // The add result is not checked; validateSurveyFolders runs after every add so the
            // list is rechecked either way.
            success = _MainWindowViewModel.addSurvFolder();
            _MainWindowViewModel.validateSurveyFolders();


        }

        private void BtnRemoveCurSurvFolder_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement senderElement = sender as FrameworkElement;
            // The button's DataContext is the SurveyFolder bound to its row in the item template;
            // the direct cast throws if the button is placed in a template bound to another type.
            SurveyFolder currentElement = (SurveyFolder)senderElement.DataContext;

            bool success = _MainWindowViewModel.removeCurSurvFolder(currentElement);

            _MainWindowViewModel.validateSurveyFolders();
        }

        private void BtnShareSurvFolder_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement senderElement = sender as FrameworkElement;
            SurveyFolder currentElement = (SurveyFolder)senderElement.DataContext;

            // Sharing is followed by no validation, unlike add and remove.
            bool success = _MainWindowViewModel.SharedAccessDialog(currentElement);

        }

        #endregion

        #region "EngineerFolders"

        private void BtnShareEngFolder_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement senderElement = sender as FrameworkElement;
            // Same lookup as for survey folders, but the row item here is an EngineerFolder.
            EngineerFolder currentElement = (EngineerFolder)senderElement.DataContext;

            bool success = _MainWindowViewModel.SharedAccessDialog(currentElement);

        }


        private void BtnaddEngFolder_Click(object sender, RoutedEventArgs e)
        {
            bool success;

            success = _MainWindowViewModel.addEngFolder();
            // As with survey folders, validation runs after every add regardless of the result.
            _MainWindowViewModel.validateEngFolders();
        }

        private void BtnRemoveCurEngFolder_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement senderElement = sender as FrameworkElement;
            EngineerFolder currentElement = (EngineerFolder)senderElement.DataContext;

            bool success = _MainWindowViewModel.removeCurEngFolder(currentElement);

            _MainWindowViewModel.validateEngFolders();
        }
        #endregion

        #region "StructureFolders"
        private void BtnaddSructFolder_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement senderElement = sender as FrameworkElement;
            // The add-structure button sits in the engineer folder's template, so its DataContext
            // is the parent EngineerFolder rather than a Structure.
            EngineerFolder engFolderElement = (EngineerFolder)senderElement.DataContext;

            bool success = _MainWindowViewModel.addStructure(engFolderElement);

            // allowCreate is cleared after every add whatever the result, and no structure
            // validation runs here, unlike the remove handler.
            _MainWindowViewModel.allowCreate = false;
        }

        private void BtnremoveCurStructFolder_Click(object sender, RoutedEventArgs e)
        {
            FrameworkElement senderElement = sender as FrameworkElement;

            FrameworkElement elementParent = senderElement.Parent as FrameworkElement;
            // These steps climb from the Remove Structure button to the engineer folder's item.
            // Parent gives the row panel at the root of the inner template, then two visual-tree
            // steps up reach an element whose DataContext is the EngineerFolder. If the nesting in the engineer
            // or structure DataTemplate changes, the cast will fail or pick the wrong object.
            FrameworkElement elementgrandParent = VisualTreeHelper.GetParent(elementParent) as FrameworkElement;
            FrameworkElement elementgrandParentofParent = VisualTreeHelper.GetParent(elementgrandParent) as FrameworkElement;

            // The button's own DataContext is the Structure row; both it and the engineer folder
            // found above are passed so the view model knows which folder's list to remove it
            // from.
            Structure currentStucture = (Structure)senderElement.DataContext;
            EngineerFolder currentEngineerFolder = (EngineerFolder)elementgrandParentofParent.DataContext;

            bool success = _MainWindowViewModel.removeCurStructFolder(currentEngineerFolder, currentStucture);

            _MainWindowViewModel.validateStructureFolders();
        }
        #endregion

        #endregion






        #region "create/modify"

        // Create a new worksheet
        private void BtnCreateWorkSet_Click(object sender, RoutedEventArgs e)
        {
            // createModify returns a Task that is not awaited, so the handler returns at once and
            // an exception inside the task is not observed here.
            Task<bool> success = _MainWindowViewModel.createModify();
        }
        #endregion


        #region "results"


        private void ExpendResults_Expanded(object sender, RoutedEventArgs e)
        {
            // Row 2 of mainGrid is resized with the results expander: 100 device-independent units
            // when expanded, back to 30 when collapsed.
            mainGrid.RowDefinitions[2].Height = new GridLength(100);
        }

        private void ExpendResults_Collapsed(object sender, RoutedEventArgs e)
        {
            mainGrid.RowDefinitions[2].Height = new GridLength(30);
        }


        private void BtnCopyResults_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                StringBuilder sb = new StringBuilder();

                // Each log entry contributes one line holding its message; entries "a" and "b"
                // give "a", newline, "b", newline.
                foreach (var entry in _MainWindowViewModel._log)
                {
                    sb.AppendLine(entry.message);
                }

                // Clipboard access can throw when another process holds the clipboard; the empty
                // catch discards that and any other error, so a failed copy shows no message.
                System.Windows.Clipboard.SetText(sb.ToString());
            }
            catch
            {
            }
        }
        #endregion

        #region "AddExternal"
        private void BtnAddExternal_Click(object sender, RoutedEventArgs e)
        {
            // The dialog receives the same view model instance, so its changes are visible in this
            // window; setting Owner ties it to this window and ShowDialog blocks until it closes.
            var dialog = new CreateExternal(_MainWindowViewModel);
            dialog.Owner = this;
            dialog.ShowDialog();
        }
        #endregion

        #region "conectedproj"
        private void BtnConnectedProjUsers_Click(object sender, RoutedEventArgs e)
        {
            // Same modal pattern as the external dialog, sharing the same view model.
            var dialog = new connectedUsers(_MainWindowViewModel);
            dialog.Owner = this;
            dialog.ShowDialog();
        }


        #endregion

    }
}

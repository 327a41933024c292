/*
 * Shows the About window, with a fixed program name and the version from GlobalVars.AppVersion.
 */
using System.Windows;

using VelveZo.Globals;

namespace VelveZo.Views
{
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            txtName.Text = "Create WorkSet";
            txtVersion.Text = GlobalVars.AppVersion;
        }
    }
}

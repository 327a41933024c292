/*
 * Fills the About window's name and version fields from MyGlobals once its XAML is loaded.
 */
using System.Windows;

namespace RenvaBex
{
    public partial class About : Window
    {
        public About()
        {
            InitializeComponent();
            txtName.Text = MyGlobals.AppName;
            txtVersion.Text = MyGlobals.AppVersion;
        }
    }
}

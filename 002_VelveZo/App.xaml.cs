using System.Windows;

namespace VelveZo
{
    public partial class App : Application
    {
    }
}

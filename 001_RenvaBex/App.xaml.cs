using System.Windows;

namespace RenvaBex
{
    public partial class App : Application
    {
    }
}

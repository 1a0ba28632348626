using System.Windows;

namespace WPFapp
{
    public partial class App : Application
    {
    }
}

using System.Windows;

namespace Uninstaller
{
    /// <summary>
    /// App.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class App : Application
    {
    }
}

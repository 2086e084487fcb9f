using System.Windows;

namespace FirstcareImporter
{
    /// <summary>
    /// App.xaml に対するインタラクション ロジック
    /// </summary>
    public partial class App : Application
    {
    }
}

// Stand-in for ModernUI for WPF, which the NuGet registry here does not serve.
using System.Windows;

namespace FirstFloor.ModernUI.Windows.Controls
{
    /// <summary>
    /// A plain window.
    /// </summary>
    public class ModernWindow : Window
    {
    }
}

/*
 * Shows a settings window that only builds its markup-defined content and holds no logic.
 */
using System.Configuration;
using System.Windows;
using System.Windows.Controls;

namespace SocketQ;
/// <summary>
/// Interaction logic for Setting.xaml
/// </summary>
public partial class Setting : Window
{
    public Setting()
    {
        InitializeComponent();
    }
}

using System.Windows;

namespace SocketQ;

/// <summary>
/// Interaction logic for App.xaml
/// </summary>
public partial class App : Application
{
}

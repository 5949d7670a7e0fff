/*
 * Settings window that lists every screen in both combo boxes, preselects the first for the
 * operator and the second for the display, and confirms on Save.
 */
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
        LoadMonitors();
    }

    private void Close_Click(object sender, RoutedEventArgs e)
    {
        Close();
    }
    private void LoadMonitors()
    {
        var screens = System.Windows.Forms.Screen.AllScreens;

        for (int i = 0; i < screens.Length; i++)
        {
            var screen = screens[i];
            string display = $"Monitor {i + 1} - {screen.Bounds.Width}x{screen.Bounds.Height}";

            cmbOperatorMonitor.Items.Add(display);
            cmbDisplayMonitor.Items.Add(display);
        }

        if (screens.Length > 0)
            cmbOperatorMonitor.SelectedIndex = 0;

        if (screens.Length > 1)
            cmbDisplayMonitor.SelectedIndex = 1;
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        MessageBox.Show(
            this,
            "تنظیمات نمایشگرها ثبت گردید",
            "سوکِت",
            MessageBoxButton.OK,
            MessageBoxImage.Information
        );

        Close();
    }

}

/*
 * Lock window shown while the trial is over. Entering the right code activates the licence and
 * closes the window, while its close button shuts the whole application down.
 */
using SocketQ.Models;
using System.Windows;

namespace SocketQ;
/// <summary>
/// Interaction logic for Locker.xaml
/// </summary>
public partial class Locker : Window
{
    public Locker()
    {
        InitializeComponent();
    }
    private void CloseButton_Click(object sender, RoutedEventArgs e)// برای قفل پنجره وقتی که برنامه منقضی شده:بستن سایر پنجره ها
    {
        foreach (Window window in Application.Current.Windows)
        {
            if (window != this)
                window.Close();
        }

        Application.Current.Shutdown();

        base.OnClosed(e);
    }

    private void Save_Click(object sender, RoutedEventArgs e)
    {
        // Only an exact match of the trimmed input against the fixed code activates. MainWindow
        // checks LicenseManager.IsTrialExpired again after this dialog returns and shuts down if
        // it still reports expiry.
        if (txtCode.Text.Trim() == "ACTIVATION-CODE-PLACEHOLDER")
        {
            LicenseManager.Activate();
            MessageBox.Show(
                "اعتبار نرم افزار تایید شد",
                "سوکِت",
                MessageBoxButton.OK,
                MessageBoxImage.Information);

            this.Close();

        }
        else
        {
            MessageBox.Show(
                "کد فعال سازی نامعتبر است",
                "سوکِت",
                MessageBoxButton.OK,
                MessageBoxImage.Error);
        }
    }
}

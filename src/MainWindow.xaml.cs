/*
 * Runs the reception desk: it loads the saved queue, gates startup on the trial licence, issues
 * tickets through CustomerWindow and calls them onto the hall Monitor. QueueData is the one store
 * that every action changes and then writes back with DataService.Save. ticketNumber and
 * waitingCount mirror it and must stay in step with it. Tickets can only be called once the
 * monitor is open, and end of day exports the tickets to an Excel workbook.
 */
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Media;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Input;
using ClosedXML.Excel;
using Microsoft.Win32;
using SocketQ.Models;
using SocketQ.Services;

namespace SocketQ;

public partial class MainWindow : Window
{
    /// <summary>
    /// Replaced wholesale by LoadData and ClearQueue_Click. Tickets keeps issue order, which lets
    /// NextTicket_Click call the oldest waiting ticket first.
    /// </summary>
    private QueueData queueData = new QueueData();
    /// <summary>
    /// Last issued id, restored from LastTicketNumber so numbering continues after a restart; 0
    /// makes the next ticket 1.
    /// </summary>
    private int ticketNumber = 0;
    private int waitingCount = 0;
    private Monitor? monitorWindow;
    /// <summary>
    /// Set when the monitor is opened or activated and cleared when it closes; NextTicket_Click
    /// refuses to call a ticket without it.
    /// </summary>
    private bool isMonitorReady = false;
    /// <summary>
    /// Compared as an exact string with the remote text, so any difference, older or newer, shows
    /// the update item.
    /// </summary>
    private const string CurrentVersion = "1.0.0";

    public MainWindow()
    {
        InitializeComponent();

        LoadData();

        // An expired trial blocks here on the Locker dialog. The check runs again afterwards, so
        // construction continues only if it no longer reports expiry; otherwise the application
        // shuts down and the constructor returns.
        if (LicenseManager.IsTrialExpired())
        {
            var locker = new Locker();

            locker.ShowDialog();

            if (LicenseManager.IsTrialExpired())
            {
                Application.Current.Shutdown();
                return;
            }
        }

        // بررسی بروزرسانی در پس‌زمینه (بدون مسدودسازی رابط کاربری)
        this.Loaded += async (_, _) => await CheckForUpdatesAsync();
    }

    /// <summary>
    /// Only Ctrl on its own counts, because Modifiers must equal Control exactly, so Ctrl+Shift+N
    /// does not open the dialog.
    /// </summary>
    private void Window_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.N && Keyboard.Modifiers == ModifierKeys.Control)
        {
            NewTicket_Click(null, null);
        }
    }

    private void License_Click(object sender, RoutedEventArgs e)
    {
        if (LicenseManager.IsActivated())
        {
            MessageBox.Show(
                "وضعیت لایسنس: فعال شده",
                "لایسنس",
                MessageBoxButton.OK,
                MessageBoxImage.Information);

            return;
        }

        // The trial start is read as text from the roaming application data folder and must parse
        // as a DateTime.
        string trialFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData),
            "SocketQ",
            "trial.dat");

        if (File.Exists(trialFile))
        {
            string dateText = File.ReadAllText(trialFile);
            DateTime startDate = DateTime.Parse(dateText);

            // Whole days left, truncated: a trial started 1.5 days ago has 1.5 days left and shows
            // 1. Once past the end, the negative result is clamped to 0.
            int remainingDays =
                (startDate.AddDays(3) - DateTime.Now).Days;

            if (remainingDays < 0)
                remainingDays = 0;

            MessageBox.Show(
                $"نسخه آزمایشی\n\nزمان باقی‌مانده: {remainingDays} روز",
                "لایسنس",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
        else
        {
            MessageBox.Show(
                "نسخه آزمایشی هنوز شروع نشده است",
                "لایسنس",
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }
    }

    #region Check Update
    /// <summary>
    /// Awaited from the Loaded handler so startup is not delayed. The 5-second timeout bounds the
    /// wait, and any failure, offline or timed out, leaves the menu item unchanged.
    /// </summary>
    private async Task CheckForUpdatesAsync()
    {
        try
        {
            using var client = new HttpClient();
            client.Timeout = TimeSpan.FromSeconds(5);

            var remoteVersion = (await client.GetStringAsync("https://updates.example/app/update.txt"))
                                .Trim();

            if (!string.IsNullOrWhiteSpace(remoteVersion) &&
                remoteVersion != CurrentVersion)
            {
                UpdateMenuItem.Visibility = Visibility.Visible;
            }
        }
        catch
        {
            // در صورت قطع اینترنت یا خطا برنامه بدون مشکل اجرا می‌شود
        }
    }

    private void UpdateMenuItem_Click(object sender, RoutedEventArgs e)
    {
        Process.Start(new ProcessStartInfo
        {
            FileName = "https://updates.example/app",
            UseShellExecute = true
        });
    }
    #endregion Check Update
    #region مدیریت داده‌ها و صف

    /// <summary>
    /// waitingCount is counted from the loaded tickets rather than stored, so it starts in step
    /// with the data.
    /// </summary>
    private void LoadData()
    {
        queueData = DataService.Load();
        ticketNumber = queueData.LastTicketNumber;

        waitingCount = queueData.Tickets.Count(x => !x.IsCalled);
        txtWaiting.Text = $"تعداد افراد منتظر: {waitingCount} نفر";
    }

    private void SaveData() => DataService.Save(queueData);

    /// <summary>
    /// Changes nothing unless the dialog returns true. Then it increments the id, stores it as
    /// LastTicketNumber, appends an uncalled ticket, updates the waiting count and saves before
    /// confirming. Example: after ticket 7 the next visitor gets Id 8 and Number 008.
    /// </summary>
    private void NewTicket_Click(object sender, RoutedEventArgs e)
    {
        CustomerWindow dialog = new CustomerWindow();
        dialog.Owner = this;

        bool? result = dialog.ShowDialog();

        if (result != true)
            return;

        ticketNumber++;

        string ticketNum = GenerateTicketNumber(ticketNumber);

        queueData.LastTicketNumber = ticketNumber;

        queueData.Tickets.Add(new Ticket
        {
            Id = ticketNumber,
            Number = ticketNum,
            CustomerName = dialog.CustomerName,
            IsCalled = false
        });

        waitingCount++;

        txtWaiting.Text = $"تعداد افراد منتظر: {waitingCount} نفر";

        SaveData();

        MessageBox.Show(
            $"نام: {dialog.CustomerName}\n" +
            $"شماره نوبت: {ticketNum}",
            "ثبت نوبت",
            MessageBoxButton.OK,
            MessageBoxImage.Information);
    }

    /// <summary>
    /// Closes every other window, the monitor and any open dialog included, then ends the
    /// application explicitly.
    /// </summary>
    protected override void OnClosed(EventArgs e)
    {
        foreach (Window window in Application.Current.Windows)
        {
            if (window != this)
                window.Close();
        }
        Application.Current.Shutdown();
        base.OnClosed(e);
    }

    /// <summary>
    /// Takes the first uncalled ticket in list order, marks it called, updates this window and the
    /// count, and saves. Only then does it pass the ticket to the monitor, whose SetNumber returns
    /// before its announcement finishes.
    /// </summary>
    private void NextTicket_Click(object sender, RoutedEventArgs e)
    {
        if (!isMonitorReady)
        {
            MessageBox.Show("ابتدا نمایشگر سالن را فعال کنید", "سوکِت", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Called tickets stay in the list, so null here means nobody is waiting.
        Ticket? ticket = queueData.Tickets.FirstOrDefault(x => !x.IsCalled);

        if (ticket == null)
        {
            MessageBox.Show("صف خالی است", "سوکِت", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        ticket.IsCalled = true;
        txtCurrentNumber.Text = ticket.Number;
        txtCounter.Text = "پذیرش - " + ticket.CustomerName;

        waitingCount--;
        txtWaiting.Text = $"تعداد افراد منتظر: {waitingCount} نفر";

        SaveData();

        monitorWindow.SetNumber(ticket.Number, ticket.CustomerName, "«لطفاً به پذیرش مراجعه کنید»", waitingCount);
    }

    /// <summary>
    /// A second click only activates the existing monitor. Otherwise a new one is placed borderless
    /// over the second entry of the screen list when there is more than one, then shown and
    /// maximized. With one screen it opens maximized wherever WPF places it.
    /// </summary>
    private void OpenMonitor_Click(object sender, RoutedEventArgs e)
    {
        if (monitorWindow != null)
        {
            monitorWindow.Activate();
            isMonitorReady = true;
            return;
        }

        monitorWindow = new Monitor();

        var screens = System.Windows.Forms.Screen.AllScreens;

        if (screens.Length > 1)
        {
            var tvScreen = screens[1];
            monitorWindow.WindowState = WindowState.Normal;
            monitorWindow.Left = tvScreen.Bounds.Left;
            monitorWindow.Top = tvScreen.Bounds.Top;
            monitorWindow.Width = tvScreen.Bounds.Width;
            monitorWindow.Height = tvScreen.Bounds.Height;
            monitorWindow.WindowStyle = WindowStyle.None;
        }

        monitorWindow.Show();
        monitorWindow.WindowState = WindowState.Maximized;
        isMonitorReady = true;

        // Clearing the field lets the next click build a fresh window, and the flag blocks calls
        // until then.
        monitorWindow.Closed += (_, _) =>
        {
            monitorWindow = null;
            isMonitorReady = false;
        };
    }

    private void ToggleWaiting_Click(object sender, RoutedEventArgs e)
    {
        txtWaiting.Visibility = txtWaiting.Visibility == Visibility.Visible ? Visibility.Hidden : Visibility.Visible;
    }

    private void Settings_Click(object sender, RoutedEventArgs e)
    {
        Setting settingsWindow = new Setting();
        settingsWindow.ShowDialog();
    }

    /// <summary>
    /// Also reached from the menu with a null event. After confirmation the data, counters and
    /// labels return to their initial values and the empty queue is saved, so numbering restarts at
    /// 001.
    /// </summary>
    private void ClearQueue_Click(object sender, MouseButtonEventArgs? e)
    {
        MessageBoxResult result = MessageBox.Show("تمام نوبت‌ها حذف شوند؟", "تایید حذف", MessageBoxButton.YesNo, MessageBoxImage.Warning);

        if (result != MessageBoxResult.Yes)
            return;

        queueData = new QueueData();
        ticketNumber = 0;
        waitingCount = 0;

        txtCurrentNumber.Text = "000";
        txtCounter.Text = "پذیرش";
        txtWaiting.Text = "تعداد افراد منتظر: 0 نفر";

        SaveData();

        MessageBox.Show("صف پاک شد", "سوکِت", MessageBoxButton.OK, MessageBoxImage.Information);
    }

    /// <summary>
    /// Pads to three digits: 5 gives 005, 42 gives 042, and 1234 stays 1234.
    /// </summary>
    private string GenerateTicketNumber(int number) => $"{number:000}";

    #endregion

    #region Save Report & End of Day

    /// <summary>
    /// Lays out a right-to-left sheet with a merged title, a merged timestamp, a header on row 4
    /// and one bordered row per ticket from row 5 in list order, called or waiting. Cancelling the
    /// dialog writes nothing; a file that cannot be written shows an error instead of the success
    /// notice. Example: three tickets fill rows 5 to 7.
    /// </summary>
    private void SaveDailyReport()
    {
        SaveFileDialog saveFileDialog = new SaveFileDialog
        {
            Title = "ذخیره گزارش نوبت‌های امروز",
            Filter = "Excel File (*.xlsx)|*.xlsx",
            FileName = $"گزارش نوبت های امروز {DateTime.Now:yyyy-MM-dd}"
        };

        if (saveFileDialog.ShowDialog() != true)
            return;

        using XLWorkbook workbook = new XLWorkbook();
        var worksheet = workbook.Worksheets.Add("گزارش");

        worksheet.RightToLeft = true;

        // ===== عنوان اصلی گزارش =====
        worksheet.Cell(1, 1).Value = "گزارش نوبت های SocketQ";
        worksheet.Range(1, 1, 1, 3).Merge();

        worksheet.Cell(1, 1).Style.Font.Bold = true;
        worksheet.Cell(1, 1).Style.Font.FontSize = 16;
        worksheet.Cell(1, 1).Style.Alignment.Horizontal =
            XLAlignmentHorizontalValues.Center;

        // ===== تاریخ =====
        worksheet.Cell(2, 1).Value =
            $"تاریخ: {DateTime.Now:yyyy/MM/dd HH:mm}";

        worksheet.Range(2, 1, 2, 3).Merge();

        worksheet.Cell(2, 1).Style.Alignment.Horizontal =
            XLAlignmentHorizontalValues.Center;

        // ===== هدر جدول =====
        int headerRow = 4;

        worksheet.Cell(headerRow, 1).Value = "شماره نوبت";
        worksheet.Cell(headerRow, 2).Value = "نام مشتری";
        worksheet.Cell(headerRow, 3).Value = "وضعیت";

        var header = worksheet.Range(headerRow, 1, headerRow, 3);

        header.Style.Font.Bold = true;

        header.Style.Fill.BackgroundColor = XLColor.LightGray;

        header.Style.Border.OutsideBorder =
            XLBorderStyleValues.Thin;

        header.Style.Border.InsideBorder =
            XLBorderStyleValues.Thin;

        header.Style.Alignment.Horizontal =
            XLAlignmentHorizontalValues.Center;

        // ===== داده‌ها =====
        int row = headerRow + 1;

        foreach (var ticket in queueData.Tickets)
        {
            string status = ticket.IsCalled ? "فراخوانی شده" : "در انتظار";

            worksheet.Cell(row, 1).Value = ticket.Number;
            worksheet.Cell(row, 2).Value = ticket.CustomerName;
            worksheet.Cell(row, 3).Value = status;

            // خطوط جدول
            var dataRange = worksheet.Range(row, 1, row, 3);

            dataRange.Style.Border.OutsideBorder =
                XLBorderStyleValues.Thin;

            dataRange.Style.Border.InsideBorder =
                XLBorderStyleValues.Thin;

            dataRange.Style.Alignment.Horizontal =
                XLAlignmentHorizontalValues.Center;

            row++;
        }

        worksheet.Style.Font.FontName = "Tahoma";
        worksheet.Style.Font.FontSize = 12;

        // عرض ستون‌ها
        worksheet.Column(1).Width = 15;
        worksheet.Column(2).Width = 30;
        worksheet.Column(3).Width = 20;

        // ارتفاع ردیف‌ها
        worksheet.Rows().Height = 22;

        try
        {
            workbook.SaveAs(saveFileDialog.FileName);
        }
        catch (Exception ex) when (ex is IOException or UnauthorizedAccessException)
        {
            MessageBox.Show("ذخیره گزارش ممکن نشد:\n\n" + ex.Message, "سوکِت", MessageBoxButton.OK, MessageBoxImage.Error);
            return;
        }

        MessageBox.Show(
            "گزارش با موفقیت ذخیره شد.\n\n" +
            "مسیر:\n" +
            saveFileDialog.FileName,
            "سوکِت",
            MessageBoxButton.OK,
            MessageBoxImage.Information);
    }

    private void ClearQueueMenu_Click(object sender, RoutedEventArgs e)
    {
        ClearQueue_Click(sender, null);
    }

    /// <summary>
    /// An empty queue shows a notice instead of the save dialog. Exporting leaves the queue as it
    /// is; clearing it is a separate action.
    /// </summary>
    private void EndDay_Click(object sender, RoutedEventArgs e)
    {
        if (queueData.Tickets.Count == 0)
        {
            MessageBox.Show("امروز هیچ نوبتی ثبت نشده است", "سوکِت", MessageBoxButton.OK, MessageBoxImage.Information);
            return;
        }
        SaveDailyReport();
    }

    #endregion
    /// <summary>
    /// About and Help open as owned modal dialogs that block this window until closed.
    /// </summary>
    private void About_Click(object sender, RoutedEventArgs e)
    {
        About about = new About();
        about.Owner = this;
        about.ShowDialog();
    }

    private void Help_Click(object sender, RoutedEventArgs e)
    {
        Help help = new Help();
        help.Owner = this;
        help.ShowDialog();
    }
}

/*
 * Modal dialog that asks for a visitor's name and returns it to the caller through CustomerName
 * and DialogResult. Pressing Enter in the text box acts the same as the save button.
 */
using System.Windows;
using System.Windows.Input;

namespace SocketQ;

public partial class CustomerWindow : Window
{
    public string CustomerName { get; private set; } = "";

    public CustomerWindow()
    {
        InitializeComponent();

        this.Loaded += (s, e) =>
        {
            txtName.Focus();
        };
    }
    private void Window_Loaded(object sender, RoutedEventArgs e)
    {
        txtName.Focus();
    }

    private void txtName_KeyDown(object sender, KeyEventArgs e)
    {
        if (e.Key == Key.Enter)
        {
            Save_Click(null, null);
        }
    }

    private void Save_Click(object? sender, RoutedEventArgs? e)
    {
        if (string.IsNullOrWhiteSpace(txtName.Text))
        {
            MessageBox.Show("نام مراجعه کننده را وارد کنید", "خطا", MessageBoxButton.OK, MessageBoxImage.Warning);
            return;
        }

        // Setting DialogResult closes the dialog and makes ShowDialog return true, so the caller
        // reads CustomerName only after this trimmed value has been stored.
        CustomerName = txtName.Text.Trim();
        DialogResult = true;
    }

    private void Cancel_Click(object sender, RoutedEventArgs e)
    {
        DialogResult = false;
    }
}

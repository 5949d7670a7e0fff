/*
 * Shows a help window, opened modally from the main window, that its close button dismisses.
 */
using System.Windows;

namespace SocketQ
{
    public partial class Help : Window
    {
        public Help()
        {
            InitializeComponent();
        }
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }

}

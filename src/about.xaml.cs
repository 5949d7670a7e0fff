/*
 * Shows a modal information window that closes itself when its close button is clicked.
 */
using System.Windows;

namespace SocketQ
{
    public partial class About : Window
    {
        private void Close_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        public About()
        {
            InitializeComponent();
        }
    }
}

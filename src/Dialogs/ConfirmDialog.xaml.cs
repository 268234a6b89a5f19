/*
 * Yes/no prompt showing the given title and message. Each button only sets DialogResult; on a
 * window opened with ShowDialog this closes it, and ShowDialog returns that value: true for Yes,
 * false for No.
 */
using System.Windows;
using System.Windows.Controls;

namespace ObreRel.Dialogs
{
    /// <summary>
    /// Interaction logic for ConfirmDialog.xaml
    /// </summary>
    public partial class ConfirmDialog : Window
    {
        private MainWindowViewModel _mvm;
        public ConfirmDialog(string title, string message)
        {
            InitializeComponent();
            TitleText.Text = title;
            MessageText.Text = message;

            _mvm = new MainWindowViewModel();
        }
        private void Yes_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = true;
        }

        private void No_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
        }
    }
}

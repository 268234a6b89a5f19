/*
 * Modal password entry whose view model decides when to close and with which result. The password
 * box text is copied into the view model on every change, because PasswordBox.Password is not a
 * bindable property.
 */
using System.Windows;
using System.Windows.Controls;
using ObreRel.Dialogs.Code;

namespace ObreRel.Dialogs
{
    /// <summary>
    /// Interaction logic for ChangePasswordDialog.xaml
    /// </summary>
    public partial class ChangePasswordDialog : Window
    {
        public ChangePasswordDialog()
        {
            InitializeComponent();
            var _vm = new ChangePasswordViewModel();
            DataContext = _vm;

            _vm.RequestClose += (result) =>
            {
                DialogResult = result;
                Close();
            };

            PasswordBox.PasswordChanged += (s, e) =>
            {
                _vm.NewPassword = PasswordBox.Password;
            };
        }
        /// <summary>
        /// Read by callers after ShowDialog returns true.
        /// </summary>
        public string NewPassword => PasswordBox.Password;
    }
}

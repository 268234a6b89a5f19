/*
 * Holds a new password typed into a dialog and ends it through RequestClose: true from the update
 * command, false from the close command.
 */
using ObreRel.Code.BaseClasses;
using System;
using System.Windows;
using System.Windows.Input;

namespace ObreRel.Dialogs.Code
{
    public class ChangePasswordViewModel
    {
        public string NewPassword { get; set; }

        public ICommand CmdUpdatePassword { get; }
        public ICommand CmdClose { get; }

        public event Action<bool> RequestClose;

        public ChangePasswordViewModel()
        {
            CmdUpdatePassword = new RelayCommand(_ => UpdatePassword());
            CmdClose = new RelayCommand(_ => RequestClose?.Invoke(false));
        }

        private void UpdatePassword()
        {
            // A blank or whitespace-only password does nothing, so the dialog stays open.
            if (!string.IsNullOrWhiteSpace(NewPassword))
            {
                RequestClose?.Invoke(true);
            }
        }
    }
}

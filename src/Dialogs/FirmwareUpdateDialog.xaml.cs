/*
 * Modal window for choosing a firmware file. Its view model receives the dialog service, holds the
 * path and closes the window with the result it chooses. Once ShowDialog returns, callers read
 * SelectedFile, which is taken from the DataContext cast back to that view model.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using ObreRel.Dialogs.Code;

namespace ObreRel.Dialogs
{
    /// <summary>
    /// Interaction logic for FirmwareUpdateDialog.xaml
    /// </summary>
    public partial class FirmwareUpdateDialog : Window
    {
        public string SelectedFile => ((FirmwareUpdateViewModel)DataContext).FilePath;

        public FirmwareUpdateDialog(IDialogService dialogService)
        {
            InitializeComponent();
              
            var vm = new FirmwareUpdateViewModel(dialogService);
            DataContext = vm;

            // Close dialog when requested from VM
            vm.RequestClose += (result) =>
            {
                DialogResult = result;
                Close();
            };
        }
    }
}

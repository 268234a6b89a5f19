/*
 * Shows the given text through its view model. When the view model raises RequestClose, the window
 * closes with DialogResult true, so ShowDialog returns true on that path.
 */
using System.Windows;
using System.Windows.Controls;
using ObreRel.Dialogs.Code;

namespace ObreRel.Dialogs
{
    /// <summary>
    /// Interaction logic for ExtractedDataDialog.xaml
    /// </summary>
    public partial class ExtractedDataDialog : Window
    {
        public ExtractedDataDialog(string data)
        {
            InitializeComponent();
            var _vm = new ExtractedDataDialogViewModel(data);
            DataContext = _vm;

            _vm.RequestClose += () =>
            {
                DialogResult = true;
                Close();
            };
        }
    }
}

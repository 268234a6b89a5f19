/*
 * Hosts the key-setting view model for one sensor. When that view model raises RequestClose, the
 * window closes with DialogResult true, so ShowDialog returns true on that path.
 */
using System.Windows;
using System.Windows.Controls;
using ObreRel.Dialogs.Code;
using ObreRel.Tabs.Code;

namespace ObreRel.Dialogs
{
    /// <summary>
    /// Interaction logic for SetKeyDialog.xaml
    /// </summary>
    public partial class SetKeyDialog : Window
    {
        public SetKeyDialog(SensorViewModel sensor)
        {
            InitializeComponent();

            var _vm = new SetKeyDialogViewModel(sensor);
            DataContext = _vm;

            _vm.RequestClose += () =>
            {
                DialogResult = true;
                Close();
            };
        }
    }
}

using System.Windows;
using System.Windows.Controls;

namespace ObreRel.Dialogs
{
    /// <summary>
    /// Interaction logic for InfoContainer.xaml
    /// </summary>
    public partial class InfoContainer : UserControl
    {
        /// <summary>
        /// User control with no logic of its own.
        /// </summary>
        public InfoContainer()
        {
            InitializeComponent();
        }
    }
}

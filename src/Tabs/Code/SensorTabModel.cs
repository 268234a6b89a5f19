using System.Net.Sockets;
using System.Windows;

namespace ObreRel.Tabs.Code
{
    // The Model for the SensorTabViewModel
    internal class SensorTabModel
    {
        private SensorTabViewModel _tabViewModel;

        /// <summary>
        /// Constructor for SensorTabModel class.
        /// Just register the ViewModel.
        /// </summary>
        /// <param name="tabVm">Instance for the SensorTabViewModel.</param>
        public SensorTabModel(SensorTabViewModel tabVm)
        {
            _tabViewModel = tabVm;
        }

        public void ResetCommandParams()
        {
            // Goes through the properties rather than the fields, so each reset raises change
            // notification for the value and its ShowParam flag.
            _tabViewModel.CommandParam1 = "";           // 1st command parameters
            _tabViewModel.CommandParam2 = "";           // 2nd command parameter
            _tabViewModel.CommandParam3 = "";           // 3rd command parameter
            _tabViewModel.CommandParam4 = "";           // 4th command parameter
        }
    }
}

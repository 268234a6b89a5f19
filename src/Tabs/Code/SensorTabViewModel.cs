using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using System.Windows;

namespace ObreRel.Tabs.Code
{
    public partial class SensorTabViewModel : ViewModelBase, IValidatableObject, INotifyPropertyChanged
    {
        // To be able to call methods in the MainWindow, all viewmodels are separated from the MainWindowViewModel.
        // Each viewmodel constructor is then called with its parrents viewmodel as parameter.
        private MainWindowViewModel _mwvm;          // ViewModel for M# device conntroll
        /// <summary>
        /// The view model for the single-sensor tab. CommandParam1 to CommandParam4 hold the fields
        /// that sensor commands take: manufacturer, serial number, device type, version.
        /// </summary>
        private SensorTabModel _model;              // A helper class for this viewmodel

        private string _commandParam1;              // Sensor manufacturer
        private string _commandParam2;              // Sensor serial number
        private string _commandParam3;              // Sensor device type
        private string _commandParam4;              // Sensor version
        private string _sensorResult;


        #region ViewModel Constructors
        /// <summary>
        /// A constructor that can take the parrents ViewModel as input.
        /// </summary>
        /// <param name="vm"></param>
        public SensorTabViewModel(MainWindowViewModel vm) : this()
        {
            // Establish a reference to the parents ViewModel
            _mwvm = vm;
        }
        #endregion ViewModel Constructors


        #region Properties
        /// <summary>
        /// Value set by the response from command 'LIST SENSORS'
        /// </summary>
        public string SensorResult
        {
            get { return _sensorResult; }
            set { SetProperty(ref _sensorResult, value); }
        }
        #endregion Properties
  }
}

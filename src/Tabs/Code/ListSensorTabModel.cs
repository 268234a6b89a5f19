using ObreRel.Tabs.Code;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;

namespace ObreRel.Tabs.Code {
    /// <summary>
    /// M of MVVM model for the ListSensorTab.
    /// </summary>
    internal class ListSensorTabModel {
        private ListSensorTabViewModel _tabViewModel;

        /// <summary>
        /// Default contructor.
        /// </summary>
        /// <param name="tabVm">The ViewModel managing this model.</param>
        public ListSensorTabModel(ListSensorTabViewModel tabVm) {
            _tabViewModel = tabVm;
        }

        /// <summary>
        /// Perform UpdateSensors on a seperate thread.
        /// </summary>
        /// <param name="sensors">The list of sensors to update.</param>
        /// <param name="sensorResult">The sensors string to update the list with.</param>
        /// <returns>Task</returns>
        public Task<int> UpdateSensorsAsync(ObservableCollection<SensorViewModel> sensors, string sensorResult) {
            return Task.Run(() => {
                return UpdateSensors(sensors, sensorResult);
            });
        }

        /// <summary>
        /// Update the list of sensors with a sensors string.
        /// </summary>
        /// <param name="sensors">The list of sensors to update.</param>
        /// <param name="sensorResult">The sensors string to update the list with.</param>
        /// <returns>The number of updated sensors.</returns>
        public int UpdateSensors(ObservableCollection<SensorViewModel> sensors, string sensorResult) {
            // Only CRLF splits lines; input using bare LF arrives as one line and matches at most
            // once.
            foreach (string line in sensorResult.Split("\r\n")) {
                string sensorValue = line;
                // Leading NUL characters are stripped so a line after a clear-all reply can still
                // match.
                while (sensorValue.StartsWith('\0')) { // remove null line on clear all sensors
                    sensorValue = sensorValue.Substring(1);
                }
                // Accepts three uppercase letters, a space, eight digits, then at least one more
                // character, e.g. "ABC 12345678 x".
                Regex r = new Regex("^[A-Z]{3} [0-9]{8}.+$");
                if (r.IsMatch(sensorValue)) {
                    SensorViewModel sensor = new(sensorValue);
                    // A sensor is identified by manufacturer and serial number; a match is updated
                    // in place instead of duplicated.
                    SensorViewModel? foundSensor = sensors.FirstOrDefault(s => s.Manufacturer == sensor.Manufacturer
                                                                                && s.SerialNumber == sensor.SerialNumber);

                    // Collection changes must run on the UI thread because the
                    // ObservableCollection is bound to the view.
                    Application.Current.Dispatcher.Invoke(() => {

                        if (foundSensor != null) {
                            foundSensor.UpdateSensorValues(sensorValue);
                        } else {
                            sensors.Add(sensor);
                        }
                    });
                }
            }
            // Returns the total sensor count after merging, not only the lines read in this call.
            return sensors.Count;
        }
    }
}

/*
 * Holds a fixed list of command names for a commands tab. Picking one sets an info text and up to
 * four parameter hints. Show flags, derived from which hints are non-blank, tell bindings which
 * inputs to display. A CommandsTabModel built in the constructor clears the old hints on every
 * selection before the new ones are written.
 */
using Prism.Mvvm;
using System.Collections.Generic;

namespace ObreRel.Tabs.Code {
    public class CommandsTabViewModel : BindableBase {

        /// <summary>
        /// The model keeps a back-reference to this view model and resets the hints through its
        /// public setters rather than the fields.
        /// </summary>
        private CommandsTabModel _commandsTabModel;

        public CommandsTabViewModel() {
            // Must be created before SelectedCommand is first assigned below, since that setter
            // calls into the model and would otherwise hit a null reference.
            _commandsTabModel = new CommandsTabModel(this);
            // The list order is the display order, and index 0 becomes the initial selection.
            CommandList.Add("Set IP");
            CommandList.Add("Get IP");
            CommandList.Add("Set gateway IP (?)");
            CommandList.Add("GET GW");
            CommandList.Add("SET IN PORT");
            CommandList.Add("GET IN PORT");
            CommandList.Add("SET OUT PORT");
            CommandList.Add("GET OUT PORT");
            CommandList.Add("SET MASK");
            CommandList.Add("GET MASK");
            CommandList.Add("GET MAC");
            CommandList.Add("ADD SENSOR");
            CommandList.Add("LIST SENSOR");
            CommandList.Add("LIST SENSORS");
            CommandList.Add("NUMBER OF SENSORS");
            CommandList.Add("CLEAR ALL SENSORS");
            CommandList.Add("DELETE SENSOR");
            CommandList.Add("SET AUTO");
            CommandList.Add("GET CONFIG");
            CommandList.Add("SAVE SETTINGS *");
            CommandList.Add("REBOOT");
            CommandList.Add("SET PASSWORD");
            CommandList.Add("LOGOUT");

            // Goes through the setter, so the info text and hints for the first command are filled
            // at startup.
            SelectedCommand = CommandList[0];
        }


        #region Properties

        private string _selectedCommand;

        public string SelectedCommand {
            get { return _selectedCommand; }
            set {
                // Clearing first keeps hints from the previous command from lingering. Each hint
                // that was non-blank raises its ShowParamN change when it is emptied.
                _commandsTabModel.ResetCommandParams();
                // Only five names have cases. Matching is exact and case-sensitive, so every other
                // list entry falls to the default branch with no hints.
                switch (value) {
                    case "Set IP": {
                            InfoField = "Set the IP for stuff and things.";
                            CommandParam1 = "Set the IP";
                            CommandParam2 = "Ask Alex if he likes this";
                            CommandParam3 = "Enter the serial number";
                            CommandParam4 = "Enter the serial number AGAIN";
                            break;
                        }
                    case "Get IP": {
                            InfoField = "Get the IP";
                            break;
                        }
                    case "Set gateway IP (?)": {
                            InfoField = "Hello :)";
                            CommandParam1 = "Set the gateway IP";
                            break;
                        }
                    case "GET GW": {
                            InfoField = "Hello :)";
                            break;
                        }
                    case "SET IN PORT": {
                            InfoField = "Hello :)";
                            break;
                        }
                    default: {

                            InfoField = "Error: 404, please contact the awesome Velsavo support desk";
                            break;
                        }
                }
                // ShowParamBox has no setter and the parameter setters notify only their own
                // ShowParamN, so the combined flag is announced here once all hints are settled.
                RaisePropertyChanged(nameof(ShowParamBox));
                // Stored last. Selecting the same name again still resets and refills the hints,
                // but raises no SelectedCommand change.
                SetProperty(ref _selectedCommand, value);
            }
        }

        private string _info;

        public string InfoField {
            get { return _info; }
            set { SetProperty(ref _info, value); }
        }

        /// <summary>
        /// Initialized inline so the constructor can Add to it. As a plain List, those additions
        /// raise no collection-change events.
        /// </summary>
        private List<string> _commandList = new();

        public List<string> CommandList {
            get { return _commandList; }
            set { SetProperty(ref _commandList, value); }
        }

        private string _commandParam1;

        public string CommandParam1 {
            get { return _commandParam1; }
            set {
                // SetProperty returns true only when the value actually changed, so ShowParam1 is
                // re-announced only then.
                if (SetProperty(ref _commandParam1, value))
                    RaisePropertyChanged(nameof(ShowParam1));
            }
        }


        private string _commandParam2;

        public string CommandParam2 {
            get { return _commandParam2; }
            set {
                if (SetProperty(ref _commandParam2, value)) {
                    RaisePropertyChanged(nameof(ShowParam2));
                }
            }
        }

        private string _commandParam3;

        public string CommandParam3 {
            get { return _commandParam3; }
            set {
                if (SetProperty(ref _commandParam3, value)) {
                    RaisePropertyChanged(nameof(ShowParam3));
                }
            }
        }

        /// <summary>
        /// Unlike the other three, this starts as an empty string. ShowParamN treats null and empty
        /// the same way.
        /// </summary>
        private string _commandParam4 = "";

        public string CommandParam4 {
            get { return _commandParam4; }
            set {
                if (SetProperty(ref _commandParam4, value)) {
                    RaisePropertyChanged(nameof(ShowParam4));
                }
            }
        }
        /// <summary>
        /// True when at least one parameter is non-blank, so a command with one to four hints
        /// shows the box.
        /// </summary>
        public bool ShowParamBox => ShowParam1 || ShowParam2 || ShowParam3 || ShowParam4;

        /// <summary>
        /// Whitespace-only hints count as blank; for example "  " gives false.
        /// </summary>
        public bool ShowParam1 => !string.IsNullOrWhiteSpace(_commandParam1);
        public bool ShowParam2 => !string.IsNullOrWhiteSpace(_commandParam2);
        public bool ShowParam3 => !string.IsNullOrWhiteSpace(_commandParam3);
        public bool ShowParam4 => !string.IsNullOrWhiteSpace(_commandParam4);


        #endregion


    }


}

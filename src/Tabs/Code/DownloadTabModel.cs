using ObreRel.Data;

namespace ObreRel.Tabs.Code {
    /// <summary>
    /// M of MVVM model for the DownloadTab.
    /// </summary>
    public class DownloadTabModel {
        private DownloadTabViewModel _viewModel;
        private MainWindowViewModel _mwvm;
        private bool _socketFound;

        /// <summary>
        /// Default contructor.
        /// </summary>
        /// <param name="vm">The ViewModel managing this model.</param>
        public DownloadTabModel(DownloadTabViewModel vm) {
            // _mwvm is never assigned in this class, so it stays null.
            _viewModel = vm;
        }

        /// <summary>
        /// The config file path to validate and use.
        /// </summary>
        public string FilePath { get; internal set; }

        /// <summary>
        /// Whether the socket has been setup properly.
        /// </summary>
        public bool SocketFound {
            get => _socketFound;
            set => _socketFound = value;
        }

        /// <summary>
        /// Connect the socket to be able to send data.
        /// </summary>
        public void ConnectToSocket() {
            // Sets the flag only; no connection is opened here.
            _socketFound = true;   // simulate successful connection
        }

        /// <summary>
        /// Disconnect the socket.
        /// </summary>
        public void DisconnectFromSocket() {
            _socketFound = false;
        }
    }
}

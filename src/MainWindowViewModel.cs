using System.Windows.Input;
using ObreRel.Dialogs;
using ObreRel.Dialogs.Code;
using ObreRel.Properties;
using ObreRel.Tabs.Code;

namespace ObreRel;

/// <summary>
/// View model of the main window: the login, the connection to the gateway, the tab view models
/// and the info bar. The constructor only builds the parts; nothing connects until Connect.
/// </summary>
public class MainWindowViewModel : ViewModelBase
{
    private readonly MainWindowModel _model;
    private string _pageTitle = "";
    private RelayCommand _cmdConnect;

    public MainWindowViewModel()
    {
        _model = new MainWindowModel(this);

        // The login starts from the address and port of the last successful login.
        DeviceConfig = new DeviceConfigViewModel();
        DeviceConfig.ConnectionIpAddress = UserSettings.Default.IpAddress;
        DeviceConfig.ConnectionTelnetPort = int.TryParse(UserSettings.Default.TelnetPort, out int port) ? port : 0;

        // DeviceConfig is made first, the status tab lists its collections.
        IDialogService dialogService = new DialogService();
        StatusTabVM = new StatusTabViewModel(this, dialogService);
        ListSensorTabVM = new ListSensorTabViewModel(this, dialogService);
        SensorTabVM = new SensorTabViewModel(this);
        DownloadTabVM = new DownloadTabViewModel(this);
        CommandsTabVM = new CommandsTabViewModel();
        InfoBarVM = new InfoContainerViewModel();
    }

    public DeviceConfigViewModel DeviceConfig { get; }
    public StatusTabViewModel StatusTabVM { get; }
    public ListSensorTabViewModel ListSensorTabVM { get; }
    public SensorTabViewModel SensorTabVM { get; }
    public DownloadTabViewModel DownloadTabVM { get; }
    public CommandsTabViewModel CommandsTabVM { get; }
    public InfoContainerViewModel InfoBarVM { get; }

    /// <summary>
    /// The link to the gateway, made anew at each connect.
    /// </summary>
    public TelnetHandler TelnetDevice { get; private set; }

    /// <summary>
    /// Shows the address of the connected gateway.
    /// </summary>
    public string PageTitle
    {
        get { return _pageTitle; }
        set { SetProperty(ref _pageTitle, value); }
    }

    public ICommand CmdConnect => _cmdConnect ??= new RelayCommand(p => ConnectCmdExecute());

    private async void ConnectCmdExecute()
    {
        await ConnectAsync();
    }

    /// <summary>
    /// Connects and logs in at ConnectionIpAddress. The result code of the login decides what the
    /// window shows: the device views on success, otherwise the login and a message in the info
    /// bar.
    /// </summary>
    private async Task ConnectAsync()
    {
        string ip = DeviceConfig.ConnectionIpAddress;
        if (!_model.IsValidIpAddress(ip))
        {
            InfoBarVM.SetMessage($"'{ip}' is not a valid IP address.");
            return;
        }

        TelnetDevice = new TelnetHandler(DeviceConfig);
        int result = await _model.TryToConnect(TelnetDevice);
        DeviceConfig.DeviceConnected = result == 1;
        switch (result)
        {
            case 1:
                PageTitle = $"Connected to {ip}:{DeviceConfig.ConnectionTelnetPort}";
                InfoBarVM.SetMessage($"Connected to {ip}.");
                UserSettings.Default.IpAddress = ip;
                UserSettings.Default.TelnetPort = DeviceConfig.ConnectionTelnetPort.ToString();
                UserSettings.Default.Save();
                break;
            case -1:
                InfoBarVM.SetMessage($"Could not connect to {ip}: no device there, or it already has a connection.");
                break;
            case -3:
                InfoBarVM.SetMessage("Wrong password.");
                break;
            case -4:
                InfoBarVM.SetMessage("The device is locked after too many wrong passwords.");
                break;
            case -5:
                InfoBarVM.SetMessage("The connection failed while logging in.");
                break;
            default:
                InfoBarVM.SetMessage($"Unexpected error while connecting to {ip}.");
                break;
        }
    }

    /// <summary>
    /// Connects again after the device got a new IP address.
    /// </summary>
    public Task RestartMainAsync(string ip)
    {
        DeviceConfig.ConnectionIpAddress = ip;
        return ConnectAsync();
    }

    /// <summary>
    /// Called when the window closes: auto search is switched off and the session logged out, so
    /// the gateway, which takes one connection at a time, is free again.
    /// </summary>
    public void Close()
    {
        if (DeviceConfig.DeviceConnected)
        {
            DeviceConfig.ClearAuto(TelnetDevice);
            _ = TelnetDevice.Logout();
        }
    }
}

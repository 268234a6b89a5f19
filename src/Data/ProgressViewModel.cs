namespace ObreRel.Data;

/// <summary>
/// Progress state of a long task run by its owning view model. IsCancelled is the flag that a
/// running task checks to stop.
/// </summary>
public class ProgressViewModel : ViewModelBase
{
    private bool _isCancelled;

    /// <summary>
    /// The owner and the two messages are taken as the callers give them; no view shows them yet.
    /// </summary>
    public ProgressViewModel(ViewModelBase owner, string progressMessage, string cancelMessage)
    {
    }

    /// <summary>
    /// Set by a cancel command; the running task stops when it sees it.
    /// </summary>
    public bool IsCancelled
    {
        get { return _isCancelled; }
        set { SetProperty(ref _isCancelled, value); }
    }
}

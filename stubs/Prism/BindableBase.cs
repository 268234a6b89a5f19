// Stand-in for Prism.Core's Prism.Mvvm.BindableBase: Prism.Core is not served by the package
// registry here. It is compiled into the program and hands SetProperty and OnPropertyChanged on to
// CommunityToolkit.Mvvm's ObservableObject; only RaisePropertyChanged, which the program calls, is
// added.
using CommunityToolkit.Mvvm.ComponentModel;
using System.Runtime.CompilerServices;

namespace Prism.Mvvm;

/// <summary>
/// Property change notification for view models.
/// </summary>
public abstract class BindableBase : ObservableObject
{
    /// <summary>
    /// Raises PropertyChanged for a property whose value is derived from others.
    /// </summary>
    protected void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
    {
        OnPropertyChanged(propertyName);
    }
}

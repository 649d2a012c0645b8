// Stand-in for the vendor's Syncfusion.Windows.Shared.NotificationObject (assembly not available
// here), written from this project's calls only. See README, "Stand-ins".
using System.ComponentModel;

namespace Syncfusion.Windows.Shared;

/// <summary>Base of view models that tell bindings when a property changes.</summary>
public abstract class NotificationObject : INotifyPropertyChanged
{
    public event PropertyChangedEventHandler? PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
        => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
}

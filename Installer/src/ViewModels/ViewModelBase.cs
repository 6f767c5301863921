/*
 * The view models' shared INotifyPropertyChanged; an empty name refreshes every binding.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Installer.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

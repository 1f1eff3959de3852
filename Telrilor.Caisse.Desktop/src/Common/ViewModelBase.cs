using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Telrilor.Caisse.Desktop.Common
{
    /// <summary>Base des view models : INotifyPropertyChanged et SetProperty.</summary>
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>Affecte le champ et notifie ; renvoie false si la valeur n'a pas changé.</summary>
        protected bool SetProperty<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            RaisePropertyChanged(propertyName);
            return true;
        }

        public void RaisePropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}

using System.ComponentModel;

namespace Telrilor.Caisse.Desktop.Localization
{
    /// <summary>Source des liaisons {loc:Tr Clé} : l'indexeur lit Strings, Refresh relit tout après un changement de langue.</summary>
    public sealed class LocProvider : INotifyPropertyChanged
    {
        public static LocProvider Instance { get; } = new LocProvider();

        public event PropertyChangedEventHandler PropertyChanged;

        public string this[string key] { get { return Strings.Get(key); } }

        public void Refresh()
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs("Item[]"));
        }
    }
}

using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace Telrilor.Caisse.Desktop.Localization
{
    // {loc:Tr Clé} dans le XAML -> texte traduit, et rafraîchi
    // à chaud = liaison réelle vers LocProvider.
    public class TrExtension : MarkupExtension
    {
        public string Key { get; set; }

        public TrExtension() { }
        public TrExtension(string key) { Key = key; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            // The key is wrapped in brackets so the binding goes through the provider's indexer;
            // keys holding brackets or commas would break that path.
            var binding = new Binding("[" + Key + "]")
            {
                Source = LocProvider.Instance,
                Mode = BindingMode.OneWay
            };
            // Returning the binding's own value, not a string, keeps the text live when the
            // language changes.
            return binding.ProvideValue(serviceProvider);
        }
    }
}

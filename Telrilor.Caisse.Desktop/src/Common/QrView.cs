/*
 * Builds a frozen WPF image of a QR code that points to the activation page, with the install code
 * escaped into the query string; a null code is sent as empty.
 */
using System;
using System.IO;
using System.Windows.Media.Imaging;
using QRCoder;
using Telrilor.Caisse.Desktop.Licensing;

namespace Telrilor.Caisse.Desktop.Common
{
    /// <summary>QR code de la page d'activation, avec le code d'installation de ce poste déjà renseigné.</summary>
    public static class QrView
    {
        public static BitmapImage ActivationImage(string installCode, int scale)
        {
            string url = LicensingContact.ActivationUrl + "?install=" + Uri.EscapeDataString(installCode ?? "");
            byte[] png = PngByteQRCodeHelper.GetQRCode(url, QRCodeGenerator.ECCLevel.M, scale);
            var image = new BitmapImage();
            image.BeginInit();
            // With OnLoad, the whole PNG is read at EndInit, and Freeze lets the image be used
            // from other threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = new MemoryStream(png);
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}

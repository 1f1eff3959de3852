namespace Telrilor.Caisse.Desktop.Licensing
{
    /// <summary>
    /// Textes de contact et d'aide liés à l'activation de la licence.
    /// </summary>
    public static class LicensingContact
    {
        public const string Phone = "+216 00 000 000";
        public const string Email = "support@vendor.example";

        /// <summary>Page d'activation en ligne : affiche la clé à l'écran et l'envoie par email.</summary>
        public const string ActivationUrl = "https://vendor.example/produits/caisse/activation/";

        /// <summary>
        /// The text says the installation code appears below it, so it must sit above that code on
        /// screen.
        /// </summary>
        public const string PurchaseMessage =
            "Après votre achat, activez votre licence en ligne : saisissez votre référence de commande " +
            "et le « code d'installation » (ci-dessous) sur la page d'activation. Votre clé d'activation " +
            "s'affiche aussitôt et vous est envoyée par email.";

        /// <summary>
        /// Ends with a colon, so it is meant to precede ActivationUrl.
        /// </summary>
        public const string ActivationUrlLabel = "Page d'activation :";
        public const string QrLabel = "Activer avec votre téléphone";

        /// <summary>
        /// This promises that the scanned page already knows this machine, so the QR content must
        /// identify it.
        /// </summary>
        public const string QrInstruction =
            "Scannez ce QR code avec votre téléphone : il ouvre la page d'activation avec ce poste déjà renseigné. " +
            "Saisissez votre référence de commande pour recevoir votre clé (affichée et envoyée par email).";

        /// <summary>Aide affichée dans la fenêtre de saisie de la clé d'activation.</summary>
        public const string ActivationHint =
            "Collez ici la clé reçue par email (ou recopiez-la). Les tirets « - » et les majuscules n'ont " +
            "aucune importance : saisissez la clé telle quelle.";

        public const string SupportLabel = "Besoin d'aide ? Contactez-nous :";
    }
}

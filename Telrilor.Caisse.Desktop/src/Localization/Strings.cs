/*
 * Supplies the register's interface text as read-only static properties, each of which passes a
 * fixed string-literal key to Get. Get asks one ResourceManager, bound to an embedded resource
 * base name in this assembly, for that key in the current thread's UI culture. When no culture in
 * the fallback chain defines the key, Get returns the key itself. Nothing is cached here, so a
 * change of CurrentUICulture shows up on the next property read, while text already handed out
 * keeps its old wording. The _rm field is set by its static initializer before Get can use it.
 */
using System.Globalization;
using System.Resources;

namespace Telrilor.Caisse.Desktop.Localization
{
    /// <summary>
    /// Chaînes UI de la caisse, lues dans la ressource <c>Strings</c> embarquée dans l’assembly,
    /// selon la culture d’interface courante.
    /// </summary>
    public static class Strings
    {
        /// <summary>Clé inconnue → la clé elle-même : visible à l’usage, aucun crash.</summary>
        public static string Get(string key)
        {
            // GetString walks the culture fallback chain. With CurrentUICulture set to fr-FR it
            // tries fr-FR, then fr, then the neutral resources, and returns null only when none of
            // them holds the key. The ?? then returns the key, so an undefined Login_Title shows
            // as the text Login_Title. A null key makes GetString throw ArgumentNullException
            // instead of falling back. If no resource set can be found for the base name,
            // GetString throws MissingManifestResourceException, which the ?? does not catch.
            // CurrentUICulture is per thread, so a call from a worker thread uses that thread's
            // culture.
            return _rm.GetString(key, CultureInfo.CurrentUICulture) ?? key;
        }

        // ---- Commun ----
        public static string Common_Ok { get { return Get("Common_Ok"); } }
        /// <summary>
        /// These captions keep no state. Each getter runs a fresh lookup on every read, so two
        /// reads taken either side of a culture switch can return different texts. If the key is
        /// absent from the resources, the read returns the literal Common_Cancel.
        /// </summary>
        public static string Common_Cancel { get { return Get("Common_Cancel"); } }
        /// <summary>
        /// Common_Close follows the same rule. Only the string literal inside the getter decides
        /// which resource entry is read, so renaming the property alone changes nothing in the
        /// resources.
        /// </summary>
        public static string Common_Close { get { return Get("Common_Close"); } }

        // ---- Login ----
        public static string Login_Title { get { return Get("Login_Title"); } }
        /// <summary>
        /// The lock-screen variants, Login_LockTitle and Login_LockHeading, are separate keys from
        /// the normal Title and Heading. Each language file must define both of each pair, or the
        /// undefined one appears on screen as its raw key.
        /// </summary>
        public static string Login_LockTitle { get { return Get("Login_LockTitle"); } }
        public static string Login_Heading { get { return Get("Login_Heading"); } }
        public static string Login_LockHeading { get { return Get("Login_LockHeading"); } }
        public static string Login_Subtitle { get { return Get("Login_Subtitle"); } }
        public static string Login_SearchLabel { get { return Get("Login_SearchLabel"); } }
        public static string Login_NoUser { get { return Get("Login_NoUser"); } }
        public static string Login_SelectionNone { get { return Get("Login_SelectionNone"); } }
        /// <summary>
        /// Get returns the resource value exactly as stored, with no trimming and no added spacing.
        /// Any trailing space or punctuation that belongs after this prefix must be part of the
        /// resource entry itself.
        /// </summary>
        public static string Login_SelectionPrefix { get { return Get("Login_SelectionPrefix"); } }
        public static string Login_PinHeading { get { return Get("Login_PinHeading"); } }
        public static string Login_KeyErase { get { return Get("Login_KeyErase"); } }
        /// <summary>
        /// Login_RoleNone is ordinary display text like its neighbours. Its value depends only on
        /// the culture at the time of the read, not on any user or role data, because this class
        /// has no access to either.
        /// </summary>
        public static string Login_RoleNone { get { return Get("Login_RoleNone"); } }
        /// <summary>
        /// Each error text is looked up when it is read, not when the class loads. An error shown
        /// right after a language change therefore already uses the new language.
        /// </summary>
        public static string Login_ErrLoadUsers { get { return Get("Login_ErrLoadUsers"); } }
        public static string Login_ErrSelectUser { get { return Get("Login_ErrSelectUser"); } }
        public static string Login_ErrPinRequired { get { return Get("Login_ErrPinRequired"); } }
        public static string Login_ErrVerify { get { return Get("Login_ErrVerify"); } }
        /// <summary>
        /// Login_ErrPinInvalid and Login_ErrVerify are distinct entries, so a wrong PIN and a
        /// failed verification can be worded differently in every language file.
        /// </summary>
        public static string Login_ErrPinInvalid { get { return Get("Login_ErrPinInvalid"); } }

        // ---- Réglages-Onglet Langue ----
        public static string Settings_LanguageTab { get { return Get("Settings_LanguageTab"); } }
        /// <summary>
        /// Language-tab captions are resolved like all the others, through the culture active when
        /// they are read. Text fetched before a new language is applied keeps its earlier wording
        /// until it is read again, because this class raises no change notification.
        /// </summary>
        public static string Settings_LanguageLabel { get { return Get("Settings_LanguageLabel"); } }
        public static string Settings_LanguageHint { get { return Get("Settings_LanguageHint"); } }
        /// <summary>
        /// Settings_LanguageApply is only a caption. Nothing in this class changes
        /// CurrentUICulture; Get just reads whatever value the thread holds at the moment of the
        /// call.
        /// </summary>
        public static string Settings_LanguageApply { get { return Get("Settings_LanguageApply"); } }

        // ---- Barre supérieure (Main) ----
        public static string Main_WindowTitle { get { return Get("Main_WindowTitle"); } }
        /// <summary>
        /// Top-bar entries are grouped under the Topbar_ prefix. The prefix only orders the keys
        /// for people reading them; Get compares the full literal and gives no meaning to its
        /// parts.
        /// </summary>
        public static string Topbar_Dashboard { get { return Get("Topbar_Dashboard"); } }
        public static string Topbar_Ouverture { get { return Get("Topbar_Ouverture"); } }
        public static string Topbar_Cloture { get { return Get("Topbar_Cloture"); } }
        public static string Topbar_EnCours { get { return Get("Topbar_EnCours"); } }
        /// <summary>
        /// Light and dark theme tooltips are two fixed keys, not one text with a parameter. The
        /// caller decides which to read, since this class knows nothing about the current theme.
        /// </summary>
        public static string Topbar_ThemeLightTooltip { get { return Get("Topbar_ThemeLightTooltip"); } }
        public static string Topbar_ThemeDarkTooltip { get { return Get("Topbar_ThemeDarkTooltip"); } }
        public static string Topbar_LockTooltip { get { return Get("Topbar_LockTooltip"); } }
        public static string Topbar_SalesListTooltip { get { return Get("Topbar_SalesListTooltip"); } }
        public static string Topbar_AutoPrintTooltip { get { return Get("Topbar_AutoPrintTooltip"); } }
        public static string Topbar_NotificationsTooltip { get { return Get("Topbar_NotificationsTooltip"); } }
        /// <summary>
        /// The menu items are independent keys. Adding a menu entry means adding both a property
        /// here and a matching entry in every resource file; otherwise the new item shows its key.
        /// </summary>
        public static string Topbar_MenuChangePin { get { return Get("Topbar_MenuChangePin"); } }
        public static string Topbar_MenuLock { get { return Get("Topbar_MenuLock"); } }
        public static string Topbar_MenuDashboard { get { return Get("Topbar_MenuDashboard"); } }
        public static string Topbar_MenuJournaux { get { return Get("Topbar_MenuJournaux"); } }
        public static string Topbar_MenuParametrage { get { return Get("Topbar_MenuParametrage"); } }
        public static string Topbar_MenuLogout { get { return Get("Topbar_MenuLogout"); } }
        /// <summary>
        /// The two printer-configuration messages share one caption key,
        /// Topbar_PrinterConfigCaption, but each message is still resolved on its own read.
        /// </summary>
        public static string Topbar_PrinterConfigWebMsg { get { return Get("Topbar_PrinterConfigWebMsg"); } }
        public static string Topbar_PrinterConfigAdminMsg { get { return Get("Topbar_PrinterConfigAdminMsg"); } }
        public static string Topbar_PrinterConfigCaption { get { return Get("Topbar_PrinterConfigCaption"); } }
        /// <summary>
        /// The seed texts come in message and caption pairs for confirmation, success and failure.
        /// A translation that defines a message but leaves out its caption shows the caption's key
        /// in its place.
        /// </summary>
        public static string Topbar_SeedConfirmMsg { get { return Get("Topbar_SeedConfirmMsg"); } }
        public static string Topbar_SeedCaption { get { return Get("Topbar_SeedCaption"); } }
        /// <summary>
        /// Topbar_SeedDetailPrefix and Topbar_SeedFailPrefix are returned unchanged. Whatever
        /// separator should follow them has to be stored inside the resource value.
        /// </summary>
        public static string Topbar_SeedDetailPrefix { get { return Get("Topbar_SeedDetailPrefix"); } }
        public static string Topbar_SeedOkCaption { get { return Get("Topbar_SeedOkCaption"); } }
        public static string Topbar_SeedFailPrefix { get { return Get("Topbar_SeedFailPrefix"); } }
        public static string Topbar_SeedFailCaption { get { return Get("Topbar_SeedFailCaption"); } }

        // ---- Panier (CartSectionView) ----
        public static string Cart_ActionNouveau { get { return Get("Cart_ActionNouveau"); } }

        /// <summary>
        /// The blank lines between these cart properties carry no meaning. Where a property sits in
        /// the class has no effect on the lookup, which depends only on each literal key.
        /// </summary>
        public static string Cart_ActionForfait { get { return Get("Cart_ActionForfait"); } }

        public static string Cart_ActionPassager { get { return Get("Cart_ActionPassager"); } }

        public static string Cart_ActionNotes { get { return Get("Cart_ActionNotes"); } }

        public static string Cart_ActionAttente { get { return Get("Cart_ActionAttente"); } }

        /// <summary>
        /// The decrement and increment tooltips are separate keys, so each language needs both to
        /// keep the two quantity buttons distinguishable.
        /// </summary>
        public static string Cart_DecrementTooltip { get { return Get("Cart_DecrementTooltip"); } }

        public static string Cart_IncrementTooltip { get { return Get("Cart_IncrementTooltip"); } }

        public static string Cart_CloseTableTooltip { get { return Get("Cart_CloseTableTooltip"); } }

        /// <summary>
        /// Column headers are fetched at each read. A grid that set its headers once keeps the
        /// language of that moment until the headers are set again.
        /// </summary>
        public static string Cart_ColNum { get { return Get("Cart_ColNum"); } }

        public static string Cart_ColArticle { get { return Get("Cart_ColArticle"); } }

        public static string Cart_ColQty { get { return Get("Cart_ColQty"); } }

        public static string Cart_ColAmount { get { return Get("Cart_ColAmount"); } }

        public static string Cart_EmptyTitle { get { return Get("Cart_EmptyTitle"); } }

        public static string Cart_EmptyHint { get { return Get("Cart_EmptyHint"); } }

        /// <summary>
        /// The totals labels, from gross total through discount and VAT to net payable, are four
        /// independent entries. This class only supplies their captions and computes none of the
        /// amounts.
        /// </summary>
        public static string Cart_TotalBrut { get { return Get("Cart_TotalBrut"); } }

        public static string Cart_Remise { get { return Get("Cart_Remise"); } }

        public static string Cart_Tva { get { return Get("Cart_Tva"); } }

        /// <summary>
        /// Cart_Tva and Cart_TvaInlineLabel are distinct keys, so the two VAT labels can be worded
        /// differently and editing one leaves the other untouched.
        /// </summary>
        public static string Cart_TvaInlineLabel { get { return Get("Cart_TvaInlineLabel"); } }

        public static string Cart_NetAPayer { get { return Get("Cart_NetAPayer"); } }

        /// <summary>
        /// Cart_BackToTable is one fixed caption. The class has no notion of table or counter mode,
        /// so whether it is shown is decided elsewhere.
        /// </summary>
        public static string Cart_BackToTable { get { return Get("Cart_BackToTable"); } }

        // ---- Dialogues paiement ----
        public static string Cart_PayCash { get { return Get("Cart_PayCash"); } }

        /// <summary>
        /// The payment mode captions sit under the Cart_ prefix, while each payment dialog further
        /// down has its own prefix. The two sets are unrelated keys and can be translated
        /// differently.
        /// </summary>
        public static string Cart_PayCheck { get { return Get("Cart_PayCheck"); } }

        public static string Cart_PayCarte { get { return Get("Cart_PayCarte"); } }

        public static string Cart_PayCoupon { get { return Get("Cart_PayCoupon"); } }

        public static string Cart_PayCredit { get { return Get("Cart_PayCredit"); } }

        /// <summary>
        /// Cart_TableOkTooltip and Cart_Payer are read the same way as the payment captions above
        /// them. An absent entry shows as its literal key.
        /// </summary>
        public static string Cart_TableOkTooltip { get { return Get("Cart_TableOkTooltip"); } }
        public static string Cart_Payer { get { return Get("Cart_Payer"); } }

        // ---- Panel central merchandising (CatalogueSectionView) ----
        public static string Panel_TabGroupes { get { return Get("Panel_TabGroupes"); } }

        /// <summary>
        /// The panel tab captions are resolved at read time like every other entry. Changing them
        /// in the resources needs no code change as long as the keys stay the same.
        /// </summary>
        public static string Panel_TabRaccourcis { get { return Get("Panel_TabRaccourcis"); } }

        public static string Panel_TabRecherche { get { return Get("Panel_TabRecherche"); } }

        /// <summary>
        /// The empty-table title and hint form a pair. Each falls back to its own key on its own,
        /// so a half-translated pair shows one real text and one key.
        /// </summary>
        public static string Panel_EmptyTableTitle { get { return Get("Panel_EmptyTableTitle"); } }

        public static string Panel_EmptyTableHint { get { return Get("Panel_EmptyTableHint"); } }

        public static string Tables_Title { get { return Get("Tables_Title"); } }

        /// <summary>
        /// Group_MoreFamilies, Group_Couleur and Group_Photo are plain captions. This class
        /// attaches no data or behaviour to them.
        /// </summary>
        public static string Group_MoreFamilies { get { return Get("Group_MoreFamilies"); } }

        public static string Group_Couleur { get { return Get("Group_Couleur"); } }
        public static string Group_Photo { get { return Get("Group_Photo"); } }

        // ---- Recherche libre (SearchPanelView) ----
        public static string Recherche_BarcodeLabel { get { return Get("Recherche_BarcodeLabel"); } }

        /// <summary>
        /// The search-panel labels and placeholder are ordinary lookups. The placeholder text
        /// changes language only when it is read again.
        /// </summary>
        public static string Recherche_NameLabel { get { return Get("Recherche_NameLabel"); } }

        public static string Recherche_NamePlaceholder { get { return Get("Recherche_NamePlaceholder"); } }

        public static string Recherche_NoSelection { get { return Get("Recherche_NoSelection"); } }

        public static string Recherche_ColArticle { get { return Get("Recherche_ColArticle"); } }

        public static string Recherche_ColPrix { get { return Get("Recherche_ColPrix"); } }

        public static string Recherche_ButtonToCaisse { get { return Get("Recherche_ButtonToCaisse"); } }
        /// <summary>
        /// Recherche_ProductFoundPrefix is returned verbatim, like every Prefix entry. Any spacing
        /// before the appended part must be stored in the resource value.
        /// </summary>
        public static string Recherche_ProductFoundPrefix { get { return Get("Recherche_ProductFoundPrefix"); } }

        // ---- Bouton produit ----
        public static string ProductButton_MoveToBeginning { get { return Get("ProductButton_MoveToBeginning"); } }

        /// <summary>
        /// ProductButton_EditPrice belongs with these button entries by name but is declared much
        /// lower, beside the price dialog keys. Position in the file plays no part in the lookup.
        /// </summary>
        public static string ProductButton_SetColor { get { return Get("ProductButton_SetColor"); } }

        // ---- Encaissement espèces (PayCashDialog) ----
        public static string PayCash_Title { get { return Get("PayCash_Title"); } }

        /// <summary>
        /// The cash dialog has its own Title, Heading, RemainderLabel, ChangeLabel, Validate and
        /// AmountInvalid keys instead of sharing one set with the other payment dialogs. Wording
        /// can therefore differ per payment mode, and each language file needs every copy.
        /// </summary>
        public static string PayCash_Heading { get { return Get("PayCash_Heading"); } }

        public static string PayCash_RemainderLabel { get { return Get("PayCash_RemainderLabel"); } }

        public static string PayCash_ChangeLabel { get { return Get("PayCash_ChangeLabel"); } }

        public static string PayCash_AmountReceivedLabel { get { return Get("PayCash_AmountReceivedLabel"); } }

        /// <summary>
        /// PayCash_ExactChange and PayCash_Clear appear only in the cash dialog's set. The other
        /// payment dialogs here have no counterpart keys for them.
        /// </summary>
        public static string PayCash_ExactChange { get { return Get("PayCash_ExactChange"); } }

        public static string PayCash_Clear { get { return Get("PayCash_Clear"); } }

        public static string PayCash_Validate { get { return Get("PayCash_Validate"); } }

        /// <summary>
        /// PayCash_AmountInvalid only supplies the message text. No amount is validated in this
        /// class.
        /// </summary>
        public static string PayCash_AmountInvalid { get { return Get("PayCash_AmountInvalid"); } }

        // ---- Encaissement chèque (PayCheckDialog) ----
        public static string PayCheck_Title { get { return Get("PayCheck_Title"); } }

        /// <summary>
        /// The cheque dialog adds number, bank and holder labels to the shared shape. Its two field
        /// checks, PayCheck_NumberRequired and PayCheck_BankRequired, are separate messages.
        /// </summary>
        public static string PayCheck_Heading { get { return Get("PayCheck_Heading"); } }

        public static string PayCheck_RemainderLabel { get { return Get("PayCheck_RemainderLabel"); } }

        public static string PayCheck_ChangeLabel { get { return Get("PayCheck_ChangeLabel"); } }

        public static string PayCheck_AmountLabel { get { return Get("PayCheck_AmountLabel"); } }

        public static string PayCheck_NumberLabel { get { return Get("PayCheck_NumberLabel"); } }

        public static string PayCheck_BankLabel { get { return Get("PayCheck_BankLabel"); } }

        /// <summary>
        /// PayCheck_HolderLabel has a label but no matching Required message among these keys,
        /// unlike the number and bank fields.
        /// </summary>
        public static string PayCheck_HolderLabel { get { return Get("PayCheck_HolderLabel"); } }

        public static string PayCheck_Validate { get { return Get("PayCheck_Validate"); } }

        public static string PayCheck_AmountInvalid { get { return Get("PayCheck_AmountInvalid"); } }

        public static string PayCheck_NumberRequired { get { return Get("PayCheck_NumberRequired"); } }

        public static string PayCheck_BankRequired { get { return Get("PayCheck_BankRequired"); } }

        // ---- Encaissement carte bancaire (PayCarteDialog) ----
        public static string PayCarte_Title { get { return Get("PayCarte_Title"); } }

        /// <summary>
        /// The card dialog adds company, card-number and transaction labels.
        /// PayCarte_CardNumberRequired is its only field-level Required message.
        /// </summary>
        public static string PayCarte_Heading { get { return Get("PayCarte_Heading"); } }

        public static string PayCarte_RemainderLabel { get { return Get("PayCarte_RemainderLabel"); } }

        public static string PayCarte_ChangeLabel { get { return Get("PayCarte_ChangeLabel"); } }

        public static string PayCarte_AmountLabel { get { return Get("PayCarte_AmountLabel"); } }

        public static string PayCarte_CompanyLabel { get { return Get("PayCarte_CompanyLabel"); } }

        public static string PayCarte_CardNumberLabel { get { return Get("PayCarte_CardNumberLabel"); } }

        public static string PayCarte_TransactionLabel { get { return Get("PayCarte_TransactionLabel"); } }

        public static string PayCarte_Validate { get { return Get("PayCarte_Validate"); } }

        public static string PayCarte_AmountInvalid { get { return Get("PayCarte_AmountInvalid"); } }

        /// <summary>
        /// Required messages are read independently of the labels they relate to. Renaming a label
        /// key does not carry over to its message.
        /// </summary>
        public static string PayCarte_CardNumberRequired { get { return Get("PayCarte_CardNumberRequired"); } }

        // ---- Encaissement coupon (PayCouponDialog) ----
        public static string PayCoupon_Title { get { return Get("PayCoupon_Title"); } }

        /// <summary>
        /// The coupon dialog repeats the shared shape with a number label and its own
        /// PayCoupon_NumberRequired message.
        /// </summary>
        public static string PayCoupon_Heading { get { return Get("PayCoupon_Heading"); } }

        public static string PayCoupon_RemainderLabel { get { return Get("PayCoupon_RemainderLabel"); } }

        public static string PayCoupon_ChangeLabel { get { return Get("PayCoupon_ChangeLabel"); } }

        public static string PayCoupon_AmountLabel { get { return Get("PayCoupon_AmountLabel"); } }

        public static string PayCoupon_NumberLabel { get { return Get("PayCoupon_NumberLabel"); } }

        public static string PayCoupon_Validate { get { return Get("PayCoupon_Validate"); } }

        public static string PayCoupon_AmountInvalid { get { return Get("PayCoupon_AmountInvalid"); } }

        public static string PayCoupon_NumberRequired { get { return Get("PayCoupon_NumberRequired"); } }

        // ---- Encaissement crédit (PayCreditDialog) ----
        public static string PayCredit_Title { get { return Get("PayCredit_Title"); } }

        /// <summary>
        /// The credit dialog has the fewest keys of the payment dialogs here, seven in all. It
        /// carries no reference-field label and no Required message, only the amount checks.
        /// </summary>
        public static string PayCredit_Heading { get { return Get("PayCredit_Heading"); } }

        public static string PayCredit_RemainderLabel { get { return Get("PayCredit_RemainderLabel"); } }

        public static string PayCredit_ChangeLabel { get { return Get("PayCredit_ChangeLabel"); } }

        public static string PayCredit_AmountLabel { get { return Get("PayCredit_AmountLabel"); } }

        public static string PayCredit_Validate { get { return Get("PayCredit_Validate"); } }

        public static string PayCredit_AmountInvalid { get { return Get("PayCredit_AmountInvalid"); } }

        // ---- Remise globale (RemiseGlobaleDialog) ----
        public static string RemiseGlobale_Title { get { return Get("RemiseGlobale_Title"); } }

        /// <summary>
        /// The global-discount captions and PayCash-style messages are separate from the per-line
        /// discount keys under EditLigne_. The two discount screens can be worded differently.
        /// </summary>
        public static string RemiseGlobale_Heading { get { return Get("RemiseGlobale_Heading"); } }

        public static string RemiseGlobale_Instruction { get { return Get("RemiseGlobale_Instruction"); } }

        public static string RemiseGlobale_Apply { get { return Get("RemiseGlobale_Apply"); } }

        /// <summary>
        /// RemiseGlobale_Invalid is only text. The rule that rejects a discount lives wherever this
        /// message is shown.
        /// </summary>
        public static string RemiseGlobale_Invalid { get { return Get("RemiseGlobale_Invalid"); } }

        // ---- Forfait (ForfaitDialog) ----
        public static string Forfait_Title { get { return Get("Forfait_Title"); } }

        /// <summary>
        /// The lump-sum entry dialog has item, amount and VAT labels with one invalid-input message
        /// for each.
        /// </summary>
        public static string Forfait_Heading { get { return Get("Forfait_Heading"); } }

        public static string Forfait_ItemLabel { get { return Get("Forfait_ItemLabel"); } }

        public static string Forfait_AmountLabel { get { return Get("Forfait_AmountLabel"); } }

        public static string Forfait_VatLabel { get { return Get("Forfait_VatLabel"); } }

        /// <summary>
        /// Forfait_DefaultItem is display text taken from the resources. Any label filled in from
        /// it carries the wording of the culture active when it was read.
        /// </summary>
        public static string Forfait_DefaultItem { get { return Get("Forfait_DefaultItem"); } }

        public static string Forfait_LabelRequired { get { return Get("Forfait_LabelRequired"); } }

        public static string Forfait_AmountInvalid { get { return Get("Forfait_AmountInvalid"); } }

        public static string Forfait_VatInvalid { get { return Get("Forfait_VatInvalid"); } }

        // ---- Ouverture de session ----
        public static string Ouverture_Title { get { return Get("Ouverture_Title"); } }

        /// <summary>
        /// Session-opening entries. They include keys ending in Format, such as
        /// Ouverture_ContextFormat and Ouverture_LastSessionFormat.
        /// </summary>
        public static string Ouverture_DerniereSession { get { return Get("Ouverture_DerniereSession"); } }

        public static string Ouverture_Chargement { get { return Get("Ouverture_Chargement"); } }

        public static string Ouverture_FondInitialLabel { get { return Get("Ouverture_FondInitialLabel"); } }
        public static string Ouverture_ConfirmNoCash { get { return Get("Ouverture_ConfirmNoCash"); } }
        public static string Ouverture_OuvrirBtn { get { return Get("Ouverture_OuvrirBtn"); } }
        /// <summary>
        /// Entries ending in Format are returned like any other string, and this class substitutes
        /// no arguments into them. When such a key is absent, the fallback returns the bare key,
        /// which holds no placeholders, so values a caller would insert do not appear.
        /// </summary>
        public static string Ouverture_ContextFormat { get { return Get("Ouverture_ContextFormat"); } }
        public static string Ouverture_AucuneSession { get { return Get("Ouverture_AucuneSession"); } }
        public static string Ouverture_ZNonAttribue { get { return Get("Ouverture_ZNonAttribue"); } }
        public static string Ouverture_LastSessionFormat { get { return Get("Ouverture_LastSessionFormat"); } }

        /// <summary>
        /// The unavailable-info, server-unreachable, sync-unavailable and unknown-error texts are
        /// four distinct keys. Each failure kind can be reported with its own wording.
        /// </summary>
        public static string Ouverture_InfoIndisponible { get { return Get("Ouverture_InfoIndisponible"); } }

        public static string Ouverture_FondInvalide { get { return Get("Ouverture_FondInvalide"); } }

        public static string Ouverture_CochezConfirmation { get { return Get("Ouverture_CochezConfirmation"); } }

        public static string Ouverture_CatalogueLocal { get { return Get("Ouverture_CatalogueLocal"); } }

        public static string Ouverture_ServeurInjoignable { get { return Get("Ouverture_ServeurInjoignable"); } }

        public static string Ouverture_SyncIndisponible { get { return Get("Ouverture_SyncIndisponible"); } }

        public static string Ouverture_ErreurInconnue { get { return Get("Ouverture_ErreurInconnue"); } }

        // ---- Clôture de session ----
        public static string Cloture_Title { get { return Get("Cloture_Title"); } }

        /// <summary>
        /// Session-closing entries. They are the largest group apart from the wizard and printer
        /// groups, and each one is a separate lookup.
        /// </summary>
        public static string Cloture_Chargement { get { return Get("Cloture_Chargement"); } }

        public static string Cloture_Recapitulatif { get { return Get("Cloture_Recapitulatif"); } }

        public static string Cloture_NombreVentes { get { return Get("Cloture_NombreVentes"); } }

        public static string Cloture_ChiffreAffaires { get { return Get("Cloture_ChiffreAffaires"); } }

        public static string Cloture_NombreAnnulations { get { return Get("Cloture_NombreAnnulations"); } }

        public static string Cloture_MontantAnnule { get { return Get("Cloture_MontantAnnule"); } }

        public static string Cloture_ModesPaiement { get { return Get("Cloture_ModesPaiement"); } }

        /// <summary>
        /// The closing-screen column headers Mode, Nb and Montant are independent of the Dashboard_
        /// and Journal_ column keys. The same idea can be worded differently on each screen.
        /// </summary>
        public static string Cloture_ColMode { get { return Get("Cloture_ColMode"); } }

        public static string Cloture_ColNb { get { return Get("Cloture_ColNb"); } }

        public static string Cloture_ColMontant { get { return Get("Cloture_ColMontant"); } }

        /// <summary>
        /// Payment mode names for the closing recap are a second set, separate from the Cart_Pay
        /// captions and the Ticket_Z entries. Changing one set does not change the others.
        /// </summary>
        public static string Cloture_Especes { get { return Get("Cloture_Especes"); } }

        public static string Cloture_Cheque { get { return Get("Cloture_Cheque"); } }

        public static string Cloture_Carte { get { return Get("Cloture_Carte"); } }

        public static string Cloture_Coupon { get { return Get("Cloture_Coupon"); } }

        public static string Cloture_Credit { get { return Get("Cloture_Credit"); } }

        /// <summary>
        /// The reconciliation labels run through initial fund, cash sales, expected cash, counted
        /// cash and variance. This class only names those lines and calculates none of them.
        /// </summary>
        public static string Cloture_ReconciliationCaisse { get { return Get("Cloture_ReconciliationCaisse"); } }

        public static string Cloture_FondInitial { get { return Get("Cloture_FondInitial"); } }

        public static string Cloture_CashVentes { get { return Get("Cloture_CashVentes"); } }

        public static string Cloture_CashAttendu { get { return Get("Cloture_CashAttendu"); } }

        public static string Cloture_CashCompte { get { return Get("Cloture_CashCompte"); } }

        public static string Cloture_Ecart { get { return Get("Cloture_Ecart"); } }
        public static string Cloture_CommentaireEcart { get { return Get("Cloture_CommentaireEcart"); } }
        public static string Cloture_ImprimerZApercu { get { return Get("Cloture_ImprimerZApercu"); } }
        public static string Cloture_CloturerBtn { get { return Get("Cloture_CloturerBtn"); } }
        public static string Cloture_ErreurChargement { get { return Get("Cloture_ErreurChargement"); } }
        /// <summary>
        /// Cloture_HeaderFormat and Cloture_StandByWarnFormat are plain strings here. Any
        /// placeholder layout they need must be kept intact in every translation.
        /// </summary>
        public static string Cloture_HeaderFormat { get { return Get("Cloture_HeaderFormat"); } }
        public static string Cloture_StandByWarnFormat { get { return Get("Cloture_StandByWarnFormat"); } }
        public static string Cloture_RecapIndisponible { get { return Get("Cloture_RecapIndisponible"); } }
        public static string Cloture_ImpressionImpossible { get { return Get("Cloture_ImpressionImpossible"); } }
        public static string Cloture_ApercuZTitle { get { return Get("Cloture_ApercuZTitle"); } }
        /// <summary>
        /// The blocked-by-standby, enter-counted-cash and admin-reason texts are separate entries.
        /// A translation can word each of these closing checks on its own terms.
        /// </summary>
        public static string Cloture_BloqueeStandBy { get { return Get("Cloture_BloqueeStandBy"); } }
        public static string Cloture_SaisirCashCompte { get { return Get("Cloture_SaisirCashCompte"); } }
        public static string Cloture_ConfirmAdminReason { get { return Get("Cloture_ConfirmAdminReason"); } }
        public static string Cloture_AnnuleeAdminRequis { get { return Get("Cloture_AnnuleeAdminRequis"); } }
        public static string Cloture_ConfirmIrreversible { get { return Get("Cloture_ConfirmIrreversible"); } }
        public static string Cloture_Echec { get { return Get("Cloture_Echec"); } }
        /// <summary>
        /// Cloture_OkImprimanteInjoignable and Cloture_OkTitle are separate keys, so a success
        /// message that mentions the printer and its title fall back independently.
        /// </summary>
        public static string Cloture_OkImprimanteInjoignable { get { return Get("Cloture_OkImprimanteInjoignable"); } }
        public static string Cloture_OkTitle { get { return Get("Cloture_OkTitle"); } }

        // ---- Annulation & modification ----
        public static string Annulation_Title { get { return Get("Annulation_Title"); } }
        /// <summary>
        /// Cancellation and modification entries. The prefix covers two actions, full cancellation
        /// and modification, which each have their own title, confirmation, admin-reason, failure
        /// and success keys.
        /// </summary>
        public static string Annulation_Subtitle { get { return Get("Annulation_Subtitle"); } }
        public static string Annulation_DeuxActions { get { return Get("Annulation_DeuxActions"); } }
        public static string Annulation_ActionAppliquerTitre { get { return Get("Annulation_ActionAppliquerTitre"); } }
        public static string Annulation_ActionAppliquerDesc { get { return Get("Annulation_ActionAppliquerDesc"); } }
        public static string Annulation_ActionAnnulerTitre { get { return Get("Annulation_ActionAnnulerTitre"); } }
        public static string Annulation_ActionAnnulerDesc { get { return Get("Annulation_ActionAnnulerDesc"); } }
        public static string Annulation_CodeVente { get { return Get("Annulation_CodeVente"); } }
        public static string Annulation_Charger { get { return Get("Annulation_Charger"); } }
        public static string Annulation_Articles { get { return Get("Annulation_Articles"); } }
        public static string Annulation_RetirerTooltip { get { return Get("Annulation_RetirerTooltip"); } }
        /// <summary>
        /// The column keys here are independent of the cart columns. A header shared in meaning
        /// with the cart still needs its own translation.
        /// </summary>
        public static string Annulation_ColRetirer { get { return Get("Annulation_ColRetirer"); } }
        public static string Annulation_ColLibelle { get { return Get("Annulation_ColLibelle"); } }
        public static string Annulation_ColQteActuelle { get { return Get("Annulation_ColQteActuelle"); } }
        public static string Annulation_ColNouvelleQte { get { return Get("Annulation_ColNouvelleQte"); } }
        public static string Annulation_ColPrix { get { return Get("Annulation_ColPrix"); } }
        public static string Annulation_ColMontant { get { return Get("Annulation_ColMontant"); } }
        public static string Annulation_PaiementsHeader { get { return Get("Annulation_PaiementsHeader"); } }
        public static string Annulation_PaiementTooltip { get { return Get("Annulation_PaiementTooltip"); } }
        /// <summary>
        /// The check-all and uncheck-all captions are two entries, not one toggled text.
        /// </summary>
        public static string Annulation_DecocherTout { get { return Get("Annulation_DecocherTout"); } }
        public static string Annulation_CocherTout { get { return Get("Annulation_CocherTout"); } }
        public static string Annulation_AjustementEspece { get { return Get("Annulation_AjustementEspece"); } }
        public static string Annulation_AppliquerModifsBtn { get { return Get("Annulation_AppliquerModifsBtn"); } }
        public static string Annulation_AnnulerVenteBtn { get { return Get("Annulation_AnnulerVenteBtn"); } }
        public static string Annulation_ErreurChargement { get { return Get("Annulation_ErreurChargement"); } }
        public static string Annulation_VenteIntrouvable { get { return Get("Annulation_VenteIntrouvable"); } }
        public static string Annulation_SaisirCode { get { return Get("Annulation_SaisirCode"); } }
        /// <summary>
        /// The already-cancelled, pending-sale and not-found messages are separate keys, one for
        /// each condition.
        /// </summary>
        public static string Annulation_DejaAnnulee { get { return Get("Annulation_DejaAnnulee"); } }
        public static string Annulation_VenteEnAttente { get { return Get("Annulation_VenteEnAttente"); } }
        public static string Annulation_ErreurPrefix { get { return Get("Annulation_ErreurPrefix"); } }
        public static string Annulation_AucuneVenteCode { get { return Get("Annulation_AucuneVenteCode"); } }
        /// <summary>
        /// Annulation_VenteHeaderFormat and Annulation_VenteSubFormat are returned unformatted.
        /// Their resource values must keep whatever placeholders the screen fills.
        /// </summary>
        public static string Annulation_VenteHeaderFormat { get { return Get("Annulation_VenteHeaderFormat"); } }
        public static string Annulation_VenteSubFormat { get { return Get("Annulation_VenteSubFormat"); } }
        /// <summary>
        /// Invalid, over-limit and zero quantity each have their own message. No quantity
        /// comparison happens in this class.
        /// </summary>
        public static string Annulation_QteInvalide { get { return Get("Annulation_QteInvalide"); } }
        public static string Annulation_QteDepasse { get { return Get("Annulation_QteDepasse"); } }
        public static string Annulation_QteNulle { get { return Get("Annulation_QteNulle"); } }
        public static string Annulation_ConfirmAnnulationTotale { get { return Get("Annulation_ConfirmAnnulationTotale"); } }
        public static string Annulation_AnnulationTotaleTitle { get { return Get("Annulation_AnnulationTotaleTitle"); } }
        public static string Annulation_AdminReasonAnnulation { get { return Get("Annulation_AdminReasonAnnulation"); } }
        public static string Annulation_AucuneModif { get { return Get("Annulation_AucuneModif"); } }
        public static string Annulation_SelectionnerCarte { get { return Get("Annulation_SelectionnerCarte"); } }
        public static string Annulation_ConfirmModification { get { return Get("Annulation_ConfirmModification"); } }
        public static string Annulation_ModificationTitle { get { return Get("Annulation_ModificationTitle"); } }
        public static string Annulation_AdminReasonModification { get { return Get("Annulation_AdminReasonModification"); } }
        public static string Annulation_ErreurInconnue { get { return Get("Annulation_ErreurInconnue"); } }
        public static string Annulation_EchecAnnulation { get { return Get("Annulation_EchecAnnulation"); } }
        public static string Annulation_EchecModification { get { return Get("Annulation_EchecModification"); } }
        public static string Annulation_AnnulationEffectuee { get { return Get("Annulation_AnnulationEffectuee"); } }
        public static string Annulation_ModificationEffectuee { get { return Get("Annulation_ModificationEffectuee"); } }
        /// <summary>
        /// The body and hint texts for cancellation and modification are resolved when read, so a
        /// message composed from them uses the culture current at that moment.
        /// </summary>
        public static string Annulation_BodyAnnulation { get { return Get("Annulation_BodyAnnulation"); } }
        public static string Annulation_BodyModification { get { return Get("Annulation_BodyModification"); } }
        public static string Annulation_HintEspece { get { return Get("Annulation_HintEspece"); } }
        public static string Annulation_HintARembourser { get { return Get("Annulation_HintARembourser"); } }

        // ---- Notes ----
        public static string Notes_Title { get { return Get("Notes_Title"); } }
        /// <summary>
        /// The notes dialog has three plain captions.
        /// </summary>
        public static string Notes_Subtitle { get { return Get("Notes_Subtitle"); } }
        public static string Notes_AppliquerBtn { get { return Get("Notes_AppliquerBtn"); } }

        // ---- Contrôle administrateur ----
        public static string AdminCheck_Title { get { return Get("AdminCheck_Title"); } }
        /// <summary>
        /// The admin check dialog has AdminCheck_DefaultReason as a fixed resource text. Any
        /// caller-specific reason, such as Cloture_ConfirmAdminReason or StandBy_AdminReason, comes
        /// from its own key elsewhere in this class.
        /// </summary>
        public static string AdminCheck_DefaultReason { get { return Get("AdminCheck_DefaultReason"); } }
        public static string AdminCheck_Utilisateur { get { return Get("AdminCheck_Utilisateur"); } }
        public static string AdminCheck_Pin { get { return Get("AdminCheck_Pin"); } }
        public static string AdminCheck_ValiderBtn { get { return Get("AdminCheck_ValiderBtn"); } }
        public static string AdminCheck_UserRequis { get { return Get("AdminCheck_UserRequis"); } }
        public static string AdminCheck_PinRequis { get { return Get("AdminCheck_PinRequis"); } }
        /// <summary>
        /// The verification-error and invalid-credentials texts are distinct keys, so a lookup
        /// failure and a wrong PIN can be told apart on screen.
        /// </summary>
        public static string AdminCheck_ErreurVerification { get { return Get("AdminCheck_ErreurVerification"); } }
        public static string AdminCheck_IdentifiantsInvalides { get { return Get("AdminCheck_IdentifiantsInvalides"); } }

        // ---- Changement de code PIN ----
        public static string ChangePin_Title { get { return Get("ChangePin_Title"); } }
        /// <summary>
        /// The PIN-change entries include a forced-mode title, ChangePin_TitleForced, beside the
        /// normal one. The two are separate keys.
        /// </summary>
        public static string ChangePin_AncienPin { get { return Get("ChangePin_AncienPin"); } }
        public static string ChangePin_NouveauPin { get { return Get("ChangePin_NouveauPin"); } }
        public static string ChangePin_Confirmer { get { return Get("ChangePin_Confirmer"); } }
        public static string ChangePin_Hint { get { return Get("ChangePin_Hint"); } }
        public static string ChangePin_ValiderBtn { get { return Get("ChangePin_ValiderBtn"); } }
        public static string ChangePin_UserLabel { get { return Get("ChangePin_UserLabel"); } }
        public static string ChangePin_TitleForced { get { return Get("ChangePin_TitleForced"); } }
        public static string ChangePin_TemporaireMsg { get { return Get("ChangePin_TemporaireMsg"); } }
        public static string ChangePin_SaisirAncien { get { return Get("ChangePin_SaisirAncien"); } }
        public static string ChangePin_SaisirNouveau { get { return Get("ChangePin_SaisirNouveau"); } }
        /// <summary>
        /// The length, numeric-only, differs-from-old and confirmation messages are separate keys.
        /// This class holds no minimum length; any length shown comes from the resource text
        /// itself.
        /// </summary>
        public static string ChangePin_LongueurMin { get { return Get("ChangePin_LongueurMin"); } }
        public static string ChangePin_Numerique { get { return Get("ChangePin_Numerique"); } }
        public static string ChangePin_DifferentAncien { get { return Get("ChangePin_DifferentAncien"); } }
        public static string ChangePin_ConfirmationKO { get { return Get("ChangePin_ConfirmationKO"); } }
        /// <summary>
        /// The session, old-PIN, not-changed and success texts each fall back to their own key when
        /// absent.
        /// </summary>
        public static string ChangePin_SessionInvalide { get { return Get("ChangePin_SessionInvalide"); } }
        public static string ChangePin_AncienIncorrect { get { return Get("ChangePin_AncienIncorrect"); } }
        public static string ChangePin_NonModifie { get { return Get("ChangePin_NonModifie"); } }
        public static string ChangePin_Succes { get { return Get("ChangePin_Succes"); } }
        public static string ChangePin_SuccesTitle { get { return Get("ChangePin_SuccesTitle"); } }

        // ---- Modif ligne du ticket ----
        public static string EditLigne_Title { get { return Get("EditLigne_Title"); } }
        /// <summary>
        /// The ticket-line edit dialog has quantity, unit price and discount fields, with one
        /// invalid message for each.
        /// </summary>
        public static string EditLigne_Numero { get { return Get("EditLigne_Numero"); } }
        public static string EditLigne_Quantite { get { return Get("EditLigne_Quantite"); } }
        public static string EditLigne_PrixUnitaire { get { return Get("EditLigne_PrixUnitaire"); } }
        public static string EditLigne_Remise { get { return Get("EditLigne_Remise"); } }
        /// <summary>
        /// The delete and apply button captions are independent. Only their key literals tie them
        /// to the resources.
        /// </summary>
        public static string EditLigne_SupprimerBtn { get { return Get("EditLigne_SupprimerBtn"); } }
        public static string EditLigne_AppliquerBtn { get { return Get("EditLigne_AppliquerBtn"); } }
        public static string EditLigne_QuantiteInvalide { get { return Get("EditLigne_QuantiteInvalide"); } }
        public static string EditLigne_PrixInvalide { get { return Get("EditLigne_PrixInvalide"); } }
        public static string EditLigne_RemiseInvalide { get { return Get("EditLigne_RemiseInvalide"); } }

        // ---- Assignation raccourci ----
        public static string ConfigShortcut_Title { get { return Get("ConfigShortcut_Title"); } }
        /// <summary>
        /// Shortcut-assignment entries, including count-dependent result and shortcut texts.
        /// </summary>
        public static string ConfigShortcut_Raccourci { get { return Get("ConfigShortcut_Raccourci"); } }
        public static string ConfigShortcut_HeaderTitle { get { return Get("ConfigShortcut_HeaderTitle"); } }
        public static string ConfigShortcut_HeaderSubtitle { get { return Get("ConfigShortcut_HeaderSubtitle"); } }
        public static string ConfigShortcut_Recherche { get { return Get("ConfigShortcut_Recherche"); } }
        public static string ConfigShortcut_ModifsImmediates { get { return Get("ConfigShortcut_ModifsImmediates"); } }
        /// <summary>
        /// None, one and many each have their own key. This class does no pluralisation, so
        /// choosing among the three by count is left to whoever reads them.
        /// </summary>
        public static string ConfigShortcut_AucunRaccourci { get { return Get("ConfigShortcut_AucunRaccourci"); } }
        public static string ConfigShortcut_UnRaccourci { get { return Get("ConfigShortcut_UnRaccourci"); } }
        public static string ConfigShortcut_NRaccourcis { get { return Get("ConfigShortcut_NRaccourcis"); } }
        /// <summary>
        /// The result-count keys follow the same three-way split as the shortcut counts, and each
        /// is a separate translation.
        /// </summary>
        public static string ConfigShortcut_AucunResultat { get { return Get("ConfigShortcut_AucunResultat"); } }
        public static string ConfigShortcut_UnResultat { get { return Get("ConfigShortcut_UnResultat"); } }
        public static string ConfigShortcut_NResultats { get { return Get("ConfigShortcut_NResultats"); } }

        // ---- Couleur du produit ----
        public static string ColorPicker_Title { get { return Get("ColorPicker_Title"); } }
        /// <summary>
        /// The colour picker has labels plus two distinct invalid messages,
        /// ColorPicker_FormatInvalide and ColorPicker_Invalide. This class checks no colour value.
        /// </summary>
        public static string ColorPicker_HeaderTitle { get { return Get("ColorPicker_HeaderTitle"); } }
        public static string ColorPicker_Subtitle { get { return Get("ColorPicker_Subtitle"); } }
        public static string ColorPicker_CouleurLabel { get { return Get("ColorPicker_CouleurLabel"); } }
        /// <summary>
        /// ColorPicker_Aucune is only a caption. What the no-colour choice stores is decided
        /// outside this class.
        /// </summary>
        public static string ColorPicker_Aucune { get { return Get("ColorPicker_Aucune"); } }
        public static string ColorPicker_HexLabel { get { return Get("ColorPicker_HexLabel"); } }
        public static string ColorPicker_AppliquerBtn { get { return Get("ColorPicker_AppliquerBtn"); } }
        public static string ColorPicker_FormatInvalide { get { return Get("ColorPicker_FormatInvalide"); } }
        public static string ColorPicker_Invalide { get { return Get("ColorPicker_Invalide"); } }
        public static string ColorPicker_ChoisirOuSaisir { get { return Get("ColorPicker_ChoisirOuSaisir"); } }

        // ---- Aperçu du ticket ----
        public static string TicketPreview_Title { get { return Get("TicketPreview_Title"); } }
        /// <summary>
        /// The ticket preview has a title, a header and a hint, each resolved at read time.
        /// </summary>
        public static string TicketPreview_Header { get { return Get("TicketPreview_Header"); } }
        public static string TicketPreview_Hint { get { return Get("TicketPreview_Hint"); } }

        // ---- Configuration d’impression & imprimante ----
        public static string PrinterSettings_Title { get { return Get("PrinterSettings_Title"); } }
        /// <summary>
        /// The printer settings group covers mode names, format options, diagnostic labels and
        /// results. It has more entries than most groups, and each is an independent key.
        /// </summary>
        public static string PrinterSettings_Subtitle { get { return Get("PrinterSettings_Subtitle"); } }
        public static string PrinterSettings_ModeGroup { get { return Get("PrinterSettings_ModeGroup"); } }
        /// <summary>
        /// The five mode captions are fixed texts. The class does not map them to any setting
        /// value, so reordering them here has no effect.
        /// </summary>
        public static string PrinterSettings_ModeAuto { get { return Get("PrinterSettings_ModeAuto"); } }
        public static string PrinterSettings_ModeEscPos { get { return Get("PrinterSettings_ModeEscPos"); } }
        public static string PrinterSettings_ModeDocument { get { return Get("PrinterSettings_ModeDocument"); } }
        public static string PrinterSettings_ModePreview { get { return Get("PrinterSettings_ModePreview"); } }
        public static string PrinterSettings_ModeNone { get { return Get("PrinterSettings_ModeNone"); } }
        public static string PrinterSettings_PrinterLabel { get { return Get("PrinterSettings_PrinterLabel"); } }
        public static string PrinterSettings_RefreshTooltip { get { return Get("PrinterSettings_RefreshTooltip"); } }
        public static string PrinterSettings_RefreshButton { get { return Get("PrinterSettings_RefreshButton"); } }
        public static string PrinterSettings_FormatGroup { get { return Get("PrinterSettings_FormatGroup"); } }
        public static string PrinterSettings_WidthLabel { get { return Get("PrinterSettings_WidthLabel"); } }
        public static string PrinterSettings_CopiesLabel { get { return Get("PrinterSettings_CopiesLabel"); } }
        public static string PrinterSettings_CutLabel { get { return Get("PrinterSettings_CutLabel"); } }
        public static string PrinterSettings_CutCheck { get { return Get("PrinterSettings_CutCheck"); } }
        public static string PrinterSettings_FooterLabel { get { return Get("PrinterSettings_FooterLabel"); } }
        public static string PrinterSettings_FooterTooltip { get { return Get("PrinterSettings_FooterTooltip"); } }
        public static string PrinterSettings_DiagGroup { get { return Get("PrinterSettings_DiagGroup"); } }
        public static string PrinterSettings_TestButton { get { return Get("PrinterSettings_TestButton"); } }
        public static string PrinterSettings_DrawerButton { get { return Get("PrinterSettings_DrawerButton"); } }
        public static string PrinterSettings_SaveButton { get { return Get("PrinterSettings_SaveButton"); } }
        /// <summary>
        /// The three width captions are separate keys, read like all the others.
        /// </summary>
        public static string PrinterSettings_Width58 { get { return Get("PrinterSettings_Width58"); } }
        public static string PrinterSettings_Width70 { get { return Get("PrinterSettings_Width70"); } }
        public static string PrinterSettings_Width80 { get { return Get("PrinterSettings_Width80"); } }
        public static string PrinterSettings_DefaultPrinter { get { return Get("PrinterSettings_DefaultPrinter"); } }
        /// <summary>
        /// PrinterSettings_NotInstalledSuffix is returned verbatim. Any space before it must be
        /// part of the resource value.
        /// </summary>
        public static string PrinterSettings_NotInstalledSuffix { get { return Get("PrinterSettings_NotInstalledSuffix"); } }
        public static string PrinterSettings_SaveFailed { get { return Get("PrinterSettings_SaveFailed"); } }
        public static string PrinterSettings_TestSent { get { return Get("PrinterSettings_TestSent"); } }
        public static string PrinterSettings_TestFailed { get { return Get("PrinterSettings_TestFailed"); } }
        public static string PrinterSettings_DrawerSent { get { return Get("PrinterSettings_DrawerSent"); } }
        public static string PrinterSettings_DrawerFailed { get { return Get("PrinterSettings_DrawerFailed"); } }
        /// <summary>
        /// The Diag entries are labels for a diagnostic report. PrinterSettings_DiagYes, DiagNo and
        /// DiagNone are separate from Ticket_Yes and Ticket_No, so screen and ticket wording can
        /// differ.
        /// </summary>
        public static string PrinterSettings_DiagModeDeclared { get { return Get("PrinterSettings_DiagModeDeclared"); } }
        public static string PrinterSettings_DiagModeEffective { get { return Get("PrinterSettings_DiagModeEffective"); } }
        public static string PrinterSettings_DiagTargetPrinter { get { return Get("PrinterSettings_DiagTargetPrinter"); } }
        public static string PrinterSettings_DiagDefaultPrinter { get { return Get("PrinterSettings_DiagDefaultPrinter"); } }
        public static string PrinterSettings_DiagTransport { get { return Get("PrinterSettings_DiagTransport"); } }
        public static string PrinterSettings_DiagDumpFile { get { return Get("PrinterSettings_DiagDumpFile"); } }
        public static string PrinterSettings_DiagWidth { get { return Get("PrinterSettings_DiagWidth"); } }
        public static string PrinterSettings_DiagColumns { get { return Get("PrinterSettings_DiagColumns"); } }
        public static string PrinterSettings_DiagCopies { get { return Get("PrinterSettings_DiagCopies"); } }
        public static string PrinterSettings_DiagCut { get { return Get("PrinterSettings_DiagCut"); } }
        public static string PrinterSettings_DiagYes { get { return Get("PrinterSettings_DiagYes"); } }
        public static string PrinterSettings_DiagNo { get { return Get("PrinterSettings_DiagNo"); } }
        public static string PrinterSettings_DiagNone { get { return Get("PrinterSettings_DiagNone"); } }
        public static string PrinterSettings_DiagInstalledPrinters { get { return Get("PrinterSettings_DiagInstalledPrinters"); } }
        public static string PrinterSettings_DiagNoPrinters { get { return Get("PrinterSettings_DiagNoPrinters"); } }
        public static string PrinterSettings_DiagVirtual { get { return Get("PrinterSettings_DiagVirtual"); } }
        public static string PrinterSettings_DiagUnavailable { get { return Get("PrinterSettings_DiagUnavailable"); } }

        // ---- Articles en stand by ----
        public static string StandBy_Title { get { return Get("StandBy_Title"); } }
        /// <summary>
        /// Standby list entries, with columns, buttons, selection text and deletion confirmation.
        /// </summary>
        public static string StandBy_Hint { get { return Get("StandBy_Hint"); } }
        public static string StandBy_FilterLabel { get { return Get("StandBy_FilterLabel"); } }
        public static string StandBy_ColCode { get { return Get("StandBy_ColCode"); } }
        public static string StandBy_ColDate { get { return Get("StandBy_ColDate"); } }
        public static string StandBy_ColClient { get { return Get("StandBy_ColClient"); } }
        public static string StandBy_ColLines { get { return Get("StandBy_ColLines"); } }
        public static string StandBy_ColNet { get { return Get("StandBy_ColNet"); } }
        public static string StandBy_ColComment { get { return Get("StandBy_ColComment"); } }
        public static string StandBy_Empty { get { return Get("StandBy_Empty"); } }
        public static string StandBy_DeleteButton { get { return Get("StandBy_DeleteButton"); } }
        public static string StandBy_ResumeButton { get { return Get("StandBy_ResumeButton"); } }
        /// <summary>
        /// StandBy_Passager, FrmListe_Passager and FrmClients_Passager are three separate keys. A
        /// translation has to cover each one even when they read the same.
        /// </summary>
        public static string StandBy_Passager { get { return Get("StandBy_Passager"); } }
        public static string StandBy_LoadError { get { return Get("StandBy_LoadError"); } }
        public static string StandBy_SelectedPrefix { get { return Get("StandBy_SelectedPrefix"); } }
        /// <summary>
        /// Singular and plural line counts are two keys. This class picks neither; reading the
        /// right one is up to the caller.
        /// </summary>
        public static string StandBy_LinesSingular { get { return Get("StandBy_LinesSingular"); } }
        public static string StandBy_LinesPlural { get { return Get("StandBy_LinesPlural"); } }
        public static string StandBy_SelectedSuffix { get { return Get("StandBy_SelectedSuffix"); } }
        public static string StandBy_SelectFirst { get { return Get("StandBy_SelectFirst"); } }
        public static string StandBy_SelectFirstDelete { get { return Get("StandBy_SelectFirstDelete"); } }
        public static string StandBy_AdminReason { get { return Get("StandBy_AdminReason"); } }
        public static string StandBy_AdminRefused { get { return Get("StandBy_AdminRefused"); } }
        /// <summary>
        /// The delete-confirmation prefix and suffix are separate lookups. If one is absent, its
        /// key appears in the middle of the confirmation while the other half is still translated.
        /// </summary>
        public static string StandBy_DeleteConfirmPrefix { get { return Get("StandBy_DeleteConfirmPrefix"); } }
        public static string StandBy_DeleteConfirmSuffix { get { return Get("StandBy_DeleteConfirmSuffix"); } }
        public static string StandBy_ConfirmCaption { get { return Get("StandBy_ConfirmCaption"); } }
        public static string StandBy_DeleteError { get { return Get("StandBy_DeleteError"); } }

        // ---- Liste des ventes (FrmListe) ----
        public static string FrmListe_Title { get { return Get("FrmListe_Title"); } }
        /// <summary>
        /// The sales list entries largely mirror the standby list keys but are a separate set.
        /// Editing one list's wording does not affect the other.
        /// </summary>
        public static string FrmListe_Heading { get { return Get("FrmListe_Heading"); } }
        public static string FrmListe_Hint { get { return Get("FrmListe_Hint"); } }
        public static string FrmListe_FilterLabel { get { return Get("FrmListe_FilterLabel"); } }
        public static string FrmListe_ColCode { get { return Get("FrmListe_ColCode"); } }
        public static string FrmListe_ColDate { get { return Get("FrmListe_ColDate"); } }
        public static string FrmListe_ColClient { get { return Get("FrmListe_ColClient"); } }
        public static string FrmListe_ColLines { get { return Get("FrmListe_ColLines"); } }
        public static string FrmListe_ColNet { get { return Get("FrmListe_ColNet"); } }
        public static string FrmListe_ColPayments { get { return Get("FrmListe_ColPayments"); } }
        public static string FrmListe_Empty { get { return Get("FrmListe_Empty"); } }
        public static string FrmListe_TotalLabel { get { return Get("FrmListe_TotalLabel"); } }
        public static string FrmListe_OpenButton { get { return Get("FrmListe_OpenButton"); } }
        /// <summary>
        /// The journal, register and limit fragments are returned unchanged. Their surrounding
        /// spaces must live in the resource values.
        /// </summary>
        public static string FrmListe_JournalPrefix { get { return Get("FrmListe_JournalPrefix"); } }
        public static string FrmListe_CaissePrefix { get { return Get("FrmListe_CaissePrefix"); } }
        public static string FrmListe_LimitSuffix { get { return Get("FrmListe_LimitSuffix"); } }
        public static string FrmListe_Passager { get { return Get("FrmListe_Passager"); } }
        public static string FrmListe_LoadError { get { return Get("FrmListe_LoadError"); } }
        public static string FrmListe_LimitNote { get { return Get("FrmListe_LimitNote"); } }
        /// <summary>
        /// The selection-summary prefix, lines, net and suffix pieces are four lookups. Each falls
        /// back to its own key when absent.
        /// </summary>
        public static string FrmListe_SelectedPrefix { get { return Get("FrmListe_SelectedPrefix"); } }
        public static string FrmListe_SelectedLines { get { return Get("FrmListe_SelectedLines"); } }
        public static string FrmListe_SelectedNet { get { return Get("FrmListe_SelectedNet"); } }
        public static string FrmListe_SelectedSuffix { get { return Get("FrmListe_SelectedSuffix"); } }
        public static string FrmListe_SelectFirst { get { return Get("FrmListe_SelectFirst"); } }

        // ---- Sélection du client (FrmClients) ----
        public static string FrmClients_Title { get { return Get("FrmClients_Title"); } }
        /// <summary>
        /// Client-selection entries. FrmClients_NewClient is one caption among them, separate from
        /// the FrmAddClient_ keys used by the creation dialog.
        /// </summary>
        public static string FrmClients_Hint { get { return Get("FrmClients_Hint"); } }
        public static string FrmClients_NewClient { get { return Get("FrmClients_NewClient"); } }
        public static string FrmClients_Passager { get { return Get("FrmClients_Passager"); } }
        public static string FrmClients_SearchLabel { get { return Get("FrmClients_SearchLabel"); } }
        public static string FrmClients_ColNom { get { return Get("FrmClients_ColNom"); } }
        public static string FrmClients_ColTel { get { return Get("FrmClients_ColTel"); } }
        public static string FrmClients_ColMatricule { get { return Get("FrmClients_ColMatricule"); } }
        public static string FrmClients_ColAdresse { get { return Get("FrmClients_ColAdresse"); } }
        public static string FrmClients_Empty { get { return Get("FrmClients_Empty"); } }
        public static string FrmClients_SelectButton { get { return Get("FrmClients_SelectButton"); } }
        public static string FrmClients_LoadError { get { return Get("FrmClients_LoadError"); } }
        public static string FrmClients_SelectClient { get { return Get("FrmClients_SelectClient"); } }

        // ---- Ajout d’un client (FrmAddClient) ----
        public static string FrmAddClient_Title { get { return Get("FrmAddClient_Title"); } }

        /// <summary>
        /// The add-client dialog has labels for name, phone, registration, email and address.
        /// FrmAddClient_NomRequired is its only Required message.
        /// </summary>
        public static string FrmAddClient_Heading { get { return Get("FrmAddClient_Heading"); } }

        public static string FrmAddClient_Subtitle { get { return Get("FrmAddClient_Subtitle"); } }

        public static string FrmAddClient_NomLabel { get { return Get("FrmAddClient_NomLabel"); } }

        public static string FrmAddClient_TelLabel { get { return Get("FrmAddClient_TelLabel"); } }

        public static string FrmAddClient_MatriculeLabel { get { return Get("FrmAddClient_MatriculeLabel"); } }

        public static string FrmAddClient_EmailLabel { get { return Get("FrmAddClient_EmailLabel"); } }

        public static string FrmAddClient_AdresseLabel { get { return Get("FrmAddClient_AdresseLabel"); } }

        public static string FrmAddClient_CreateButton { get { return Get("FrmAddClient_CreateButton"); } }
        /// <summary>
        /// FrmAddClient_CreateFailed is a fixed text. No error detail is added to it in this class.
        /// </summary>
        public static string FrmAddClient_NomRequired { get { return Get("FrmAddClient_NomRequired"); } }
        public static string FrmAddClient_CreateFailed { get { return Get("FrmAddClient_CreateFailed"); } }

        // ---- Gestion du catalogue (CatalogManagementView) ----
        public static string CatalogMgmt_Title { get { return Get("CatalogMgmt_Title"); } }

        /// <summary>
        /// The catalogue management tab names, from products through VAT, are seven separate keys.
        /// </summary>
        public static string CatalogMgmt_TabProduits { get { return Get("CatalogMgmt_TabProduits"); } }

        public static string CatalogMgmt_TabFamilles { get { return Get("CatalogMgmt_TabFamilles"); } }

        public static string CatalogMgmt_TabSousFamilles { get { return Get("CatalogMgmt_TabSousFamilles"); } }

        public static string CatalogMgmt_TabUnites { get { return Get("CatalogMgmt_TabUnites"); } }

        public static string CatalogMgmt_TabNatures { get { return Get("CatalogMgmt_TabNatures"); } }

        public static string CatalogMgmt_TabMarques { get { return Get("CatalogMgmt_TabMarques"); } }

        public static string CatalogMgmt_TabTva { get { return Get("CatalogMgmt_TabTva"); } }

        /// <summary>
        /// The generic action captions New, Edit, ToggleActive, Refresh, Save and Delete belong to
        /// this group. They are not shared with the UserMgmt_ or TablePlan_ equivalents.
        /// </summary>
        public static string CatalogMgmt_New { get { return Get("CatalogMgmt_New"); } }

        public static string CatalogMgmt_Edit { get { return Get("CatalogMgmt_Edit"); } }

        public static string CatalogMgmt_ToggleActive { get { return Get("CatalogMgmt_ToggleActive"); } }

        public static string CatalogMgmt_Refresh { get { return Get("CatalogMgmt_Refresh"); } }

        public static string CatalogMgmt_Save { get { return Get("CatalogMgmt_Save"); } }

        public static string CatalogMgmt_Delete { get { return Get("CatalogMgmt_Delete"); } }

        /// <summary>
        /// The column headers, parent-family, divisible, percentage and default-VAT labels are all
        /// independent keys, looked up per read.
        /// </summary>
        public static string CatalogMgmt_ColLibelle { get { return Get("CatalogMgmt_ColLibelle"); } }

        public static string CatalogMgmt_ColBarCode { get { return Get("CatalogMgmt_ColBarCode"); } }

        public static string CatalogMgmt_ColPrix { get { return Get("CatalogMgmt_ColPrix"); } }

        public static string CatalogMgmt_ColCaisse { get { return Get("CatalogMgmt_ColCaisse"); } }

        public static string CatalogMgmt_ColStatut { get { return Get("CatalogMgmt_ColStatut"); } }

        public static string CatalogMgmt_ColFamille { get { return Get("CatalogMgmt_ColFamille"); } }

        public static string CatalogMgmt_ColDivisible { get { return Get("CatalogMgmt_ColDivisible"); } }

        public static string CatalogMgmt_ColValeur { get { return Get("CatalogMgmt_ColValeur"); } }

        public static string CatalogMgmt_ColDefaut { get { return Get("CatalogMgmt_ColDefaut"); } }

        public static string CatalogMgmt_FamilleParente { get { return Get("CatalogMgmt_FamilleParente"); } }

        public static string CatalogMgmt_DivisibleCheck { get { return Get("CatalogMgmt_DivisibleCheck"); } }

        public static string CatalogMgmt_ValeurPct { get { return Get("CatalogMgmt_ValeurPct"); } }

        public static string CatalogMgmt_TvaParDefaut { get { return Get("CatalogMgmt_TvaParDefaut"); } }
        /// <summary>
        /// The read-only, edit-forbidden, parent-family and invalid-VAT messages are texts only. No
        /// permission or value check is made here.
        /// </summary>
        public static string CatalogMgmt_Caption { get { return Get("CatalogMgmt_Caption"); } }
        public static string CatalogMgmt_ReadOnlyStatus { get { return Get("CatalogMgmt_ReadOnlyStatus"); } }
        public static string CatalogMgmt_EditForbidden { get { return Get("CatalogMgmt_EditForbidden"); } }
        public static string CatalogMgmt_SelectFamilleParente { get { return Get("CatalogMgmt_SelectFamilleParente"); } }
        public static string CatalogMgmt_InvalidTva { get { return Get("CatalogMgmt_InvalidTva"); } }

        // ---- Plan de salle : tables (TablePlanView) ----
        public static string TablePlan_Title { get { return Get("TablePlan_Title"); } }

        /// <summary>
        /// Table plan entries, covering the table list, generation, layout grid and deletion
        /// confirmation.
        /// </summary>
        public static string TablePlan_Heading { get { return Get("TablePlan_Heading"); } }

        public static string TablePlan_Subtitle { get { return Get("TablePlan_Subtitle"); } }

        public static string TablePlan_GenerateLabel { get { return Get("TablePlan_GenerateLabel"); } }

        public static string TablePlan_GenerateHint { get { return Get("TablePlan_GenerateHint"); } }

        /// <summary>
        /// TablePlan_GenerateButton is a caption only. Table counts and limits shown in
        /// TablePlan_InvalidCount and TablePlan_MaxTables come from the resource texts, not from
        /// values held here.
        /// </summary>
        public static string TablePlan_GenerateButton { get { return Get("TablePlan_GenerateButton"); } }

        public static string TablePlan_ColTable { get { return Get("TablePlan_ColTable"); } }

        public static string TablePlan_LibelleLabel { get { return Get("TablePlan_LibelleLabel"); } }

        public static string TablePlan_New { get { return Get("TablePlan_New"); } }

        public static string TablePlan_Save { get { return Get("TablePlan_Save"); } }

        public static string TablePlan_Delete { get { return Get("TablePlan_Delete"); } }
        public static string TablePlan_Caption { get { return Get("TablePlan_Caption"); } }
        public static string TablePlan_InvalidCount { get { return Get("TablePlan_InvalidCount"); } }
        public static string TablePlan_MaxTables { get { return Get("TablePlan_MaxTables"); } }
        public static string TablePlan_TablesCreatedSuffix { get { return Get("TablePlan_TablesCreatedSuffix"); } }
        public static string TablePlan_SelectTable { get { return Get("TablePlan_SelectTable"); } }
        /// <summary>
        /// The delete-confirmation prefix and suffix fall back independently, like the StandBy_
        /// pair.
        /// </summary>
        public static string TablePlan_ConfirmDeletePrefix { get { return Get("TablePlan_ConfirmDeletePrefix"); } }
        public static string TablePlan_ConfirmDeleteSuffix { get { return Get("TablePlan_ConfirmDeleteSuffix"); } }

        /// <summary>
        /// The tables and layout tab captions, along with the layout labels below them, are grouped
        /// after the table list. Their place in the file has no effect on lookup.
        /// </summary>
        public static string TablePlan_TabTables { get { return Get("TablePlan_TabTables"); } }

        public static string TablePlan_TabLayout { get { return Get("TablePlan_TabLayout"); } }

        public static string TablePlan_LayoutHint { get { return Get("TablePlan_LayoutHint"); } }

        public static string TablePlan_Cols { get { return Get("TablePlan_Cols"); } }

        public static string TablePlan_Rows { get { return Get("TablePlan_Rows"); } }

        public static string TablePlan_SaveLayout { get { return Get("TablePlan_SaveLayout"); } }

        public static string TablePlan_AutoArrange { get { return Get("TablePlan_AutoArrange"); } }

        public static string TablePlan_LayoutSaved { get { return Get("TablePlan_LayoutSaved"); } }

        /// <summary>
        /// ProductButton_EditPrice is declared here, away from the other ProductButton_ entries,
        /// next to the three PriceEdit_ keys of the price dialog.
        /// </summary>
        public static string ProductButton_EditPrice { get { return Get("ProductButton_EditPrice"); } }
        public static string PriceEdit_Title { get { return Get("PriceEdit_Title"); } }
        public static string PriceEdit_PriceLabel { get { return Get("PriceEdit_PriceLabel"); } }
        public static string PriceEdit_Invalid { get { return Get("PriceEdit_Invalid"); } }
        /// <summary>
        /// The licence choice and expiry-alert entries come before the product editor and are
        /// separate from the License_ activation group further down. Both groups share one prefix
        /// but no keys.
        /// </summary>
        public static string License_ChoiceTitle { get { return Get("License_ChoiceTitle"); } }
        public static string License_ChoiceHeading { get { return Get("License_ChoiceHeading"); } }
        public static string License_ChoiceIntro { get { return Get("License_ChoiceIntro"); } }
        public static string License_ChoiceEvalButton { get { return Get("License_ChoiceEvalButton"); } }
        public static string License_ChoiceEvalDesc { get { return Get("License_ChoiceEvalDesc"); } }
        public static string License_ChoiceCodeButton { get { return Get("License_ChoiceCodeButton"); } }
        public static string License_ChoiceCodeDesc { get { return Get("License_ChoiceCodeDesc"); } }
        /// <summary>
        /// The expiry-alert title has two body variants, Active and Trial, as distinct keys. This
        /// class holds no licence state to choose between them.
        /// </summary>
        public static string License_ExpiryAlertTitle { get { return Get("License_ExpiryAlertTitle"); } }
        public static string License_ExpiryAlertActive { get { return Get("License_ExpiryAlertActive"); } }
        public static string License_ExpiryAlertTrial { get { return Get("License_ExpiryAlertTrial"); } }

        // ---- Produit — création/édition ----
        public static string ProduitEdit_Title { get { return Get("ProduitEdit_Title"); } }

        /// <summary>
        /// Product create and edit entries. HeadingNew and HeadingEdit are two keys; the class does
        /// not know which mode is open.
        /// </summary>
        public static string ProduitEdit_HeadingNew { get { return Get("ProduitEdit_HeadingNew"); } }

        public static string ProduitEdit_HeadingEdit { get { return Get("ProduitEdit_HeadingEdit"); } }

        /// <summary>
        /// The field labels run from name and barcode through pricing, quantity, visibility and
        /// image. Each one is looked up on its own.
        /// </summary>
        public static string ProduitEdit_Libelle { get { return Get("ProduitEdit_Libelle"); } }

        public static string ProduitEdit_BarCode { get { return Get("ProduitEdit_BarCode"); } }

        public static string ProduitEdit_Generate { get { return Get("ProduitEdit_Generate"); } }

        public static string ProduitEdit_Famille { get { return Get("ProduitEdit_Famille"); } }

        public static string ProduitEdit_SousFamille { get { return Get("ProduitEdit_SousFamille"); } }

        public static string ProduitEdit_Nature { get { return Get("ProduitEdit_Nature"); } }

        public static string ProduitEdit_Marque { get { return Get("ProduitEdit_Marque"); } }

        public static string ProduitEdit_Unite { get { return Get("ProduitEdit_Unite"); } }

        public static string ProduitEdit_Tva { get { return Get("ProduitEdit_Tva"); } }

        public static string ProduitEdit_PrixVente { get { return Get("ProduitEdit_PrixVente"); } }

        public static string ProduitEdit_PrixAchat { get { return Get("ProduitEdit_PrixAchat"); } }

        public static string ProduitEdit_PrixMin { get { return Get("ProduitEdit_PrixMin"); } }

        public static string ProduitEdit_Quantite { get { return Get("ProduitEdit_Quantite"); } }

        public static string ProduitEdit_PrixTtc { get { return Get("ProduitEdit_PrixTtc"); } }

        public static string ProduitEdit_VisibleCaisse { get { return Get("ProduitEdit_VisibleCaisse"); } }

        public static string ProduitEdit_Image { get { return Get("ProduitEdit_Image"); } }

        public static string ProduitEdit_ChooseImage { get { return Get("ProduitEdit_ChooseImage"); } }

        public static string ProduitEdit_RemoveImage { get { return Get("ProduitEdit_RemoveImage"); } }

        public static string ProduitEdit_Save { get { return Get("ProduitEdit_Save"); } }
        /// <summary>
        /// The read-only, not-found, image, price and required-field messages only supply text. The
        /// price rule and required-field rules live where these messages are shown.
        /// </summary>
        public static string ProduitEdit_ReadOnly { get { return Get("ProduitEdit_ReadOnly"); } }
        public static string ProduitEdit_NotFound { get { return Get("ProduitEdit_NotFound"); } }
        public static string ProduitEdit_ImageFilter { get { return Get("ProduitEdit_ImageFilter"); } }
        public static string ProduitEdit_ImageUnreadable { get { return Get("ProduitEdit_ImageUnreadable"); } }
        public static string ProduitEdit_PriceMustBePositive { get { return Get("ProduitEdit_PriceMustBePositive"); } }
        public static string ProduitEdit_UniteRequired { get { return Get("ProduitEdit_UniteRequired"); } }
        public static string ProduitEdit_TvaRequired { get { return Get("ProduitEdit_TvaRequired"); } }

        // ---- Gestion des utilisateurs (UserManagementView) ----
        public static string UserMgmt_Title { get { return Get("UserMgmt_Title"); } }

        /// <summary>
        /// User management entries, with list columns, actions and status messages.
        /// </summary>
        public static string UserMgmt_Subtitle { get { return Get("UserMgmt_Subtitle"); } }

        public static string UserMgmt_ShowInactive { get { return Get("UserMgmt_ShowInactive"); } }

        public static string UserMgmt_ColNomComplet { get { return Get("UserMgmt_ColNomComplet"); } }

        public static string UserMgmt_ColIdentifiant { get { return Get("UserMgmt_ColIdentifiant"); } }

        public static string UserMgmt_ColRole { get { return Get("UserMgmt_ColRole"); } }

        public static string UserMgmt_ColEtat { get { return Get("UserMgmt_ColEtat"); } }

        public static string UserMgmt_New { get { return Get("UserMgmt_New"); } }

        public static string UserMgmt_Edit { get { return Get("UserMgmt_Edit"); } }

        public static string UserMgmt_ResetPin { get { return Get("UserMgmt_ResetPin"); } }

        public static string UserMgmt_Deactivate { get { return Get("UserMgmt_Deactivate"); } }

        public static string UserMgmt_Activate { get { return Get("UserMgmt_Activate"); } }
        public static string UserMgmt_LoadError { get { return Get("UserMgmt_LoadError"); } }
        public static string UserMgmt_Error { get { return Get("UserMgmt_Error"); } }
        public static string UserMgmt_AccountCreated { get { return Get("UserMgmt_AccountCreated"); } }
        public static string UserMgmt_AccountUpdated { get { return Get("UserMgmt_AccountUpdated"); } }
        public static string UserMgmt_PinReset { get { return Get("UserMgmt_PinReset"); } }
        /// <summary>
        /// The deactivation confirmation prefix, suffix and caption are three lookups that each
        /// fall back to their own key.
        /// </summary>
        public static string UserMgmt_ConfirmDeactivatePrefix { get { return Get("UserMgmt_ConfirmDeactivatePrefix"); } }
        public static string UserMgmt_ConfirmDeactivateSuffix { get { return Get("UserMgmt_ConfirmDeactivateSuffix"); } }
        public static string UserMgmt_ConfirmDeactivateCaption { get { return Get("UserMgmt_ConfirmDeactivateCaption"); } }
        public static string UserMgmt_AccountActivated { get { return Get("UserMgmt_AccountActivated"); } }
        public static string UserMgmt_AccountDeactivated { get { return Get("UserMgmt_AccountDeactivated"); } }
        /// <summary>
        /// UserMgmt_StateActive and UserMgmt_StateInactive are the two state texts, read per call
        /// like every other entry.
        /// </summary>
        public static string UserMgmt_StateActive { get { return Get("UserMgmt_StateActive"); } }
        public static string UserMgmt_StateInactive { get { return Get("UserMgmt_StateInactive"); } }

        // ---- Utilisateur — création/édition (UserEditView) ----
        public static string UserEdit_Title { get { return Get("UserEdit_Title"); } }

        /// <summary>
        /// User create and edit entries. HeadingNew and HeadingEdit, and HintCreate and HintEdit,
        /// are each distinct pairs.
        /// </summary>
        public static string UserEdit_HeadingNew { get { return Get("UserEdit_HeadingNew"); } }

        public static string UserEdit_HeadingEdit { get { return Get("UserEdit_HeadingEdit"); } }

        public static string UserEdit_NomComplet { get { return Get("UserEdit_NomComplet"); } }

        public static string UserEdit_Identifiant { get { return Get("UserEdit_Identifiant"); } }

        public static string UserEdit_Role { get { return Get("UserEdit_Role"); } }

        /// <summary>
        /// The two role captions are display text only. They carry no role identifier that code
        /// could compare against.
        /// </summary>
        public static string UserEdit_RoleCaissier { get { return Get("UserEdit_RoleCaissier"); } }

        public static string UserEdit_RoleAdministrateur { get { return Get("UserEdit_RoleAdministrateur"); } }

        public static string UserEdit_Email { get { return Get("UserEdit_Email"); } }

        public static string UserEdit_Fonction { get { return Get("UserEdit_Fonction"); } }

        public static string UserEdit_Pin { get { return Get("UserEdit_Pin"); } }

        public static string UserEdit_PinConfirm { get { return Get("UserEdit_PinConfirm"); } }

        public static string UserEdit_HintCreate { get { return Get("UserEdit_HintCreate"); } }

        public static string UserEdit_HintEdit { get { return Get("UserEdit_HintEdit"); } }

        public static string UserEdit_Validate { get { return Get("UserEdit_Validate"); } }
        public static string UserEdit_NomCompletRequired { get { return Get("UserEdit_NomCompletRequired"); } }
        public static string UserEdit_IdentifiantRequired { get { return Get("UserEdit_IdentifiantRequired"); } }
        /// <summary>
        /// The PIN-minimum prefix and suffix are looked up separately. Any number placed between
        /// them is not supplied by this class.
        /// </summary>
        public static string UserEdit_PinMinPrefix { get { return Get("UserEdit_PinMinPrefix"); } }
        public static string UserEdit_PinMinSuffix { get { return Get("UserEdit_PinMinSuffix"); } }
        public static string UserEdit_PinNumericOnly { get { return Get("UserEdit_PinNumericOnly"); } }
        public static string UserEdit_PinMismatch { get { return Get("UserEdit_PinMismatch"); } }

        // ---- Réinitialisation du PIN (ResetPinView) ----
        public static string ResetPin_Title { get { return Get("ResetPin_Title"); } }

        /// <summary>
        /// PIN reset entries. ResetPin_AccountPrefix is returned verbatim, and
        /// ResetPin_UnknownAccount is its own message.
        /// </summary>
        public static string ResetPin_Heading { get { return Get("ResetPin_Heading"); } }

        public static string ResetPin_NewPin { get { return Get("ResetPin_NewPin"); } }

        public static string ResetPin_Confirm { get { return Get("ResetPin_Confirm"); } }

        public static string ResetPin_Hint { get { return Get("ResetPin_Hint"); } }

        public static string ResetPin_Validate { get { return Get("ResetPin_Validate"); } }
        public static string ResetPin_AccountPrefix { get { return Get("ResetPin_AccountPrefix"); } }
        public static string ResetPin_UnknownAccount { get { return Get("ResetPin_UnknownAccount"); } }
        /// <summary>
        /// The minimum, numeric-only and mismatch messages here duplicate the UserEdit_ and Wizard_
        /// ones in meaning but are separate keys with separate translations.
        /// </summary>
        public static string ResetPin_PinMinPrefix { get { return Get("ResetPin_PinMinPrefix"); } }
        public static string ResetPin_PinMinSuffix { get { return Get("ResetPin_PinMinSuffix"); } }
        public static string ResetPin_PinNumericOnly { get { return Get("ResetPin_PinNumericOnly"); } }
        public static string ResetPin_Mismatch { get { return Get("ResetPin_Mismatch"); } }

        // ---- Tableau de bord ----
        public static string Dashboard_Title { get { return Get("Dashboard_Title"); } }
        /// <summary>
        /// Dashboard entries: period choices, KPI names, tab names, column headers and mode labels.
        /// </summary>
        public static string Dashboard_PeriodToday { get { return Get("Dashboard_PeriodToday"); } }
        public static string Dashboard_PeriodRange { get { return Get("Dashboard_PeriodRange"); } }
        public static string Dashboard_PeriodMonth { get { return Get("Dashboard_PeriodMonth"); } }
        public static string Dashboard_PeriodSession { get { return Get("Dashboard_PeriodSession"); } }
        public static string Dashboard_Refresh { get { return Get("Dashboard_Refresh"); } }
        /// <summary>
        /// The KPI labels are only names. The dashboard figures they sit beside are not computed in
        /// this class.
        /// </summary>
        public static string Dashboard_KpiCa { get { return Get("Dashboard_KpiCa"); } }
        public static string Dashboard_KpiTickets { get { return Get("Dashboard_KpiTickets"); } }
        public static string Dashboard_KpiPanierMoyen { get { return Get("Dashboard_KpiPanierMoyen"); } }
        public static string Dashboard_KpiAnnulations { get { return Get("Dashboard_KpiAnnulations"); } }
        public static string Dashboard_KpiTablesServies { get { return Get("Dashboard_KpiTablesServies"); } }
        public static string Dashboard_KpiTablesOuvertes { get { return Get("Dashboard_KpiTablesOuvertes"); } }
        public static string Dashboard_TabRepartitions { get { return Get("Dashboard_TabRepartitions"); } }
        public static string Dashboard_ParProduit { get { return Get("Dashboard_ParProduit"); } }
        public static string Dashboard_AucuneDonnee { get { return Get("Dashboard_AucuneDonnee"); } }
        public static string Dashboard_ParFamille { get { return Get("Dashboard_ParFamille"); } }
        /// <summary>
        /// Dashboard_ParEntiteFormat is a plain string here. Its placeholders, if any, must survive
        /// translation unchanged.
        /// </summary>
        public static string Dashboard_ParEntiteFormat { get { return Get("Dashboard_ParEntiteFormat"); } }
        public static string Dashboard_TabPaiementsFlux { get { return Get("Dashboard_TabPaiementsFlux"); } }
        public static string Dashboard_RepartitionPaiement { get { return Get("Dashboard_RepartitionPaiement"); } }
        public static string Dashboard_FluxHoraire { get { return Get("Dashboard_FluxHoraire"); } }
        public static string Dashboard_TabSessions { get { return Get("Dashboard_TabSessions"); } }
        public static string Dashboard_ParSession { get { return Get("Dashboard_ParSession"); } }
        /// <summary>
        /// Several column keys, such as ColZ, ColCa and ColEcart, have Journal_ counterparts. The
        /// two screens still read separate entries.
        /// </summary>
        public static string Dashboard_ColZ { get { return Get("Dashboard_ColZ"); } }
        public static string Dashboard_ColOuverture { get { return Get("Dashboard_ColOuverture"); } }
        public static string Dashboard_ColCa { get { return Get("Dashboard_ColCa"); } }
        public static string Dashboard_ColTk { get { return Get("Dashboard_ColTk"); } }
        public static string Dashboard_ColEcart { get { return Get("Dashboard_ColEcart"); } }
        public static string Dashboard_BtnVentes { get { return Get("Dashboard_BtnVentes"); } }
        public static string Dashboard_BtnCsvComplet { get { return Get("Dashboard_BtnCsvComplet"); } }
        public static string Dashboard_DetailVente { get { return Get("Dashboard_DetailVente"); } }
        public static string Dashboard_ColProduit { get { return Get("Dashboard_ColProduit"); } }
        public static string Dashboard_ColQte { get { return Get("Dashboard_ColQte"); } }
        public static string Dashboard_ColPrix { get { return Get("Dashboard_ColPrix"); } }
        public static string Dashboard_ColMontant { get { return Get("Dashboard_ColMontant"); } }
        public static string Dashboard_ColCode { get { return Get("Dashboard_ColCode"); } }
        public static string Dashboard_ColHeure { get { return Get("Dashboard_ColHeure"); } }
        public static string Dashboard_ColClientTable { get { return Get("Dashboard_ColClientTable"); } }
        public static string Dashboard_ColLignes { get { return Get("Dashboard_ColLignes"); } }
        public static string Dashboard_ColNet { get { return Get("Dashboard_ColNet"); } }
        public static string Dashboard_ColEtat { get { return Get("Dashboard_ColEtat"); } }
        public static string Dashboard_ColPaiements { get { return Get("Dashboard_ColPaiements"); } }
        public static string Dashboard_TabCaisseEcarts { get { return Get("Dashboard_TabCaisseEcarts"); } }
        public static string Dashboard_CloturesNonConformes { get { return Get("Dashboard_CloturesNonConformes"); } }
        public static string Dashboard_BtnPdfAudit { get { return Get("Dashboard_BtnPdfAudit"); } }
        public static string Dashboard_ColFermeture { get { return Get("Dashboard_ColFermeture"); } }
        public static string Dashboard_ColOperateur { get { return Get("Dashboard_ColOperateur"); } }
        public static string Dashboard_ColTheorique { get { return Get("Dashboard_ColTheorique"); } }
        public static string Dashboard_ColCompte { get { return Get("Dashboard_ColCompte"); } }
        public static string Dashboard_ColCommentaire { get { return Get("Dashboard_ColCommentaire"); } }
        public static string Dashboard_Footer { get { return Get("Dashboard_Footer"); } }
        /// <summary>
        /// The restaurant and counter mode labels are distinct from Settings_ServiceTable,
        /// Settings_Comptoir and the Wizard_ equivalents.
        /// </summary>
        public static string Dashboard_ModeRestaurant { get { return Get("Dashboard_ModeRestaurant"); } }
        public static string Dashboard_ModeComptoir { get { return Get("Dashboard_ModeComptoir"); } }

        // ---- Journaux de vente ----
        public static string Journal_Title { get { return Get("Journal_Title"); } }
        /// <summary>
        /// Sales journal entries, with columns, info lines, reprint and CSV export messages.
        /// </summary>
        public static string Journal_ReprintZ { get { return Get("Journal_ReprintZ"); } }
        public static string Journal_ExportCsv { get { return Get("Journal_ExportCsv"); } }
        public static string Journal_InfoHint { get { return Get("Journal_InfoHint"); } }
        public static string Journal_JournauxHeader { get { return Get("Journal_JournauxHeader"); } }
        public static string Journal_ColZ { get { return Get("Journal_ColZ"); } }
        public static string Journal_ColOuverture { get { return Get("Journal_ColOuverture"); } }
        public static string Journal_ColFermeture { get { return Get("Journal_ColFermeture"); } }
        public static string Journal_ColOperateur { get { return Get("Journal_ColOperateur"); } }
        public static string Journal_ColCa { get { return Get("Journal_ColCa"); } }
        public static string Journal_ColTickets { get { return Get("Journal_ColTickets"); } }
        public static string Journal_ColCompte { get { return Get("Journal_ColCompte"); } }
        public static string Journal_ColEcart { get { return Get("Journal_ColEcart"); } }
        public static string Journal_ColEtat { get { return Get("Journal_ColEtat"); } }
        public static string Journal_SalesTitle { get { return Get("Journal_SalesTitle"); } }
        public static string Journal_ColCode { get { return Get("Journal_ColCode"); } }
        public static string Journal_ColHeure { get { return Get("Journal_ColHeure"); } }
        public static string Journal_ColClientTable { get { return Get("Journal_ColClientTable"); } }
        public static string Journal_ColLignes { get { return Get("Journal_ColLignes"); } }
        public static string Journal_ColNet { get { return Get("Journal_ColNet"); } }
        public static string Journal_ColPaiements { get { return Get("Journal_ColPaiements"); } }
        public static string Journal_Loading { get { return Get("Journal_Loading"); } }
        public static string Journal_Error { get { return Get("Journal_Error"); } }
        public static string Journal_CountSuffix { get { return Get("Journal_CountSuffix"); } }
        public static string Journal_SelectPrompt { get { return Get("Journal_SelectPrompt"); } }
        public static string Journal_InfoCa { get { return Get("Journal_InfoCa"); } }
        public static string Journal_InfoTickets { get { return Get("Journal_InfoTickets"); } }
        public static string Journal_InfoEcart { get { return Get("Journal_InfoEcart"); } }
        public static string Journal_InfoNotClosed { get { return Get("Journal_InfoNotClosed"); } }
        /// <summary>
        /// Journal_SalesTitlePrefix, Journal_CountSuffix and Journal_ReprintedPrefix are returned
        /// unchanged, so their spacing is set by the resource values.
        /// </summary>
        public static string Journal_SalesTitlePrefix { get { return Get("Journal_SalesTitlePrefix"); } }
        public static string Journal_SelectJournal { get { return Get("Journal_SelectJournal"); } }
        public static string Journal_NotClosedNoZ { get { return Get("Journal_NotClosedNoZ"); } }
        public static string Journal_Reprinting { get { return Get("Journal_Reprinting"); } }
        public static string Journal_RecapError { get { return Get("Journal_RecapError"); } }
        public static string Journal_ReprintedPrefix { get { return Get("Journal_ReprintedPrefix"); } }
        public static string Journal_PrintFailed { get { return Get("Journal_PrintFailed"); } }
        public static string Journal_PrinterUnreachable { get { return Get("Journal_PrinterUnreachable"); } }
        public static string Journal_NothingToExport { get { return Get("Journal_NothingToExport"); } }
        /// <summary>
        /// The Csv entries resolve in the current UI culture like screen text. Any export text
        /// taken from them therefore follows the language active when they were read.
        /// </summary>
        public static string Journal_CsvCashCompte { get { return Get("Journal_CsvCashCompte"); } }
        public static string Journal_CsvConforme { get { return Get("Journal_CsvConforme"); } }
        public static string Journal_CsvNon { get { return Get("Journal_CsvNon"); } }
        public static string Journal_CsvOui { get { return Get("Journal_CsvOui"); } }
        public static string Journal_ExportCsvDone { get { return Get("Journal_ExportCsvDone"); } }
        public static string Journal_ExportCsvJournaux { get { return Get("Journal_ExportCsvJournaux"); } }
        public static string Journal_ExportFailed { get { return Get("Journal_ExportFailed"); } }

        // ---- Réglages — Onglet Infos commerce ----
        public static string CommerceInfo_Nom { get { return Get("CommerceInfo_Nom"); } }
        /// <summary>
        /// Commerce-info entries, with field labels, logo status, validation messages and the logo
        /// dialog texts.
        /// </summary>
        public static string CommerceInfo_Matricule { get { return Get("CommerceInfo_Matricule"); } }
        public static string CommerceInfo_Denomination { get { return Get("CommerceInfo_Denomination"); } }
        public static string CommerceInfo_Adresse { get { return Get("CommerceInfo_Adresse"); } }
        public static string CommerceInfo_Telephone { get { return Get("CommerceInfo_Telephone"); } }
        public static string CommerceInfo_NumeroSerie { get { return Get("CommerceInfo_NumeroSerie"); } }
        public static string CommerceInfo_Logo { get { return Get("CommerceInfo_Logo"); } }
        public static string CommerceInfo_ChooseLogo { get { return Get("CommerceInfo_ChooseLogo"); } }
        public static string CommerceInfo_LogoNone { get { return Get("CommerceInfo_LogoNone"); } }
        /// <summary>
        /// CommerceInfo_LogoSet and CommerceInfo_LogoSetPrefix are two different keys. One can be
        /// used alone and the other with something appended.
        /// </summary>
        public static string CommerceInfo_LogoSet { get { return Get("CommerceInfo_LogoSet"); } }
        public static string CommerceInfo_LogoSetPrefix { get { return Get("CommerceInfo_LogoSetPrefix"); } }
        public static string CommerceInfo_LogoReadFail { get { return Get("CommerceInfo_LogoReadFail"); } }
        /// <summary>
        /// Each validation message is fixed text. The rules behind them are not in this class.
        /// </summary>
        public static string CommerceInfo_ValidationNom { get { return Get("CommerceInfo_ValidationNom"); } }
        public static string CommerceInfo_ValidationMatricule { get { return Get("CommerceInfo_ValidationMatricule"); } }
        public static string CommerceInfo_ValidationAdresse { get { return Get("CommerceInfo_ValidationAdresse"); } }
        public static string CommerceInfo_ValidationTelephone { get { return Get("CommerceInfo_ValidationTelephone"); } }
        public static string CommerceInfo_ChooseLogoTitle { get { return Get("CommerceInfo_ChooseLogoTitle"); } }
        public static string CommerceInfo_ImageFilter { get { return Get("CommerceInfo_ImageFilter"); } }

        // ---- Assistant de premier démarrage (WizardView) ----
        public static string Wizard_Title { get { return Get("Wizard_Title"); } }
        /// <summary>
        /// First-start wizard entries, the largest group here. They cover data source,
        /// establishment type, tables, mode, admin account and recap.
        /// </summary>
        public static string Wizard_StepWelcome { get { return Get("Wizard_StepWelcome"); } }
        public static string Wizard_SourceKeep { get { return Get("Wizard_SourceKeep"); } }
        public static string Wizard_SourceKeepHint { get { return Get("Wizard_SourceKeepHint"); } }
        public static string Wizard_SourceVierge { get { return Get("Wizard_SourceVierge"); } }
        public static string Wizard_SourceViergeHint { get { return Get("Wizard_SourceViergeHint"); } }
        public static string Wizard_SourceImport { get { return Get("Wizard_SourceImport"); } }
        public static string Wizard_SourceImportHint { get { return Get("Wizard_SourceImportHint"); } }
        public static string Wizard_BrowseDb { get { return Get("Wizard_BrowseDb"); } }
        public static string Wizard_NoFile { get { return Get("Wizard_NoFile"); } }
        public static string Wizard_TypeEtablissement { get { return Get("Wizard_TypeEtablissement"); } }
        public static string Wizard_Comptoir { get { return Get("Wizard_Comptoir"); } }
        public static string Wizard_ComptoirHint { get { return Get("Wizard_ComptoirHint"); } }
        public static string Wizard_ServiceTable { get { return Get("Wizard_ServiceTable"); } }
        public static string Wizard_ServiceTableHint { get { return Get("Wizard_ServiceTableHint"); } }
        public static string Wizard_Activite { get { return Get("Wizard_Activite"); } }
        public static string Wizard_PrefillCheck { get { return Get("Wizard_PrefillCheck"); } }
        public static string Wizard_NombreTables { get { return Get("Wizard_NombreTables"); } }
        public static string Wizard_TablesHint { get { return Get("Wizard_TablesHint"); } }
        public static string Wizard_ModeExploitation { get { return Get("Wizard_ModeExploitation"); } }
        public static string Wizard_Monoposte { get { return Get("Wizard_Monoposte"); } }
        public static string Wizard_MonoposteHint { get { return Get("Wizard_MonoposteHint"); } }
        public static string Wizard_Connecte { get { return Get("Wizard_Connecte"); } }
        public static string Wizard_ConnecteHint { get { return Get("Wizard_ConnecteHint"); } }
        public static string Wizard_AdminNom { get { return Get("Wizard_AdminNom"); } }
        public static string Wizard_AdminIdentifiant { get { return Get("Wizard_AdminIdentifiant"); } }
        public static string Wizard_AdminPin { get { return Get("Wizard_AdminPin"); } }
        public static string Wizard_AdminPinConfirm { get { return Get("Wizard_AdminPinConfirm"); } }
        public static string Wizard_RecapIntro { get { return Get("Wizard_RecapIntro"); } }
        public static string Wizard_Back { get { return Get("Wizard_Back"); } }
        public static string Wizard_Next { get { return Get("Wizard_Next"); } }
        public static string Wizard_Validate { get { return Get("Wizard_Validate"); } }
        /// <summary>
        /// The reset source option has its own pair of keys, separate from the blank-database
        /// option above it.
        /// </summary>
        public static string Wizard_SourceViergeReset { get { return Get("Wizard_SourceViergeReset"); } }
        public static string Wizard_SourceViergeResetHint { get { return Get("Wizard_SourceViergeResetHint"); } }
        public static string Wizard_StepWelcomeSub { get { return Get("Wizard_StepWelcomeSub"); } }
        public static string Wizard_StepModeTitle { get { return Get("Wizard_StepModeTitle"); } }
        public static string Wizard_StepModeSub { get { return Get("Wizard_StepModeSub"); } }
        public static string Wizard_StepCommerceTitle { get { return Get("Wizard_StepCommerceTitle"); } }
        public static string Wizard_StepCommerceSub { get { return Get("Wizard_StepCommerceSub"); } }
        public static string Wizard_StepAdminTitle { get { return Get("Wizard_StepAdminTitle"); } }
        /// <summary>
        /// The admin step has three subtitle variants, Keep, Reuse and New. This class does not
        /// choose among them.
        /// </summary>
        public static string Wizard_StepAdminSubKeep { get { return Get("Wizard_StepAdminSubKeep"); } }
        public static string Wizard_StepAdminSubReuse { get { return Get("Wizard_StepAdminSubReuse"); } }
        public static string Wizard_StepAdminSubNew { get { return Get("Wizard_StepAdminSubNew"); } }
        public static string Wizard_StepRecapTitle { get { return Get("Wizard_StepRecapTitle"); } }
        public static string Wizard_StepRecapSub { get { return Get("Wizard_StepRecapSub"); } }
        /// <summary>
        /// The database dialog title and the two filter captions are resources like any other and
        /// are looked up when read.
        /// </summary>
        public static string Wizard_SelectDbTitle { get { return Get("Wizard_SelectDbTitle"); } }
        public static string Wizard_SqliteFilter { get { return Get("Wizard_SqliteFilter"); } }
        public static string Wizard_AllFilesFilter { get { return Get("Wizard_AllFilesFilter"); } }
        public static string Wizard_SelectDbFirst { get { return Get("Wizard_SelectDbFirst"); } }
        public static string Wizard_ImportedConfiguredMsg { get { return Get("Wizard_ImportedConfiguredMsg"); } }
        public static string Wizard_ImportedCaption { get { return Get("Wizard_ImportedCaption"); } }
        public static string Wizard_ImportedMonoposteMsg { get { return Get("Wizard_ImportedMonoposteMsg"); } }
        public static string Wizard_ResetWarnMsg { get { return Get("Wizard_ResetWarnMsg"); } }
        public static string Wizard_ResetCaption { get { return Get("Wizard_ResetCaption"); } }
        /// <summary>
        /// The nomenclature preview fragments (prefix, families, subfamilies, products, family
        /// list) are independent lookups. A partly translated set mixes real text with raw keys.
        /// </summary>
        public static string Wizard_PreviewNoNomenclature { get { return Get("Wizard_PreviewNoNomenclature"); } }
        public static string Wizard_PreviewPrefillOff { get { return Get("Wizard_PreviewPrefillOff"); } }
        public static string Wizard_PreviewNomenclaturePrefix { get { return Get("Wizard_PreviewNomenclaturePrefix"); } }
        public static string Wizard_PreviewFamilles { get { return Get("Wizard_PreviewFamilles"); } }
        public static string Wizard_PreviewSousFamilles { get { return Get("Wizard_PreviewSousFamilles"); } }
        public static string Wizard_PreviewProduits { get { return Get("Wizard_PreviewProduits"); } }
        public static string Wizard_PreviewFamillesList { get { return Get("Wizard_PreviewFamillesList"); } }
        /// <summary>
        /// The table-count and admin checks mirror keys in TablePlan_, UserEdit_ and ResetPin_ but
        /// are separate entries.
        /// </summary>
        public static string Wizard_InvalidTableCount { get { return Get("Wizard_InvalidTableCount"); } }
        public static string Wizard_TooManyTables { get { return Get("Wizard_TooManyTables"); } }
        public static string Wizard_NomRequired { get { return Get("Wizard_NomRequired"); } }
        public static string Wizard_IdentifiantRequired { get { return Get("Wizard_IdentifiantRequired"); } }
        public static string Wizard_PinMinPrefix { get { return Get("Wizard_PinMinPrefix"); } }
        public static string Wizard_PinMinSuffix { get { return Get("Wizard_PinMinSuffix"); } }
        public static string Wizard_PinNumericOnly { get { return Get("Wizard_PinNumericOnly"); } }
        public static string Wizard_PinMismatch { get { return Get("Wizard_PinMismatch"); } }
        /// <summary>
        /// The recap fragments are many small prefixes and labels. Each is returned verbatim, with
        /// no separators added.
        /// </summary>
        public static string Wizard_RecapServiceTable { get { return Get("Wizard_RecapServiceTable"); } }
        public static string Wizard_RecapComptoir { get { return Get("Wizard_RecapComptoir"); } }
        public static string Wizard_RecapNomenclatureNone { get { return Get("Wizard_RecapNomenclatureNone"); } }
        public static string Wizard_RecapNomenclaturePrefix { get { return Get("Wizard_RecapNomenclaturePrefix"); } }
        public static string Wizard_RecapFamilles { get { return Get("Wizard_RecapFamilles"); } }
        public static string Wizard_RecapSousFamilles { get { return Get("Wizard_RecapSousFamilles"); } }
        public static string Wizard_RecapProduits { get { return Get("Wizard_RecapProduits"); } }
        public static string Wizard_RecapTablesPrefix { get { return Get("Wizard_RecapTablesPrefix"); } }
        public static string Wizard_RecapTablesSuffix { get { return Get("Wizard_RecapTablesSuffix"); } }
        public static string Wizard_RecapBaseReset { get { return Get("Wizard_RecapBaseReset"); } }
        public static string Wizard_RecapBaseKeep { get { return Get("Wizard_RecapBaseKeep"); } }
        public static string Wizard_RecapBaseNew { get { return Get("Wizard_RecapBaseNew"); } }
        public static string Wizard_RecapTypePrefix { get { return Get("Wizard_RecapTypePrefix"); } }
        public static string Wizard_RecapMode { get { return Get("Wizard_RecapMode"); } }
        public static string Wizard_RecapCommerce { get { return Get("Wizard_RecapCommerce"); } }
        public static string Wizard_RecapMatricule { get { return Get("Wizard_RecapMatricule"); } }
        public static string Wizard_RecapAdresse { get { return Get("Wizard_RecapAdresse"); } }
        public static string Wizard_RecapTelephone { get { return Get("Wizard_RecapTelephone"); } }
        public static string Wizard_RecapNumeroSerie { get { return Get("Wizard_RecapNumeroSerie"); } }
        public static string Wizard_RecapLogo { get { return Get("Wizard_RecapLogo"); } }
        public static string Wizard_RecapAdminUnchanged { get { return Get("Wizard_RecapAdminUnchanged"); } }
        public static string Wizard_RecapAdminPrefix { get { return Get("Wizard_RecapAdminPrefix"); } }
        /// <summary>
        /// The reset-failed, config-failed and cancel texts end the wizard group. The cancel
        /// message and its caption fall back independently.
        /// </summary>
        public static string Wizard_ResetFailed { get { return Get("Wizard_ResetFailed"); } }
        public static string Wizard_ConfigFailed { get { return Get("Wizard_ConfigFailed"); } }
        public static string Wizard_CancelMsg { get { return Get("Wizard_CancelMsg"); } }
        public static string Wizard_CancelCaption { get { return Get("Wizard_CancelCaption"); } }

        // ---- Réglages ----
        public static string Settings_Title { get { return Get("Settings_Title"); } }
        /// <summary>
        /// Settings entries, with tab names, module links, price mode and reconfiguration messages.
        /// </summary>
        public static string Settings_TabCommerce { get { return Get("Settings_TabCommerce"); } }
        public static string Settings_Save { get { return Get("Settings_Save"); } }
        public static string Settings_TabMode { get { return Get("Settings_TabMode"); } }
        /// <summary>
        /// Settings_ModeFrozenHint is a caption only. Whether the mode can still change is not
        /// decided here.
        /// </summary>
        public static string Settings_ModeFrozenHint { get { return Get("Settings_ModeFrozenHint"); } }
        public static string Settings_Reconfigure { get { return Get("Settings_Reconfigure"); } }
        public static string Settings_TabModules { get { return Get("Settings_TabModules"); } }
        public static string Settings_ModulesHint { get { return Get("Settings_ModulesHint"); } }
        public static string Settings_GestionUtilisateurs { get { return Get("Settings_GestionUtilisateurs"); } }
        public static string Settings_GestionCatalogue { get { return Get("Settings_GestionCatalogue"); } }
        public static string Settings_Raccourcis { get { return Get("Settings_Raccourcis"); } }
        public static string Settings_ParametresImpression { get { return Get("Settings_ParametresImpression"); } }
        public static string Settings_PlanSalle { get { return Get("Settings_PlanSalle"); } }
        public static string Settings_Licence { get { return Get("Settings_Licence"); } }
        public static string Settings_TabPrixTva { get { return Get("Settings_TabPrixTva"); } }
        /// <summary>
        /// The price-mode entries include a warning and an apply caption. The price conversion
        /// itself is not carried out in this class.
        /// </summary>
        public static string Settings_PrixModeTitle { get { return Get("Settings_PrixModeTitle"); } }
        public static string Settings_PrixModeDesc { get { return Get("Settings_PrixModeDesc"); } }
        public static string Settings_PrixTtcCheck { get { return Get("Settings_PrixTtcCheck"); } }
        public static string Settings_PrixModeWarn { get { return Get("Settings_PrixModeWarn"); } }
        public static string Settings_ApplyPrixMode { get { return Get("Settings_ApplyPrixMode"); } }
        public static string Settings_ServiceTable { get { return Get("Settings_ServiceTable"); } }
        public static string Settings_Comptoir { get { return Get("Settings_Comptoir"); } }
        public static string Settings_TypeEtablissementPrefix { get { return Get("Settings_TypeEtablissementPrefix"); } }
        public static string Settings_ModeExploitationPrefix { get { return Get("Settings_ModeExploitationPrefix"); } }
        public static string Settings_Monoposte { get { return Get("Settings_Monoposte"); } }
        public static string Settings_Connecte { get { return Get("Settings_Connecte"); } }
        public static string Settings_ServeurPrefix { get { return Get("Settings_ServeurPrefix"); } }
        public static string Settings_Autonome { get { return Get("Settings_Autonome"); } }
        public static string Settings_LoadError { get { return Get("Settings_LoadError"); } }
        public static string Settings_InfoSaved { get { return Get("Settings_InfoSaved"); } }
        public static string Settings_Error { get { return Get("Settings_Error"); } }
        public static string Settings_ReconfigureWarnMsg { get { return Get("Settings_ReconfigureWarnMsg"); } }
        public static string Settings_ReconfigureCaption { get { return Get("Settings_ReconfigureCaption"); } }
        public static string Settings_ReconfigureAppliedMsg { get { return Get("Settings_ReconfigureAppliedMsg"); } }
        public static string Settings_PrixLoadError { get { return Get("Settings_PrixLoadError"); } }
        public static string Settings_PrixModeAlready { get { return Get("Settings_PrixModeAlready"); } }
        /// <summary>
        /// The conversion message is assembled from a prefix, one of two direction texts and a
        /// suffix. Each of the four is a separate lookup and is returned without spacing changes.
        /// </summary>
        public static string Settings_PrixConvertPrefix { get { return Get("Settings_PrixConvertPrefix"); } }
        public static string Settings_PrixHtToTtc { get { return Get("Settings_PrixHtToTtc"); } }
        public static string Settings_PrixTtcToHt { get { return Get("Settings_PrixTtcToHt"); } }
        public static string Settings_PrixConvertSuffix { get { return Get("Settings_PrixConvertSuffix"); } }
        public static string Settings_PrixChangeCaption { get { return Get("Settings_PrixChangeCaption"); } }
        public static string Settings_PrixAppliedMsg { get { return Get("Settings_PrixAppliedMsg"); } }
        public static string Settings_PrixTvaCaption { get { return Get("Settings_PrixTvaCaption"); } }

        // ---- Licence & activation ----
        public static string License_Title { get { return Get("License_Title"); } }
        /// <summary>
        /// Licence activation entries, separate from the License_Choice and License_Expiry keys
        /// declared higher up.
        /// </summary>
        public static string License_InstallCodeLabel { get { return Get("License_InstallCodeLabel"); } }
        public static string License_Copy { get { return Get("License_Copy"); } }
        public static string License_ActivationLabel { get { return Get("License_ActivationLabel"); } }
        public static string License_ActivationTooltip { get { return Get("License_ActivationTooltip"); } }
        public static string License_Activate { get { return Get("License_Activate"); } }
        /// <summary>
        /// The phone and email prefixes are returned verbatim. Whatever contact details follow them
        /// are not part of these entries.
        /// </summary>
        public static string License_PhonePrefix { get { return Get("License_PhonePrefix"); } }
        public static string License_EmailPrefix { get { return Get("License_EmailPrefix"); } }
        public static string License_StatusUnavailable { get { return Get("License_StatusUnavailable"); } }
        public static string License_CodeCopied { get { return Get("License_CodeCopied"); } }
        public static string License_EnterCode { get { return Get("License_EnterCode"); } }


        // ---- Ticket imprimé ----
        public static string Ticket_DefaultFooter { get { return Get("Ticket_DefaultFooter"); } }
        /// <summary>
        /// Printed-ticket entries resolve against the UI culture of the reading thread, the same as
        /// screen text. This class has no separate culture for printed output.
        /// </summary>
        public static string Ticket_LabelTicket { get { return Get("Ticket_LabelTicket"); } }
        public static string Ticket_LabelDate { get { return Get("Ticket_LabelDate"); } }
        public static string Ticket_LabelClient { get { return Get("Ticket_LabelClient"); } }
        public static string Ticket_Total { get { return Get("Ticket_Total"); } }
        public static string Ticket_Remise { get { return Get("Ticket_Remise"); } }
        public static string Ticket_Tva { get { return Get("Ticket_Tva"); } }
        public static string Ticket_NetAPayer { get { return Get("Ticket_NetAPayer"); } }
        public static string Ticket_FiscalId { get { return Get("Ticket_FiscalId"); } }
        public static string Ticket_Phone { get { return Get("Ticket_Phone"); } }
        public static string Ticket_SerialNumber { get { return Get("Ticket_SerialNumber"); } }
        /// <summary>
        /// The Z-report entries form their own set, separate from the Cloture_ screen labels. A Z
        /// ticket and the closing screen can therefore word the same line differently.
        /// </summary>
        public static string Ticket_ZTitle { get { return Get("Ticket_ZTitle"); } }
        public static string Ticket_ZPrinted { get { return Get("Ticket_ZPrinted"); } }
        public static string Ticket_ZRegister { get { return Get("Ticket_ZRegister"); } }
        public static string Ticket_ZOpened { get { return Get("Ticket_ZOpened"); } }
        public static string Ticket_ZClosed { get { return Get("Ticket_ZClosed"); } }
        public static string Ticket_ZBy { get { return Get("Ticket_ZBy"); } }
        public static string Ticket_ZClosedBy { get { return Get("Ticket_ZClosedBy"); } }
        public static string Ticket_ZSalesRecap { get { return Get("Ticket_ZSalesRecap"); } }
        public static string Ticket_ZSalesCount { get { return Get("Ticket_ZSalesCount"); } }
        public static string Ticket_ZSalesTotal { get { return Get("Ticket_ZSalesTotal"); } }
        public static string Ticket_ZCancelCount { get { return Get("Ticket_ZCancelCount"); } }
        public static string Ticket_ZCancelAmount { get { return Get("Ticket_ZCancelAmount"); } }
        public static string Ticket_ZPaymentModes { get { return Get("Ticket_ZPaymentModes"); } }
        public static string Ticket_ZCash { get { return Get("Ticket_ZCash"); } }
        /// <summary>
        /// Ticket_ZCheckFormat, Ticket_ZCouponFormat and Ticket_ZCreditFormat are Format entries
        /// for some payment modes, while cash and card use plain keys. Translators must keep each
        /// Format entry's placeholder layout.
        /// </summary>
        public static string Ticket_ZCheckFormat { get { return Get("Ticket_ZCheckFormat"); } }
        public static string Ticket_ZCard { get { return Get("Ticket_ZCard"); } }
        public static string Ticket_ZCouponFormat { get { return Get("Ticket_ZCouponFormat"); } }
        public static string Ticket_ZCreditFormat { get { return Get("Ticket_ZCreditFormat"); } }
        public static string Ticket_ZReconciliation { get { return Get("Ticket_ZReconciliation"); } }
        public static string Ticket_ZInitialFund { get { return Get("Ticket_ZInitialFund"); } }
        public static string Ticket_ZPlusCashSales { get { return Get("Ticket_ZPlusCashSales"); } }
        public static string Ticket_ZExpectedCash { get { return Get("Ticket_ZExpectedCash"); } }
        public static string Ticket_ZCountedCash { get { return Get("Ticket_ZCountedCash"); } }
        public static string Ticket_ZVariance { get { return Get("Ticket_ZVariance"); } }
        public static string Ticket_ZVarianceComment { get { return Get("Ticket_ZVarianceComment"); } }
        public static string Ticket_ZFiscalNote { get { return Get("Ticket_ZFiscalNote"); } }
        public static string Ticket_ZNotAssigned { get { return Get("Ticket_ZNotAssigned"); } }
        /// <summary>
        /// The test-ticket entries include accent samples in lower and upper case and several
        /// Format keys. Each one is a normal lookup with the same key fallback.
        /// </summary>
        public static string Ticket_TestTitle { get { return Get("Ticket_TestTitle"); } }
        public static string Ticket_TestWidthFormat { get { return Get("Ticket_TestWidthFormat"); } }
        public static string Ticket_TestAccentsLower { get { return Get("Ticket_TestAccentsLower"); } }
        public static string Ticket_TestAccentsUpper { get { return Get("Ticket_TestAccentsUpper"); } }
        public static string Ticket_TestBoldText { get { return Get("Ticket_TestBoldText"); } }
        public static string Ticket_TestNormalText { get { return Get("Ticket_TestNormalText"); } }
        public static string Ticket_TestSampleTotal { get { return Get("Ticket_TestSampleTotal"); } }
        public static string Ticket_TestCopiesFormat { get { return Get("Ticket_TestCopiesFormat"); } }
        public static string Ticket_TestCutFormat { get { return Get("Ticket_TestCutFormat"); } }
        /// <summary>
        /// Ticket_Yes and Ticket_No are separate from the PrinterSettings_Diag yes and no texts and
        /// from the Journal_Csv ones.
        /// </summary>
        public static string Ticket_Yes { get { return Get("Ticket_Yes"); } }
        public static string Ticket_No { get { return Get("Ticket_No"); } }
        public static string Ticket_TestFooterLabel { get { return Get("Ticket_TestFooterLabel"); } }
        public static string Ticket_TestBarcodeLabel { get { return Get("Ticket_TestBarcodeLabel"); } }
        public static string Ticket_TestSuccessLine1 { get { return Get("Ticket_TestSuccessLine1"); } }
        public static string Ticket_TestSuccessLine2 { get { return Get("Ticket_TestSuccessLine2"); } }

        /// <summary>
        /// Because the class has no static constructor, this initializer runs before the first
        /// access to _rm, so its place at the end of the class does not matter. The first argument
        /// is the manifest base name of the embedded resources and must match it exactly, or
        /// lookups throw.
        /// </summary>
        private static readonly ResourceManager _rm =
            new ResourceManager("Telrilor.Caisse.Desktop.Localization.Strings", typeof(Strings).Assembly);
    }
}

using System;
using System.Configuration;
using System.Data.SQLite;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Telrilor.BusinessLogic.Results;
using Telrilor.Caisse.Desktop.Infrastructure;

namespace Telrilor.Caisse.Desktop.Licensing
{
    /// <summary>État de la licence de ce poste.</summary>
    public class LicenseInfo
    {
        public LicenseStatusKind Kind { get; set; }
        /// <summary>
        /// Only Active, Trial and the NotActivated built by ReadInfo set this. Every other kind,
        /// and the unreadable-database case, leaves it false.
        /// </summary>
        public bool IsOperational { get; set; }
        public bool IsPerpetual { get; set; }
        public int DaysRemaining { get; set; }
        public DateTime? ExpiresUtc { get; set; }
        public string StatusText { get; set; }
    }

    /// <summary>
    /// Licence du poste, enregistrée dans la table __AppMode. La clé d'activation est la signature
    /// ECDSA P-256 / SHA-256 de l'éditeur sur « code d'installation|AAAAMMJJ » (0 = permanente) :
    /// Base32 de 4 octets de date (gros-boutiste) suivis des 64 octets de signature. Elle est vérifiée
    /// avec la clé publique du réglage LicensePublicKey (Base64 de X||Y) ; réglage vide : toute clé est refusée.
    /// </summary>
    public sealed class LicenseService
    {
        public const int TrialDays = 30;
        private const string TrialStartKey = "licence_trial_start", LastSeenKey = "licence_last_seen", KeyKey = "licence_key";
        private const string Base32Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ234567";
        /// <summary>
        /// 4 date bytes plus a 64-byte signature give 68 bytes. That is written as 109 Base32
        /// characters, because 544 bits round up to 545.
        /// </summary>
        private const int KeyBytes = 4 + 64;

        /// <summary>Heure courante (UTC) ; remplacée par les tests.</summary>
        internal static Func<DateTime> Clock = () => DateTime.UtcNow;

        public static LicenseService Current { get; } = new LicenseService();

        /// <summary>Identifie ce poste : empreinte de l'adresse MAC, en 4 groupes de 4 caractères.</summary>
        public string InstallCode
        {
            // The first 8 bytes of SHA-256 give 16 hex digits in four groups. A different MAC
            // address, or the machine name when none is returned, gives a different code, and keys
            // are signed over this code.
            get
            {
                string id = DeviceIdentifier.GetMacAddress() ?? Environment.MachineName;
                using (var sha = SHA256.Create())
                {
                    string hex = BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes("Telrilor.Caisse|" + id)), 0, 8).Replace("-", "");
                    return string.Join("-", Enumerable.Range(0, 4).Select(i => hex.Substring(i * 4, 4)));
                }
            }
        }

        public bool IsOnboarded { get { return Read(TrialStartKey) != null; } }

        /// <summary>Choix de licence fait : démarre l'évaluation (une seule fois).</summary>
        public void MarkOnboarded()
        {
            // Writes only when no start exists, so calling again never restarts the trial.
            if (!IsOnboarded) Write(TrialStartKey, Clock().ToString("o", CultureInfo.InvariantCulture));
        }

        /// <summary>État de la licence ; une base illisible ne laisse pas passer le contrôle.</summary>
        public LicenseInfo GetInfo()
        {
            // Any exception, such as a missing __AppMode table, becomes NotActivated with
            // IsOperational left false.
            try { return ReadInfo(); }
            catch (Exception ex)
            {
                return new LicenseInfo { Kind = LicenseStatusKind.NotActivated, StatusText = "État de la licence illisible : " + ex.Message };
            }
        }

        private LicenseInfo ReadInfo()
        {
            DateTime now = Clock();
            DateTime? lastSeen = ReadDate(LastSeenKey), trialStart = ReadDate(TrialStartKey);
            // Checked before LastSeen is rewritten, so a clock set back keeps failing until it
            // passes the stored value again.
            if (lastSeen.HasValue && now < lastSeen.Value)
                return new LicenseInfo { Kind = LicenseStatusKind.Tampered,
                    StatusText = "La date de ce poste est antérieure à sa dernière utilisation : corrigez la date et l'heure de Windows." };
            // Rewritten on every read that gets past the check above, so the stored value never
            // moves backwards.
            Write(LastSeenKey, now.ToString("o", CultureInfo.InvariantCulture));

            string key = Read(KeyKey);
            DateTime? keyExpires;
            // A stored key that no longer verifies, for example after LicensePublicKey changes,
            // falls through to the trial logic.
            if (key != null && Verify(Decode(key), out keyExpires))
            {
                if (!keyExpires.HasValue)
                    return new LicenseInfo { Kind = LicenseStatusKind.Active, IsOperational = true, IsPerpetual = true, StatusText = "Licence active (permanente)." };
                if (now < keyExpires.Value)
                    return new LicenseInfo { Kind = LicenseStatusKind.Active, IsOperational = true, ExpiresUtc = keyExpires, DaysRemaining = DaysUntil(keyExpires.Value, now),
                        StatusText = "Licence active jusqu'au " + keyExpires.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + "." };
                return new LicenseInfo { Kind = LicenseStatusKind.Expired, ExpiresUtc = keyExpires,
                    StatusText = "Licence expirée le " + keyExpires.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " : renouvelez-la pour continuer." };
            }

            // No trial start yet: the station is operational with no countdown until MarkOnboarded
            // runs.
            if (Read(TrialStartKey) == null)
                return new LicenseInfo { Kind = LicenseStatusKind.NotActivated, IsOperational = true,
                    StatusText = "Licence non activée : continuez en évaluation ou saisissez un code d'activation." };
            // Une date de début illisible compte comme une évaluation terminée.
            DateTime trialEnd = trialStart.HasValue ? trialStart.Value.AddDays(TrialDays) : DateTime.MinValue;
            if (now < trialEnd)
            {
                int days = DaysUntil(trialEnd, now);
                return new LicenseInfo { Kind = LicenseStatusKind.Trial, IsOperational = true, ExpiresUtc = trialEnd, DaysRemaining = days,
                    StatusText = "Version d'évaluation : " + days + " jour(s) restant(s)." };
            }
            return new LicenseInfo { Kind = LicenseStatusKind.TrialExpired,
                StatusText = "Période d'évaluation terminée : activez une licence pour continuer." };
        }

        /// <summary>Vérifie la clé (tirets, espaces et casse indifférents) et l'enregistre si elle est valide.</summary>
        public OperationResult TryActivate(string code)
        {
            string key = Normalize(code);
            byte[] data = Decode(key);
            if (data == null)
                return OperationResult.Fail("Clé d'activation invalide : vérifiez qu'elle est complète et correctement recopiée.");
            DateTime? expires;
            if (!Verify(data, out expires))
                return OperationResult.Fail("Clé d'activation refusée : elle n'a pas été émise pour ce poste. Contactez le support.");
            // A dated key is refused once Clock reaches its expiry; a permanent key (date 0) has
            // none.
            if (expires.HasValue && Clock() >= expires.Value)
                return OperationResult.Fail("Cette clé d'activation a expiré le " + expires.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + ".");
            // The normalized form is stored, so ReadInfo can decode it without calling Normalize.
            Write(KeyKey, key);
            return OperationResult.Ok("Licence activée. " + GetInfo().StatusText);
        }

        /// <summary>
        /// Rounded up: 2.1 days left gives 3, and 0.01 still gives 1.
        /// </summary>
        private static int DaysUntil(DateTime end, DateTime now) { return (int)Math.Ceiling((end - now).TotalDays); }

        private static string Normalize(string code)
        {
            // '=' padding is stripped too. A null code becomes empty and then fails the length
            // check in Decode.
            return new string((code ?? "").Where(c => c != '-' && c != '=' && !char.IsWhiteSpace(c)).ToArray()).ToUpperInvariant();
        }

        /// <summary>Base32 (RFC 4648) → octets ; null si un caractère est étranger ou si la longueur n'est pas celle d'une clé.</summary>
        private static byte[] Decode(string key)
        {
            // (68 × 8 + 4) / 5 = 109 characters. The last of the 545 bits stays unused in the
            // buffer.
            if (key.Length != (KeyBytes * 8 + 4) / 5) return null;
            var bytes = new byte[KeyBytes];
            int buffer = 0, bits = 0, n = 0;
            foreach (char c in key)
            {
                int v = Base32Chars.IndexOf(c);
                if (v < 0) return null;
                buffer = (buffer << 5) | v;
                bits += 5;
                if (bits >= 8 && n < KeyBytes) { bytes[n++] = (byte)(buffer >> (bits - 8)); bits -= 8; }
            }
            return bytes;
        }

        private bool Verify(byte[] data, out DateTime? expires)
        {
            expires = null;
            string pub = ConfigurationManager.AppSettings["LicensePublicKey"];
            if (data == null || string.IsNullOrWhiteSpace(pub)) return false;
            try
            {
                byte[] q = Convert.FromBase64String(pub.Trim());
                if (q.Length != 64) return false;
                // Big-endian yyyyMMdd value, or 0 for a permanent key. A first byte of 0x80 or
                // more makes it negative, and the date parse below then fails.
                int date = (data[0] << 24) | (data[1] << 16) | (data[2] << 8) | data[3];
                // The signed text uses the install code without dashes, in the uppercase hex that
                // BitConverter produces, followed by the date in invariant digits.
                byte[] signed = Encoding.UTF8.GetBytes(InstallCode.Replace("-", "") + "|" + date.ToString(CultureInfo.InvariantCulture));
                // q holds X then Y, 32 bytes each; the signature is the 64 bytes that follow the
                // date.
                var p = new ECParameters { Curve = ECCurve.NamedCurves.nistP256, Q = new ECPoint { X = q.Take(32).ToArray(), Y = q.Skip(32).ToArray() } };
                using (var ec = ECDsa.Create(p))
                    if (!ec.VerifyData(signed, data.Skip(4).ToArray(), HashAlgorithmName.SHA256)) return false;
                if (date == 0) return true;
                DateTime d;
                if (!DateTime.TryParseExact(date.ToString(CultureInfo.InvariantCulture), "yyyyMMdd", CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out d)) return false;
                expires = d;
                return true;
            }
            catch (Exception)
            {
                return false; // clé publique illisible ou point invalide
            }
        }

        private static DateTime? ReadDate(string key)
        {
            DateTime d;
            // Dates are stored as round-trip "o" text, so RoundtripKind brings back the UTC kind.
            // Missing or unparsable text gives null.
            return DateTime.TryParse(Read(key), CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out d) ? d : (DateTime?)null;
        }

        /// <summary>
        /// Opens a new connection on every call.
        /// </summary>
        private static string Read(string key)
        {
            using (var conn = new SQLiteConnection(SqliteBootstrap.GetConnectionString()))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    cmd.CommandText = "SELECT value FROM __AppMode WHERE key = @k LIMIT 1;";
                    cmd.Parameters.AddWithValue("@k", key);
                    object value = cmd.ExecuteScalar();
                    return value == null || value == DBNull.Value ? null : value.ToString();
                }
            }
        }

        private static void Write(string key, string value)
        {
            using (var conn = new SQLiteConnection(SqliteBootstrap.GetConnectionString()))
            {
                conn.Open();
                using (var cmd = conn.CreateCommand())
                {
                    // ON CONFLICT(key) needs a unique constraint on key. set_at is local time,
                    // while the stored dates are UTC.
                    cmd.CommandText = "INSERT INTO __AppMode(key, value, set_at) VALUES(@k, @v, datetime('now','localtime')) " +
                                      "ON CONFLICT(key) DO UPDATE SET value = excluded.value, set_at = excluded.set_at;";
                    cmd.Parameters.AddWithValue("@k", key);
                    cmd.Parameters.AddWithValue("@v", value);
                    cmd.ExecuteNonQuery();
                }
            }
        }
    }
}

using System;
using System.IO;
using System.Text;

namespace Telrilor.Caisse.Desktop.Licensing
{
    /// <summary>
    /// Activation par fichier : lecture et écriture du fichier licence importé dans la caisse.
    /// </summary>
    public static class LicenseFileImport
    {
        /// <summary>
        /// Header lines all start with "#", so ExtractCodeFromText skips them on import. Any line
        /// added here must also start with "#".
        /// </summary>
        public const string FileHeader =
            "# Fichier licence Telrilor Caisse\r\n" +
            "# Importez ce fichier dans la caisse : menu Licence -> Importer un fichier licence.\r\n";

        /// <summary>
        /// Lit le fichier et en extrait le code d'activation.
        /// Renvoie null si le fichier ne peut pas être lu ou s'il est vide.
        /// </summary>
        public static string ExtractCode(string path)
        {
            string content;
            try
            {
                content = File.ReadAllText(path);
            }
            catch
            {
                // Any read failure gives null, the same result as an empty file.
                return null;
            }
            return ExtractCodeFromText(content);
        }

        /// <summary>
        /// Extrait le code d'un texte collé ou saisi : concatène les lignes non vides qui ne sont pas des commentaires « # ».
        /// Un texte vide renvoie null.
        /// </summary>
        public static string ExtractCodeFromText(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            var sb = new System.Text.StringBuilder();
            // "\r" is stripped before splitting, so both CRLF and LF files work.
            foreach (var rawLine in text.Replace("\r", "").Split('\n'))
            {
                var line = rawLine.Trim();
                // Trimming comes before the "#" test, so indented comments are skipped too.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                // Lines are joined with no separator, so a wrapped code is rebuilt. For example,
                // "AB12" and "CD34" give "AB12CD34".
                sb.Append(line);
            }
            // Text holding only comments or blanks gives "", not null.
            return sb.ToString();
        }

        /// <summary>
        /// Construit le contenu du fichier d'activation : l'entête informatif + le code.
        /// </summary>
        public static string BuildFileContent(string activationCode)
        {
            return FileHeader + activationCode + "\r\n";
        }
    }
}

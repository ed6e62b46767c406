using System; using System.Collections.Generic; using System.IO; using System.Text;
namespace PrintRegistry {
    // Schreibbare Konfiguration für die Windows-Version (printregistry.config: KEY=Wert, „#" am Zeilenanfang =
    // Kommentar). Gleiche Schlüssel wie die Umgebungsvariablen der Docker-Version: PORT, MDNS_ENABLED,
    // MDNS_NAME, BACKUP_KEEP, POSTFACH_DIR … – Änderungen wirken nach einem Neustart von PrintRegistry. Die Datei liegt im
    // Datenordner und ein Programm-Update überschreibt sie nicht. Ohne Datei gelten die Standardwerte.
    internal class Konfig {
        public const string DateiName = "printregistry.config";
        public static readonly string StandardDatenOrdner = System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "PrintRegistry");
        public const string StandardPostfach = "C:\\PrintRegistry";
        private readonly string datei;
        private readonly List<string> zeilen = new List<string>(); private readonly object sperre = new object(); private bool unlesbar;
        public Konfig(string datenOrdner) {
            datei = Path.Combine(datenOrdner, DateiName);
            // An unreadable file leaves the list empty. The next Setzen reads it again first, so it
            // never overwrites the other settings.
            try { if (File.Exists(datei)) zeilen.AddRange(File.ReadAllLines(datei, Encoding.UTF8)); } catch { unlesbar = true; /* Datei unlesbar – es zählen die Standardwerte */ }
        }
        public string Datei { get { return datei; } }
        public string Text(string schluessel, string standard) {
            // The first matching line wins, so later duplicates of a key are ignored. Keys are
            // case-insensitive, and only the first '=' splits, so a value may contain '='.
            lock (sperre) { foreach (string zeile in zeilen) { string z = zeile.Trim(); if (z.StartsWith("#") || z.IndexOf('=') < 0) continue;
                if (!string.Equals(z.Substring(0, z.IndexOf('=')).Trim(), schluessel, StringComparison.OrdinalIgnoreCase)) continue;
                // An empty value counts as unset. For example, "PORT=" returns the default.
                string wert = z.Substring(z.IndexOf('=') + 1).Trim(); return wert == "" ? standard : wert; } }
            return standard;
        }
        /// <summary>
        /// A missing, empty or non-numeric value gives the default, and so does a value outside the
        /// int range.
        /// </summary>
        public int Zahl(string schluessel, int standard) { int z; return int.TryParse(Text(schluessel, ""), out z) ? z : standard; }
        public bool Schalter(string schluessel, bool standard) {
            string w = Text(schluessel, "").ToLowerInvariant();
            // Every non-empty value except the listed negatives counts as true, so a typo such as
            // "ture" turns the switch on.
            return w == "" ? standard : !(w == "false" || w == "0" || w == "nein" || w == "no" || w == "off" || w == "aus");
        }
        public void Setzen(string schluessel, string wert) {
            lock (sperre) {
                // Ist die Datei noch immer unlesbar, wirft Setzen, statt sie zu überschreiben.
                if (unlesbar) { if (File.Exists(datei)) zeilen.AddRange(File.ReadAllLines(datei, Encoding.UTF8)); unlesbar = false; }
                bool gesetzt = false;
                for (int i = 0; i < zeilen.Count; i++) { string z = zeilen[i].Trim(); if (z.StartsWith("#") || z.IndexOf('=') < 0) continue;
                    if (!string.Equals(z.Substring(0, z.IndexOf('=')).Trim(), schluessel, StringComparison.OrdinalIgnoreCase)) continue;
                    // The line is rewritten in the caller's spelling of the key, and any comment
                    // on it is lost. Only the first match changes, the same one that Text reads.
                    zeilen[i] = schluessel + "=" + wert; gesetzt = true; break; }
                // The header is only written into a file that is still empty, so comments the user
                // added stay in place.
                if (!gesetzt) { if (zeilen.Count == 0) zeilen.AddRange(Kopf()); zeilen.Add(schluessel + "=" + wert); }
                Directory.CreateDirectory(Path.GetDirectoryName(datei));
                // Writing to a temporary file first, then swapping it in, means a crash never
                // leaves a half-written config file behind.
                string tmp = datei + ".tmp"; File.WriteAllLines(tmp, zeilen, new UTF8Encoding(false));
                if (File.Exists(datei)) File.Replace(tmp, datei, null); else File.Move(tmp, datei);
            }
        }
        public static IEnumerable<string> Kopf() { return new string[] {
            "# PrintRegistry – Einstellungen der Windows-Version",
            "# Gleiche Schlüssel wie die Umgebungsvariablen der Docker-Version. Änderungen wirken nach einem Neustart",
            "# von PrintRegistry (Infobereich → Beenden, dann wieder starten). Ein Update überschreibt diese Datei nicht.",
            "#   PORT          Port der Weboberfläche (ist er belegt, nimmt PrintRegistry den nächsten freien und merkt ihn sich)",
            "#   HTTPS_PORT    Port für den verschlüsselten Zugang https:// (Standard 8743; Zertifikat: System-Infos → HTTPS)",
            "#   SPRACHE       Sprache von Menü und Meldungen: de, en oder auto (= Sprache von Windows)",
            "#   MDNS_ENABLED  true = Name im Netzwerk (printregistry.local) für andere Geräte",
            "#   MDNS_NAME     Name im Netzwerk ohne .local",
            "#   BACKUP_KEEP   Anzahl der täglichen Sicherungen im Datenordner",
            "#   POSTFACH_DIR  Postfach-Ordner (darin eingang = Ziel für den Slicer-Export)",
        }; }
        // Standard-Postfachordner für die Inbox: „postfach" im Datenordner, sobald dort schon ein eingang für den
        // Slicer liegt, sonst C:\PrintRegistry.
        public static string PostfachStandard(string datenOrdner) {
            // An existing "eingang" subfolder is what makes the data folder win over
            // C:\PrintRegistry.
            string neu = Path.Combine(datenOrdner, "postfach");
            return Directory.Exists(Path.Combine(neu, "eingang")) ? neu : StandardPostfach;
        }
    }
}

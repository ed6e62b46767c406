/*
 * Checks how Konfig reads and writes printregistry.config and how Sprache picks a language. Each
 * test works in its own temporary folder, which Dispose deletes.
 */
using System; using System.Globalization; using System.IO; using System.Linq; using System.Threading; using PrintRegistry; using Xunit;
// Regeln von printregistry.config (Konfig) und der Sprachwahl (Sprache).
public class KonfigTests : IDisposable {
    private readonly string ordner = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
    public void Dispose() { if (Directory.Exists(ordner)) Directory.Delete(ordner, true); }
    /// <summary>
    /// Writes the given lines as the config file and returns a Konfig that reads that folder.
    /// </summary>
    private Konfig Datei(params string[] zeilen) { Directory.CreateDirectory(ordner); File.WriteAllLines(Path.Combine(ordner, Konfig.DateiName), zeilen); return new Konfig(ordner); }

    [Fact] public void LesenNachDenRegeln() {
        // Commented lines are skipped and keys match regardless of case or surrounding spaces. The
        // first match wins (8080, not 9090), an empty value gives the default, and only the first
        // '=' splits, so the URL keeps b=c.
        Konfig k = Datei("# PORT=1", "port = 8080", "PORT=9090", "LEER=", "URL=http://a?b=c", "ZAHL=abc", "GROSS=99999999999", "N=42", "A=Nein", "B=aus", "C=ture");
        Assert.Equal("8080", k.Text("PORT", "x")); Assert.Equal("x", k.Text("LEER", "x")); Assert.Equal("http://a?b=c", k.Text("URL", "")); Assert.Equal("x", k.Text("FEHLT", "x"));
        // Zahl falls back to 7 for text, for a value beyond int range and for empty or missing
        // keys.
        Assert.Equal(new[] { 42, 7, 7, 7, 7 }, new[] { "N", "ZAHL", "GROSS", "LEER", "FEHLT" }.Select(s => k.Zahl(s, 7)));
        // Defaults are false except for FEHLT. "Nein" and "aus" read as off, while "ture" reads as
        // on.
        Assert.Equal(new[] { false, false, true, false, true }, new[] { "A", "B", "C", "LEER", "FEHLT" }.Select((s, i) => k.Schalter(s, i == 4)));
    }
    [Fact] public void SetzenErsetztDieErsteZeileUndBehaeltDenRest() {
        // Setzen rewrites the first matching line using the key as passed and keeps the comment
        // and the later PORT=2. A key not yet present is appended.
        Datei("# eigener Kommentar", "port=1", "PORT=2", "MDNS_NAME=farm").Setzen("Port", "8080"); new Konfig(ordner).Setzen("BACKUP_KEEP", "5");
        Assert.Equal(new[] { "# eigener Kommentar", "Port=8080", "PORT=2", "MDNS_NAME=farm", "BACKUP_KEEP=5" }, File.ReadAllLines(Path.Combine(ordner, Konfig.DateiName)));
        // No temporary file is left next to the config.
        Assert.False(File.Exists(Path.Combine(ordner, Konfig.DateiName + ".tmp")));
    }
    [Fact] public void SetzenNachGesperrterDateiBehaeltDieEinstellungen() {
        // The Konfig is made while the file is held open with no sharing, yet Setzen afterwards
        // keeps the lines already in the file.
        Konfig k; using (new FileStream(Datei("# eigener Kommentar", "MDNS_NAME=farm").Datei, FileMode.Open, FileAccess.ReadWrite, FileShare.None)) k = new Konfig(ordner);
        k.Setzen("PORT", "8080"); Assert.Equal(new[] { "# eigener Kommentar", "MDNS_NAME=farm", "PORT=8080" }, File.ReadAllLines(k.Datei));
    }
    [Fact] public void SetzenLegtOrdnerUndKopfAn() {
        new Konfig(ordner).Setzen("PORT", "8080");
        // For a missing folder, Setzen creates it and writes Kopf() before the setting.
        Assert.Equal(Konfig.Kopf().Concat(new[] { "PORT=8080" }), File.ReadAllLines(Path.Combine(ordner, Konfig.DateiName))); Assert.Equal("8080", new Konfig(ordner).Text("PORT", ""));
    }
    [Fact] public void PostfachStandardErstMitEingang() {
        Assert.Equal(Konfig.StandardPostfach, Konfig.PostfachStandard(ordner));
        // The data folder's postfach only becomes the default once its eingang subfolder exists.
        Directory.CreateDirectory(Path.Combine(ordner, "postfach", "eingang")); Assert.Equal(Path.Combine(ordner, "postfach"), Konfig.PostfachStandard(ordner));
    }
    [Fact] public void SpracheGegebenOderVomSystem() {
        CultureInfo alt = Thread.CurrentThread.CurrentUICulture;
        try {
            // Explicit values are trimmed and matched regardless of case. auto, empty, null and
            // unsupported values follow the UI culture, which gives en for French and de for
            // Austrian German.
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("fr-FR"); Assert.Equal(new[] { "de", "en", "en", "en", "en", "en" }, new[] { " DE ", "en", "auto", "", null, "fr" }.Select(Sprache.Ermitteln));
            Thread.CurrentThread.CurrentUICulture = new CultureInfo("de-AT"); Assert.Equal(new[] { "en", "de", "de" }, new[] { "en", "auto", "xx" }.Select(Sprache.Ermitteln));
        } finally { Thread.CurrentThread.CurrentUICulture = alt; }
    }
}

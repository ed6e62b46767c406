/*
 * Runs Setup end to end with ProgrammOrdner, DatenOrdner and the current folder moved into a
 * temporary folder for each test. Shares show up in the file named by NET_FREIGABEN, and links are
 * inspected with the external lnkinfo tool. The program start is seen through the gestartet.txt
 * that the started program writes.
 */
using System; using System.Diagnostics; using System.IO; using System.Threading; using System.Windows.Forms; using PrintRegistry; using PrintRegistrySetup; using Xunit;
// Setup über seine statischen Felder, wie SetupFenster es aufruft; net ist der Stand-in aus stubs/ auf PATH.
public class SetupTests : IDisposable {
    private readonly string ordner = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")), altOrdner = Environment.CurrentDirectory;
    /// <summary>
    /// The desktop link lands on the real desktop, so Dispose deletes it.
    /// </summary>
    private readonly string desktopLink = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory), "PrintRegistry.lnk");
    public SetupTests() {
        // Setup's fields are static and shared by all tests, so each constructor sets them again.
        Setup.ProgrammOrdner = Path.Combine(ordner, "Programm"); Setup.DatenOrdner = Path.Combine(ordner, "Daten"); Directory.CreateDirectory(Setup.DatenOrdner);
        // The net found on PATH records its shares in this file, which the tests read back.
        Environment.SetEnvironmentVariable("NET_FREIGABEN", Path.Combine(ordner, "freigaben")); Environment.CurrentDirectory = ordner; // Autostart ist unter Mono der aktuelle Ordner
    }
    public void Dispose() { Environment.CurrentDirectory = altOrdner; Directory.Delete(ordner, true); File.Delete(desktopLink); }
    /// <summary>
    /// Writes a config with SPRACHE=de and the given POSTFACH_DIR and returns the config's path.
    /// </summary>
    private string Postfach(string pfad) { string datei = Path.Combine(Setup.DatenOrdner, Konfig.DateiName); File.WriteAllText(datei, "SPRACHE=de\nPOSTFACH_DIR=" + pfad + "\n"); return datei; }
    private static string Lnkinfo(string lnk) { using (Process p = Process.Start(new ProcessStartInfo("lnkinfo", lnk) { UseShellExecute = false, RedirectStandardOutput = true })) return p.StandardOutput.ReadToEnd(); }

    [Fact] public void NeuInstallieren() {
        string postfach = Path.Combine(ordner, "postfach"), exe = Path.Combine(Setup.ProgrammOrdner, "PrintRegistry.exe"); Postfach(postfach);
        Setup.Installieren(true, true, true, true);
        Assert.True(File.Exists(exe)); Assert.True(Directory.Exists(Path.Combine(postfach, "eingang")));
        // Both links must name the exe, and their working-folder line must name the program
        // folder.
        foreach (string lnk in new[] { desktopLink, Path.Combine(ordner, "PrintRegistry.lnk") }) { string info = Lnkinfo(lnk); Assert.Contains(exe, info); Assert.Contains(": " + Setup.ProgrammOrdner + "\n", info); }
        // Exactly one share line appears, for the share name and the inbox.
        Assert.Equal("PrintRegistry=" + postfach + "\n", File.ReadAllText(Path.Combine(ordner, "freigaben")));
        Assert.Equal("\\\\" + Environment.MachineName + "\\PrintRegistry\\eingang", Setup.FreigabePfad);
        // Waits up to 100 × 100 ms = 10 s for the started program to write gestartet.txt.
        for (int i = 0; i < 100 && !File.Exists(Path.Combine(Setup.ProgrammOrdner, "gestartet.txt")); i++) Thread.Sleep(100);
        Assert.Contains("gestartet in " + Setup.ProgrammOrdner, File.ReadAllText(Path.Combine(Setup.ProgrammOrdner, "gestartet.txt")));
    }
    [Fact] public void FensterSchliesstErstNachDerInstallation() {
        Postfach(Path.Combine(ordner, "postfach"));
        using (SetupFenster f = new SetupFenster()) {
            // Closing the form while the install runs must not dispose it.
            f.Show(); f.AcceptButton.PerformClick(); f.Close(); Assert.False(f.IsDisposed);
            // AcceptButton becoming CancelButton is taken as the sign that the install has
            // finished, within at most 200 × 50 ms = 10 s.
            for (int i = 0; i < 200 && f.AcceptButton != f.CancelButton; i++) { Application.DoEvents(); Thread.Sleep(50); }
            f.Close(); Assert.True(f.IsDisposed);
        }
    }
    [Fact] public void AktualisierenBehaeltEinstellungenUndErsetztDieFreigabe() {
        string datei = Postfach(Path.Combine(ordner, "postfach")), konfig = File.ReadAllText(datei);
        Assert.Null(Setup.InstallierteVersion()); Setup.Installieren(false, false, false, true);
        // A second install must leave the config unchanged and still yield one share line, because
        // the old share is deleted first.
        Assert.Equal(AppVersion.Text, Setup.InstallierteVersion()); Setup.Installieren(false, false, false, true);
        Assert.Equal(konfig, File.ReadAllText(datei)); Assert.Single(File.ReadAllLines(Path.Combine(ordner, "freigaben")));
    }
    [Fact] public void FehlerErreichtDenAufrufer() {
        string datei = Path.Combine(ordner, "datei"); File.WriteAllText(datei, ""); Postfach(datei);
        // The inbox path is a file, so creating eingang fails with an IOException naming it, and
        // FreigabePfad stays null.
        Assert.Contains(datei, Assert.ThrowsAny<IOException>(() => Setup.Installieren(false, false, false, true)).Message);
        Assert.Null(Setup.FreigabePfad);
    }
}

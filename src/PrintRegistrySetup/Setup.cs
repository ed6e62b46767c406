/*
 * Installs PrintRegistry from the folder the setup runs in. Installieren copies every file found
 * there into ProgrammOrdner and writes .lnk files itself, without COM. It can also share the inbox
 * folder through the net command and start the installed exe. ProgrammOrdner and DatenOrdner are
 * static and settable, and Exe is recomputed from ProgrammOrdner on each use, so a caller can
 * redirect both before installing. Progress text goes out through Fortschritt, and FreigabePfad
 * holds the share path only after a successful share.
 */
using System; using System.Diagnostics; using System.IO; using System.Security.Principal; using System.Text; using PrintRegistry;
namespace PrintRegistrySetup {
    // Die eigentliche Installation: kopiert die Programmdateien neben dem Setup in den Programmordner, legt Verknüpfungen an, gibt
    // das Postfach frei und startet PrintRegistry. Der Datenordner mit printregistry.config bleibt unberührt.
    internal static class Setup {
        public const string Version = AppVersion.Text;
        public static string ProgrammOrdner = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "PrintRegistry");
        public static string DatenOrdner = Konfig.StandardDatenOrdner;
        /// <summary>
        /// No-op by default, so Installieren can report each step without a null check; a caller
        /// may replace it to show the text.
        /// </summary>
        public static Action<string> Fortschritt = delegate { };
        /// <summary>
        /// Set to null at the start of every Installieren and filled only after net has created the
        /// share, so after a failure it stays null.
        /// </summary>
        public static string FreigabePfad;
        private static string Exe { get { return Path.GetFullPath(Path.Combine(ProgrammOrdner, "PrintRegistry.exe")); } }
        /// <summary>
        /// Returns null when there is no PrintRegistry.exe in ProgrammOrdner, otherwise the product
        /// version stored in that exe.
        /// </summary>
        public static string InstallierteVersion() { return File.Exists(Exe) ? FileVersionInfo.GetVersionInfo(Exe).ProductVersion : null; }
        public static void Installieren(bool desktop, bool autostart, bool starten, bool freigabe) {
            FreigabePfad = null; Fortschritt(Sprache.T("Programmdateien werden kopiert …", "Copying the program files …")); Directory.CreateDirectory(ProgrammOrdner);
            // Only the top level of the setup's own folder is copied, overwriting files already
            // there, so an update replaces the old program files.
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory)) File.Copy(f, Path.Combine(ProgrammOrdner, Path.GetFileName(f)), true);
            Fortschritt(Sprache.T("Verknüpfungen werden angelegt …", "Creating the shortcuts …"));
            if (desktop) Verknuepfung(Environment.GetFolderPath(Environment.SpecialFolder.DesktopDirectory));
            if (autostart) Verknuepfung(Environment.GetFolderPath(Environment.SpecialFolder.Startup));
            if (freigabe) {
                Fortschritt(Sprache.T("Postfach wird im Netzwerk freigegeben …", "Sharing the inbox on the network …"));
                // The inbox comes from POSTFACH_DIR or else Konfig.PostfachStandard. Creating its
                // eingang subfolder makes the path exist before net shares it, and throws an
                // IOException if the path is a file.
                string postfach = new Konfig(DatenOrdner).Text("POSTFACH_DIR", Konfig.PostfachStandard(DatenOrdner)); Directory.CreateDirectory(Path.Combine(postfach, "eingang"));
                // Nach einem Update gibt es die Freigabe schon: sie wird ersetzt. „Jeder" heißt in jeder Windows-Sprache anders.
                Net("share PrintRegistry /delete");
                // The account name is looked up from the well-known world SID and granted CHANGE.
                // A non-zero exit of net turns its output into the exception below.
                string fehler = Net("share PrintRegistry=\"" + postfach + "\" \"/GRANT:" + new SecurityIdentifier(WellKnownSidType.WorldSid, null).Translate(typeof(NTAccount)).Value + ",CHANGE\"");
                if (fehler != null) throw new Exception(fehler);
                // The UNC path points at the eingang subfolder inside the share and uses this
                // machine's name.
                FreigabePfad = "\\\\" + Environment.MachineName + "\\PrintRegistry\\eingang";
            }
            // The started program gets the program folder as its current directory, whatever the
            // setup's own is.
            if (starten) { Fortschritt(Sprache.T("PrintRegistry wird gestartet …", "Starting PrintRegistry …")); Process.Start(new ProcessStartInfo(Exe) { WorkingDirectory = Path.GetDirectoryName(Exe), UseShellExecute = false }); }
        }
        // Ruft Windows' net auf; liefert bei einem Fehler dessen Meldung, sonst null.
        private static string Net(string argumente) {
            // Both streams are read to the end before waiting, and their texts are joined.
            using (Process p = Process.Start(new ProcessStartInfo("net", argumente) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true, RedirectStandardError = true })) {
                string ausgabe = p.StandardOutput.ReadToEnd() + p.StandardError.ReadToEnd(); p.WaitForExit(); return p.ExitCode == 0 ? null : ausgabe.Trim(); }
        }
        // PrintRegistry.lnk im Ordner, als Shell-Link-Datei (MS-SHLLINK) ohne COM geschrieben: Kopf, LinkInfo mit dem lokalen Pfad, Arbeitsordner.
        private static void Verknuepfung(string ordner) {
            // The target path is written in the system's ANSI code page with a terminating zero
            // byte, so pfad.Length includes that zero.
            string lnk = Path.GetFullPath(Path.Combine(ordner, "PrintRegistry.lnk")), arbeitsOrdner = Path.GetDirectoryName(Exe); byte[] pfad = Encoding.Default.GetBytes(Exe + "\0");
            // basis is the offset of the local path inside LinkInfo: a 0x1C-byte LinkInfo header
            // followed by the 17-byte VolumeID, 28 + 17 = 45.
            Directory.CreateDirectory(Path.GetDirectoryName(lnk)); int basis = 0x1C + 17;
            using (BinaryWriter w = new BinaryWriter(File.Create(lnk))) {
                // Header fields are the size, the link class ID and the flags, followed by 52 zero
                // bytes for the rest: 4 + 16 + 4 + 52 = 76 = 0x4C.
                w.Write(0x4C); w.Write(new Guid("00021401-0000-0000-C000-000000000046").ToByteArray()); w.Write(0x02 | 0x10 | 0x80); w.Write(new byte[52]); // HasLinkInfo, HasWorkingDir, IsUnicode
                // LinkInfo size is the 45 bytes before the path, plus the path, plus one zero
                // byte. The common path suffix offset points at that last byte, which gives an
                // empty suffix.
                w.Write(basis + pfad.Length + 1); w.Write(0x1C); w.Write(1); w.Write(0x1C); w.Write(basis); w.Write(0); w.Write(basis + pfad.Length);
                // Four ints and one zero byte for the empty label at offset 0x10 make up the 17
                // bytes announced first.
                w.Write(17); w.Write(3); w.Write(0); w.Write(0x10); w.Write((byte)0); w.Write(pfad); w.Write((byte)0); // VolumeID: Festplatte ohne Namen
                // The working folder is written as a counted UTF-16 string, with its length in
                // characters, because IsUnicode is set. The final zero int ends the file.
                w.Write((ushort)arbeitsOrdner.Length); w.Write(Encoding.Unicode.GetBytes(arbeitsOrdner)); w.Write(0);
            }
        }
    }
}

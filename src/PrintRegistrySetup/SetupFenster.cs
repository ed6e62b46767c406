/*
 * Builds the setup dialog, which shows whether a version is already installed, where the program,
 * data and inbox go, and four options, then runs Setup.Installieren on a background thread. Los
 * disables every control, routes Setup.Fortschritt messages to the status label, and copies the
 * checkbox states before the worker starts. While both buttons are disabled, FormClosing refuses
 * to close the window. The worker's final BeginInvoke re-enables only the cancel button, which
 * then acts as Close or Done.
 */
using System; using System.Diagnostics; using System.Drawing; using System.IO; using System.Text; using System.Windows.Forms; using System.Runtime.InteropServices; using PrintRegistry;
namespace PrintRegistrySetup {
    // Mini-Installer für PrintRegistry: legt auf Wunsch Verknüpfungen (Desktop, Autostart) an und gibt ggf. das
    // Postfach im Netzwerk für den Slicer frei. Beim Aktualisieren bleiben Daten und Einstellungen erhalten.
    internal class SetupFenster : Form {
        /// <summary>
        /// Los reads the checkboxes. The Enabled state of the two buttons also tells FormClosing
        /// whether the worker is still running.
        /// </summary>
        private readonly CheckBox desktop, autostart, starten, freigabe; private readonly Button los, abbrechen; private readonly Label status;
        public SetupFenster() {
            // A null alt means no installed version was found. It chooses between the install and
            // the update wording for the info text and the main button.
            string alt = Setup.InstallierteVersion(); Text = "PrintRegistry " + Setup.Version + " – Setup";
            // The window icon and the picture below both come from the running setup executable.
            Icon = Icon.ExtractAssociatedIcon(Application.ExecutablePath); FormBorderStyle = FormBorderStyle.FixedDialog; MaximizeBox = false;
            StartPosition = FormStartPosition.CenterScreen; ClientSize = new Size(520, 400); Font = new Font("Segoe UI", 9.5f); BackColor = Color.White;
            PictureBox bild = new PictureBox { Image = Icon.ExtractAssociatedIcon(Application.ExecutablePath).ToBitmap(), SizeMode = PictureBoxSizeMode.Zoom, Bounds = new Rectangle(24, 22, 48, 48) };
            Label titel = new Label { Text = "PrintRegistry " + Setup.Version, Font = new Font("Segoe UI", 16, FontStyle.Bold), ForeColor = Color.FromArgb(15, 118, 110), AutoSize = true, Location = new Point(84, 22) };
            Label info = new Label { Text = alt == null ? Sprache.T("Verwaltung für die 3D-Druckfarm – wird auf diesem PC installiert.", "Management for the 3D print farm – will be installed on this PC.")
                : Sprache.T("Installiert ist Version ", "Installed version: ") + alt + Sprache.T(". Daten und Einstellungen bleiben beim Aktualisieren erhalten.", ". Data and settings are kept when updating."),
                AutoSize = false, Bounds = new Rectangle(86, 58, 410, 40), ForeColor = Color.FromArgb(90, 90, 90) };
            // The inbox line is fixed text, while the program and data folders come from Setup.
            Label wo = new Label { Text = Sprache.T("Programm:  ", "Program:  ") + Setup.ProgrammOrdner + Sprache.T("\nDaten:  ", "\nData:  ") + Setup.DatenOrdner + Sprache.T("\nPostfach (Ziel für den Slicer-Export):  ", "\nInbox (target for the slicer export):  ") + "C:\\PrintRegistry\\eingang", AutoSize = false, Bounds = new Rectangle(24, 104, 480, 60) };
            desktop = new CheckBox { Text = Sprache.T("Verknüpfung auf dem Desktop", "Shortcut on the desktop"), Checked = true, AutoSize = true, Location = new Point(24, 172) };
            autostart = new CheckBox { Text = Sprache.T("Mit Windows starten (empfohlen – sonst ruhen Postfach und Datensicherung)", "Start with Windows (recommended – otherwise inbox and data backup are paused)"), Checked = true, AutoSize = true, Location = new Point(24, 198) };
            // The share path shown includes the machine name, e.g. \\PC1\PrintRegistry on a PC
            // named PC1.
            freigabe = new CheckBox { Text = Sprache.T("Postfach im Netzwerk freigeben (\\\\", "Share the inbox on the network (\\\\") + Environment.MachineName + Sprache.T("\\PrintRegistry – für den Slicer auf anderen PCs)", "\\PrintRegistry – for the slicer on other PCs)"), Checked = true, AutoSize = true, Location = new Point(24, 224) };
            starten = new CheckBox { Text = Sprache.T("PrintRegistry nach der Installation starten", "Start PrintRegistry after the installation"), Checked = true, AutoSize = true, Location = new Point(24, 250) };
            status = new Label { Text = "", AutoSize = false, Bounds = new Rectangle(24, 286, 480, 56), ForeColor = Color.FromArgb(15, 118, 110) };
            los = new Button { Text = alt == null ? Sprache.T("Installieren", "Install") : Sprache.T("Aktualisieren", "Update"), Bounds = new Rectangle(300, 352, 110, 32) };
            abbrechen = new Button { Text = Sprache.T("Abbrechen", "Cancel"), Bounds = new Rectangle(418, 352, 90, 32) };
            los.Click += delegate { Los(); }; abbrechen.Click += delegate { Close(); };
            // Auch das Schließfeld der Titelleiste schließt erst, wenn der Worker fertig ist.
            FormClosing += delegate(object s, FormClosingEventArgs e) { e.Cancel = !los.Enabled && !abbrechen.Enabled; };
            // Enter triggers the install button and Escape triggers cancel, as long as the buttons
            // are enabled.
            AcceptButton = los; CancelButton = abbrechen;
            Controls.AddRange(new Control[] { bild, titel, info, wo, desktop, autostart, freigabe, starten, status, los, abbrechen });
        }
        private void Los() {
            // Disabling both buttons turns on the FormClosing block, so the window stays open
            // until the worker re-enables abbrechen.
            los.Enabled = abbrechen.Enabled = desktop.Enabled = autostart.Enabled = starten.Enabled = freigabe.Enabled = false;
            // The worker thread calls Fortschritt, and BeginInvoke moves the label update onto the
            // UI thread. Without a window handle the message is dropped.
            Setup.Fortschritt = delegate(string s) { if (IsHandleCreated) BeginInvoke((Action)delegate { status.Text = s; }); };
            // The states are copied on the UI thread, so the worker never reads a control.
            bool d = desktop.Checked, a = autostart.Checked, st = starten.Checked, f = freigabe.Checked;
            // A background thread does not keep the process alive on its own.
            new System.Threading.Thread(delegate() {
                string fehler = null;
                try { Setup.Installieren(d, a, st, f); }
                catch (Exception ex) { fehler = ex.Message; }
                // Only the UI thread may change the labels and buttons. The window cannot be closed
                // before this call, as FormClosing holds it open.
                BeginInvoke((Action)delegate() {
                    // On failure only abbrechen comes back, relabelled Close. The install button
                    // stays disabled, so the dialog offers no retry.
                    if (fehler != null) { status.ForeColor = Color.Firebrick; status.Text = Sprache.T("Fehler: ", "Error: ") + fehler; abbrechen.Enabled = true; abbrechen.Text = Sprache.T("Schließen", "Close"); return; }
                    // The network target line is added only when Setup.FreigabePfad is not null.
                    status.Text = "PrintRegistry " + Setup.Version + Sprache.T(" ist installiert. Das Symbol im Infobereich (unten rechts) öffnet PrintRegistry.", " is installed. The icon in the notification area (bottom right) opens PrintRegistry.")
                        + (Setup.FreigabePfad != null ? Sprache.T("\nZiel für den Slicer-Export auf anderen PCs: ", "\nTarget for the slicer export on other PCs: ") + Setup.FreigabePfad : "");
                    // Moving AcceptButton to abbrechen lets Enter close the finished dialog.
                    abbrechen.Text = Sprache.T("Fertig", "Done"); abbrechen.Enabled = true; AcceptButton = abbrechen;
                });
            }) { IsBackground = true }.Start();
        }
    }
}

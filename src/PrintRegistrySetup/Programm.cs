using System; using System.Windows.Forms; using PrintRegistry;
namespace PrintRegistrySetup {
    internal static class Programm {
        [STAThread] static void Main() {
            // SPRACHE aus printregistry.config im Datenordner gilt auch für das Setup.
            Sprache.Aktuell = Sprache.Ermitteln(new Konfig(Setup.DatenOrdner).Text("SPRACHE", "auto"));
            Application.EnableVisualStyles(); Application.Run(new SetupFenster());
        }
    }
}

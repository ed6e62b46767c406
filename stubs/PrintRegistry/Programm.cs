using System; using System.IO; using System.Reflection;
[assembly: AssemblyInformationalVersion(PrintRegistry.AppVersion.Text)]
namespace PrintRegistry {
    // Stand-in für das Hauptprogramm PrintRegistry.exe, das nicht zu diesem Code gehört: vermerkt nur, dass es gestartet wurde
    // (eine Zeile in gestartet.txt in seinem Ordner).
    internal static class Programm {
        static void Main() { File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "gestartet.txt"), DateTime.Now + " gestartet in " + Environment.CurrentDirectory + "\n"); }
    }
}

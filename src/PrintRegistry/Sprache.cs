using System; using System.Globalization;
namespace PrintRegistry {
    // Sprache von Benutzeroberfläche, System und Meldungen: deutsch oder englisch. „auto" (oder fehlend) nimmt die
    // Sprache von Windows; ist die nicht deutsch, erscheint die Oberfläche englisch. Wird beim
    // Programmstart einmal ermittelt und danach nicht mehr gewechselt.
    internal static class Sprache {
        /// <summary>
        /// This is worked out once at type initialisation from the Windows UI language. A
        /// configured SPRACHE only applies if something assigns Aktuell later.
        /// </summary>
        public static string Aktuell = Ermitteln(null);
        public static bool En { get { return Aktuell == "en"; } }
        public static string T(string de, string en) { return En ? en : de; }
        public static string Ermitteln(string wunsch) {
            wunsch = (wunsch ?? "").Trim().ToLowerInvariant();
            // Only "de" or "en" are taken as they are. "auto", empty or any other value falls back
            // to the Windows language.
            if (wunsch == "de" || wunsch == "en") return wunsch;
            // Any non-German Windows language gives English.
            try { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "de" ? "de" : "en"; } catch { return "de"; }
        }
    }
}

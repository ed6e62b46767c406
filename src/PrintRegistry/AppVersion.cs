/*
 * Holds the program's version text, build stamp and a resource string as constants.
 */
namespace PrintRegistry { internal static class AppVersion {
    public const string Text = "1.3.3";
    public const string Build = "2026-11-15 20:45";
    public const string Ressourcen = "a361a87217beb16e4fa1b6934c266442f9b8e72917b3ea5491989a6d2ad338ed";
} }

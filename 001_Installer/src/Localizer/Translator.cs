/* SKELETON */
namespace Installer.Localizer
{
    public class Translator
    {
        public static Translator Instance { get; } = new Translator();
        public void InitTranslateConverter() => throw new System.NotImplementedException();
    }
    public static class TranslatorExtensions
    {
        public static string Translate(this string text) => throw new System.NotImplementedException();
        public static string ReplaceAppName(this string text) => throw new System.NotImplementedException();
    }
}

// Stand-in for the string table the name-hiding tool added: it decodes nothing and gives each id back as its decimal text.
namespace ResourceStrings
{
    internal static class StringLookup
    {
        internal static void Initialize() { }

        internal static string GetString(int id) => id.ToString(System.Globalization.CultureInfo.InvariantCulture);
    }
}

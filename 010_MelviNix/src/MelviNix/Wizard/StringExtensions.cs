using TelneVia;

namespace MelviNix
{
    public static class StringExtensions
    {
        /// <summary>Nome di file senza caratteri non ammessi (rimossi).</summary>
        public static string RemoveSpecialCharsFileName(this string a_Value)
        {
            return a_Value.RemoveSpecialCharsFileName(string.Empty);
        }

        /// <summary>Ultima parte della stringa divisa dal separatore.</summary>
        public static string SplitAndGetLast(this string a_Value, string a_Separator)
        {
            string[] parts = a_Value.Split(new[] { a_Separator }, System.StringSplitOptions.None);
            return parts[parts.Length - 1];
        }
    }
}

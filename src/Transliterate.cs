/*
 * Builds a lookup from space-separated "letter:latin" pairs at first use and replaces each mapped
 * character, leaving all others as they are; null comes back as an empty string. Each pair adds
 * the lowercase letter and its uppercase form, whose Latin text is capitalised on its first letter
 * only, so "Щука" becomes "Shchuka". Letters mapped to nothing are dropped.
 */
using System.Collections.Generic;
using System.Text;

// Writes Cyrillic letters in Latin ones so that names can be searched and sorted alike.
public static class Transliterate
{
    private static readonly Dictionary<char, string> Letters = build(
        "а:a б:b в:v г:g д:d е:e ё:e ж:zh з:z и:i й:y к:k л:l м:m н:n о:o п:p р:r с:s т:t у:u ф:f х:kh ц:ts ч:ch ш:sh щ:shch ъ: ы:y ь: э:e ю:yu я:ya і:i ї:yi є:ye ґ:g");

    private static Dictionary<char, string> build(string pairs)
    {
        var result = new Dictionary<char, string>();
        foreach (string pair in pairs.Split(' '))
        {
            string latin = pair.Substring(2);
            result[pair[0]] = latin;
            // An empty Latin part stays empty for the capital as well, since there is no first
            // letter to raise.
            result[char.ToUpperInvariant(pair[0])] = latin.Length > 0 ? char.ToUpperInvariant(latin[0]) + latin.Substring(1) : latin;
        }
        return result;
    }

    public static string transliterate(string text)
    {
        if (string.IsNullOrEmpty(text)) return text ?? string.Empty;
        var result = new StringBuilder(text.Length);
        foreach (char c in text)
        {
            string latin;
            if (Letters.TryGetValue(c, out latin)) result.Append(latin);
            else result.Append(c);
        }
        return result.ToString();
    }
}

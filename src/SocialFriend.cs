/*
 * Describes one social friend, with helpers for external ids of the form prefix:id, where the
 * prefix is a static shared by all friends. Also provides first-name and transliterated-name
 * helpers.
 */
using System;

public class SocialFriend
{
    public static string socialIdPrefix = null;

    public string id;
    public string name;
    public string firstName;
    public string photo;

    private string _transliterate_name;

    /// <summary>
    /// An id with no colon, or with a colon at position 0, gives an empty string: both 123 and :123
    /// yield empty, while fb:123 gives fb.
    /// </summary>
    public static string getSocialPrefix(string id)
    {
        int semicolon_position = id.IndexOf(':');

        if (semicolon_position > 0)
            return (id.Substring(0, semicolon_position));

        return (string.Empty);
    }

    /// <summary>
    /// Splits the same way as getSocialPrefix: fb:123 gives 123, but an id with no prefix gives an
    /// empty string rather than the id itself.
    /// </summary>
    public static string getSocialId(string id)
    {
        int semicolon_position = id.IndexOf(':');

        if (semicolon_position > 0)
            return (id.Substring(semicolon_position + 1));

        return (string.Empty);
    }

    public static bool hasRightSocialPrefix(string id)
    {
        return (getSocialPrefix(id) == socialIdPrefix);
    }

    /// <summary>
    /// With socialIdPrefix fb and id 123, this gives fb:123, which getSocialPrefix and getSocialId
    /// split back apart.
    /// </summary>
    public string externalId
    {
        get
        {
            return (socialIdPrefix + ":" + id);
        }
    }

    /// <summary>
    /// Returns the text before the first space; a name that starts with a space, or has no space,
    /// is returned whole.
    /// </summary>
    public string firstNameFromName
    {
        get
        {
            int pos = name.IndexOf(' ');

            if (pos > 0)
                return (name.Substring(0, pos));

            return (name);
        }
    }

    /// <summary>
    /// Computed once and cached, so later changes to name are not reflected here.
    /// </summary>
    public string transliterateName
    {
        get
        {
            if (_transliterate_name == null)
                _transliterate_name = transliterate(name);

            return (_transliterate_name);
        }
    }

    /// <summary>
    /// Lowercases the transliterated text, so comparisons made on the result ignore case.
    /// </summary>
    public static string transliterate(string text)
    {
        return (Transliterate.transliterate(text).ToLower());
    }
}

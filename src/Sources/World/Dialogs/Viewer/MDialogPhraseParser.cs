/*
 * Turns a dialog phrase's marked-up text into colored segments that can be revealed one visible
 * character at a time. A constructor first substitutes the {name} and {dog} placeholders.
 * readPhrase then walks the text once. It splits the text into PhrasePart runs at color markers,
 * records pause counts keyed by position, and notes for each visible character whether it is
 * whitespace. Callers query getLength, getPause and getWaitLetter as they advance a typed count.
 * They pass that count to getFormattedPhrase to get NGUI or Unity markup for the text revealed so
 * far.
 */
using System;
using System.Collections.Generic;
using Sources.World.Dialogs.DeveloperTools;
using Sources.World.Dialogs.Entities;

namespace Sources.World.Dialogs.Viewer
{
    public class MDialogPhraseParser
    {
        /// <summary>
        /// One run of text sharing one color. For ordinary runs, min is the visible-character count
        /// when the run began and max is the count when it was closed, so its text covers positions
        /// min up to max.
        /// </summary>
        private class PhrasePart
        {
            public readonly int min;
            public int max;
            public string prefix = string.Empty;
            public string text = string.Empty;
            public string suffix = string.Empty;

            public PhrasePart(int m)
            {
                min = m;
            }
        }

        /// <summary>
        /// Selects the markup syntax: NGUI wraps runs in [hex] and [-] tags, Unity in
        /// &lt;color=#hex&gt; and &lt;/color&gt;.
        /// </summary>
        public enum Mode
        {
            NGUI = 0,
            Unity = 1,
        }

        /// <summary>
        /// Count of visible characters read so far; after parsing it is the full revealable length.
        /// Pause and color markers are not counted.
        /// </summary>
        private int _length;
        private readonly Mode _mode;

        private const string _NAME_PLACEHOLDER = "{name}";
        private const string _DOG_PLACEHOLDER = "{dog}";

        /// <summary>
        /// Color table indexed by the digit in a *d* marker; index 0 is also the default color used
        /// at the start of a phrase and after **.
        /// </summary>
        private readonly string[] _colors = new string[]
        {
            "884a05",
            "098200",
            "003d82",
            "820600",
            "590082",
            "000000",
            "000000",
            "000000",
            "000000",
            "000000",
            "000000"
        };

        private readonly List<PhrasePart> _parts = new List<PhrasePart>();
        /// <summary>
        /// One flag per visible character, plus an extra false entry at index 0, so entry k
        /// describes the k-th visible character counting from 1; true means non-whitespace.
        /// </summary>
        private List<Boolean> _waitLetter = new List<Boolean>();
        /// <summary>
        /// Maps a position (visible count plus one at the marker) to the number of pause markers
        /// found there.
        /// </summary>
        private readonly Dictionary<int, int> _pauses = new Dictionary<int, int>();

        public MDialogPhraseParser(SerDialogPhrase phrase, Mode mode = Mode.NGUI)
        {
            _mode = mode;
            readPhrase(phrase.getTranslatedText());
        }

        public MDialogPhraseParser(MDialogPhrase phrase, Mode mode = Mode.NGUI)
        {
            _mode = mode;
            readPhrase(phrase.text);
        }

        private void addPause(int id)
        {
            // Repeated pauses at the same position are counted rather than overwritten, so "||"
            // yields 2.
            if (_pauses.ContainsKey(id))
            {
                _pauses[id]++;
            }
            else
            {
                _pauses[id] = 1;
            }
        }

        private void closeGroup(PhrasePart g)
        {
            // Only runs that hold text are stored, so markers at the start or back to back produce
            // no empty parts; max is fixed here to the current visible count.
            if (g.text.Length > 0)
            {
                g.max = _length;
                _parts.Add(g);
            }
        }

        private string getColorOpening(int id)
        {
            if (_mode == Mode.Unity)
            {
                return "<color=#" + _colors[id] + ">";
            }

            return "[" + _colors[id] + "]";
        }

        private string getColorClosing()
        {
            if (_mode == Mode.Unity)
            {
                return "</color>";
            }

            return "[-]";
        }

        private void readPhrase(string phrase_text)
        {
            _length = 0;
            _waitLetter = new List<bool>() { false };
            var last_group = new PhrasePart(_length);
            last_group.prefix = getColorOpening(0);
            last_group.suffix = getColorClosing();
            var current_group = last_group;
            var phrase = phrase_text;

            // Matched case-insensitively. Without a current player a fixed literal is inserted. A
            // player whose dialogName is null gets the translated word Friend, while an empty
            // dialogName is inserted as is.
            if (phrase.IndexOf(_NAME_PLACEHOLDER, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var player = Api.Instance.currentPlayer;
                string dialogName = null;
                if (player != null)
                {
                    dialogName = player.dialogName;
                }
                else
                {
                    dialogName = "PLAYER_NAME";
                }

                if (dialogName == null)
                {
                    dialogName = Translation._("Friend");
                }
                phrase = phrase.Replace(_NAME_PLACEHOLDER, dialogName, StringComparison.OrdinalIgnoreCase);
            }

            if (phrase.IndexOf(_DOG_PLACEHOLDER, StringComparison.OrdinalIgnoreCase) >= 0)
            {
                var player = Api.Instance.currentPlayer;
                string petName = null;
                if (player != null)
                {
                    petName = player.petName;
                }
                else
                {
                    petName = "DOG_NAME";
                }
                // Unlike the name, an empty pet name also falls back to the translation.
                if (String.IsNullOrEmpty(petName))
                {
                    petName = Translation._("Dog");
                }
                phrase = phrase.Replace(_DOG_PLACEHOLDER, petName, StringComparison.OrdinalIgnoreCase);
            }

            for (int i = 0; i < phrase.Length; i++)
            {
                var ch = phrase[i];

                // Check for a pause
                if (ch == '|')
                {
                    // The key uses the same 1-based offset as _waitLetter, so a pause written
                    // after five letters is stored under 6.
                    addPause(_length + 1);

                    // Unity doesn't support pauses, but it needs to see them anyway so it can account for them
                    if (_mode == Mode.Unity)
                    {
                        // Splits the current run around the marker. The text before it is closed,
                        // and a grey (pause) part with min equal to max is added without advancing
                        // _length. Typing resumes in a new run that copies the old prefix and
                        // suffix, so the color continues after the marker.
                        last_group = new PhrasePart(_length);
                        last_group.prefix = current_group.prefix;
                        last_group.suffix = current_group.suffix;
                        closeGroup(current_group);
                        current_group = new PhrasePart(_length);
                        current_group.text = "(pause)";
                        current_group.prefix = "<color=grey>";
                        current_group.suffix = "</color>";
                        closeGroup(current_group);
                        current_group = last_group;
                    }
                    continue;
                }

                // Check for a new color
                if (ch == '*')
                {
                    // A doubled asterisk returns to color 0. Example: "*2*hi**yo" gives a color-2
                    // run "hi" (0..2) and a color-0 run "yo" (2..4), with _length 4.
                    if ((i + 1 < phrase.Length) && (phrase[i + 1] == '*'))
                    {
                        closeGroup(current_group);
                        last_group = new PhrasePart(_length);
                        last_group.prefix = getColorOpening(0);
                        last_group.suffix = getColorClosing();
                        current_group = last_group;
                        ++i;
                        continue;
                    }
                    else if ((i + 2 < phrase.Length) && (phrase[i + 2] == '*'))
                    {
                        closeGroup(current_group);
                        current_group = new PhrasePart(_length);
                        // GetNumericValue returns -1 for a non-digit, and the range check turns
                        // that into 0. A lone asterisk matching neither pattern falls through and
                        // is kept as ordinary text.
                        var col = (int) Char.GetNumericValue(phrase[i + 1]);
                        if ((col > 9) || (col < 0))
                        {
                            col = 0;
                        }
                        current_group.prefix = getColorOpening(col);
                        current_group.suffix = getColorClosing();
                        i += 2;
                        continue;
                    }
                }

                // Only ordinary characters reach here, so _length and _waitLetter advance
                // together, one step per visible character.
                current_group.text += ch;
                if (char.IsWhiteSpace(ch))
                {
                    _waitLetter.Add(false);
                }
                else
                {
                    _waitLetter.Add(true);
                }
                _length++;
            }
            // Closes the final run so trailing text is included.
            closeGroup(current_group);
        }

        public int getLength()
        {
            return _length;
        }

        public int getPause(int length_p)
        {
            if (_pauses.ContainsKey(length_p))
            {
                return _pauses[length_p];
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Returns 1 when position length_p holds a non-whitespace character, and 0 for whitespace,
        /// for index 0 or for any position past the end.
        /// </summary>
        public int getWaitLetter(int length_p)
        {
            if (length_p < _waitLetter.Count)
            {
                return _waitLetter[length_p] ? 1 : 0;
            }

            return 0;
        }

        /// <summary>
        /// Appends every run ending at or before visible_length whole, then the first run that
        /// extends past it, cut to visible_length - min characters; later runs are omitted. Each
        /// run keeps its own prefix and suffix so tags stay paired. Example: runs "Hi " (0..3) and
        /// "there" (3..8) with visible_length 5 give "Hi " plus "th".
        /// </summary>
        public string getFormattedPhrase(int visible_length)
        {
            var added_last = false;
            var formatted_phrase = string.Empty;
            foreach (var part in _parts)
            {
                if (part.max <= visible_length)
                {
                    formatted_phrase += part.prefix + part.text + part.suffix;
                }
                else if (!added_last)
                {
                    formatted_phrase += part.prefix;
                    formatted_phrase += part.text.Substring(0, visible_length - part.min);
                    formatted_phrase += part.suffix;
                    added_last = true;
                }
            } 
            return formatted_phrase;
        }

        /// <summary>
        /// Every run is shown, since getLength covers all visible characters.
        /// </summary>
        public string getFullPhrase()
        {
            return getFormattedPhrase(getLength());
        }
    }
}

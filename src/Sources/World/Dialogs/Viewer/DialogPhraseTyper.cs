/*
 * Types a dialog phrase into a label one character at a time, with each step scheduled through the
 * tween manager's delay. typePhrase resets the state and bumps a typing id. typeNextLetter then
 * shows the current prefix and schedules itself again after a per-letter wait, or finishes once
 * the whole phrase is shown. Each scheduled step compares its captured id with the current one, so
 * starting a new phrase silently drops older chains. The first non-empty render lays out the full
 * padded phrase once to shrink the font, then freezes the label size.
 */
using System;
using System.Text.RegularExpressions;
using Sources.World.Dialogs.Entities;
using UnityEngine;

namespace Sources.World.Dialogs.Viewer
{
    public class DialogPhraseTyper : MonoBehaviour
    {
        public UTweenManager tween;
        public CandyLabel typeTo;
        /// <summary>
        /// Fired when typing ends on its own, after an error, or when skip interrupts it.
        /// </summary>
        [NonSerialized] public readonly SignalVoid signalOnFinishedTyping = new SignalVoid();
        private MDialogPhraseParser _current_phrase;
        private CallbackVoid _current_callback;
        private bool _is_typing;
        private int _current_length;
        /// <summary>
        /// Generation counter; delayed steps that carry an older value do nothing.
        /// </summary>
        private int _typing_id;

        private const float _LETTER_TIME = 0.035f;
        private const float _PAUSE_TIME = 0.5f;

        /// <summary>
        /// How close to the end typing must be for a single skip to also run the callback.
        /// </summary>
        public int allowSkipSymbols = 7;
        public int minTextLength;

        private bool _is_font_size_adjusted;

        private void Start()
        {
            typeTo.text = string.Empty;
        }
        /// <summary>
        /// Any earlier callback is replaced without being called.
        /// </summary>
        public void typePhrase(SerDialogPhrase phrase, CallbackVoid callback)
        {
            _current_phrase = new MDialogPhraseParser(phrase, MDialogPhraseParser.Mode.NGUI);
            _is_font_size_adjusted = false;

            _current_callback = callback;

            _is_typing = true;
            _current_length = 0;
            // Invalidates delayed steps still pending from the previous phrase.
            _typing_id++;
            typeNextLetter();
        }

        private void callCallback()
        {
            if (_current_callback != null)
            {
                _current_callback();
                _current_callback = null;
                _current_phrase = null;
            }
        }

        /// <summary>
        /// With minTextLength 20 and a 15-character phrase, (20-15)/2 = 2 gives the marker plus " _
        /// _". A phrase of exactly 20 still gets the marker but no pairs. Longer phrases are
        /// returned unchanged.
        /// </summary>
        private string wrapString(string str)
        {
            var length = _current_phrase.getLength();
            if (minTextLength != 0)
            {
                if (length <= minTextLength)
                {
                    var wrapElements = (minTextLength - length) / 2;
                    str += "[00000000]";
                    for (var i = 0; i < wrapElements; i++)
                    {
                        str += " _";
                    }
                }
            }
            return str;
        }

        private void showPhrase()
        {
            if (_current_phrase == null)
            {
                typeTo.text = string.Empty;
            }
            else
            {
                try
                {
                    if (_is_typing)
                    {
                        setText(_current_phrase.getFormattedPhrase(_current_length));
                    }
                    else
                    {
                        setText(_current_phrase.getFullPhrase());
                    }
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        private void setText(string text)
        {
            text = stripInvalidUnicodeCharacters(text);

            //Trying to get font size once
            if (!_is_font_size_adjusted && text.Length > 0)
            {
                var uilabel = typeTo.uilabel;
                var final_text = _current_phrase.getFullPhrase();
                final_text = wrapString(final_text);
                typeTo.text = final_text;

                // Shrinks the font to fit once, then switches to clamping and freezes the size, so
                // later partial texts keep that font size.
                uilabel.freezeSize = false;
                uilabel.overflowMethod = UILabel.Overflow.ShrinkContent;
                uilabel.ProcessText(false, true);
                uilabel.overflowMethod = UILabel.Overflow.ClampContent;
                uilabel.overflowEllipsis = false;
                uilabel.freezeSize = true;

                _is_font_size_adjusted = true;
            }

            typeTo.text = wrapString(text);
        }

        private static string stripInvalidUnicodeCharacters(string str)
        {
            // Removes unpaired UTF-16 surrogates, such as a high surrogate not followed by a low
            // one, which a cut-off prefix could leave.
            var regex = new Regex("([\ud800-\udbff](?![\udc00-\udfff]))|((?<![\ud800-\udbff])[\udc00-\udfff])");
            return regex.Replace(str, string.Empty);
        }

        private void typeNextLetter()
        {
            // Unity's overloaded null check; it stops delayed steps that arrive after the
            // component is destroyed.
            if (this == null)
            {
                return;
            }

            try
            {
                if (!_is_typing)
                {
                    showPhrase();
                }
                else if (_current_length >= _current_phrase.getLength())
                {
                    finishTyping();
                }
                else
                {
                    prepareForNextLetter();
                }
            }
            catch
            {
                // Any exception, for example after clean nulled the phrase, ends typing and shows
                // whatever remains.
                onTypingError();
            }
        }

        private void onTypingError()
        {
            finishTyping();
        }

        private void finishTyping()
        {
            _is_typing = false;
            showPhrase();

            signalOnFinishedTyping.Invoke();
        }

        private void prepareForNextLetter()
        {
            showPhrase();

            _current_length++;
            // For example, a wait of 1 and a pause of 1 give 0.035 + 0.5 = 0.535 s before the next
            // letter.
            var letter_time = _current_phrase.getWaitLetter(_current_length) * _LETTER_TIME +
                              _current_phrase.getPause(_current_length) * _PAUSE_TIME;
            var typing_id = _typing_id;
            tween.delayTime(letter_time, () =>
            {
                if (typing_id == _typing_id)
                {
                    typeNextLetter();
                }
            });
        }

        public void clean()
        {
            _current_phrase = null;

            showPhrase();
        }

        /// <summary>
        /// The first call during typing shows the full text. With allowSkipSymbols 7 and a
        /// 20-letter phrase, being at letter 14 (14+7 ≥ 20) also runs the callback, while at letter
        /// 10 it does not. A later call, made when not typing, runs it.
        /// </summary>
        public void skip()
        {
            if (_is_typing)
            {
                _is_typing = false;

                showPhrase();

                signalOnFinishedTyping.Invoke();

                if (_current_phrase != null && _current_length + allowSkipSymbols >= _current_phrase.getLength())
                {
                    callCallback();
                }
            }
            else
            {
                callCallback();
            }
        }
    }
}

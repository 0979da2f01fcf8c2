/*
 * Stores a selection from a key-to-description dictionary as two parallel strings: Key holds raw
 * keys and StringValue holds the display forms built by ParseKeyValue, both '|'-joined when
 * multi-selection is on. The constructor seeds both from the initial key and sets DisplayText
 * once. The Value setter then replaces or toggles entries, first stripping the unknown-value
 * suffix that ParseKeyValue appends to keys missing from the dictionary. Reading Value yields the
 * display string, or null while Key is empty. The translation manager supplies the unknown-value
 * text shared by ParseKeyValue, the setter and RemoveUnknownItemFromOtherValue.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Penmap.DependencyInjection;
using Brimeto.Penmap.Storage.Core.Types;
using Brimeto.OBVANEX.Elements;

namespace TerraFlex.Elements
{
    public partial class DictionaryElement : StringElement
    {
        /// <summary>
        /// Resolved in the constructor before any ParseKeyValue call, because ParseKeyValue needs
        /// it for the unknown-value text.
        /// </summary>
        readonly private Brimeto.Penmap.Core.Utils.Interfaces.ITranslationManager _translationManager;

        public DictionaryElement(string caption, string key, Dictionary<string, string> dictionary, bool limitToList, bool sort, bool multiSelection, int maxLength, ListExtDisplayValueType showValueAndDescription) : base(caption, null)
        {
            _translationManager = DependencyManager.Get<Brimeto.Penmap.Core.Utils.Interfaces.ITranslationManager>();
            ShowValueAndDescription = showValueAndDescription;
            LimitToList = limitToList;
            Key = key;
            Sort = sort;
            MaximumLength = maxLength;
            AllowMultiSelect = multiSelection;
            DictionaryChoices = dictionary;

            // ShowValueAndDescription and DictionaryChoices must already be assigned here, since
            // ParseKeyValue reads both.
            if (AllowMultiSelect == true)
            {
                ShowChoiceIndicator = true;
                StringValue = string.Empty;
            }
            else
            {
                StringValue = ParseKeyValue(key);
            }

            // A multi-select key such as "A|B" becomes "A - descA|B - descB" under SaveAndShowAll;
            // with an empty key StringValue stays empty.
            if (!string.IsNullOrEmpty(key) && AllowMultiSelect)
            {
                List<string?> values = key.Split('|').Select(ParseKeyValue).ToList();
                StringValue = string.Join("|", values);
            }

            UpdateDisplayText(StringValue);
        }


        /// <summary>
        /// In multi-select mode each set toggles one entry in both Key and StringValue rather than
        /// replacing the selection.
        /// </summary>
        public override object Value
        {
            set
            {
                // Null clears the selection in every mode.
                if (value == null)
                {
                    StringValue = null;
                    Key = null;
                    return;
                }

                List<string>? keyValues = null;
                List<string>? stringValues = null;

                // Both lists stay null in single-select mode, so the list branches below only run
                // for multi-select.
                if (AllowMultiSelect == true)
                {
                    if (!string.IsNullOrEmpty(Key))
                    {
                        keyValues = Key.Split('|').ToList();
                    }
                    else
                    {
                        keyValues = new List<string>();
                    }

                    if (!string.IsNullOrEmpty(StringValue))
                    {
                        stringValues = StringValue.Split('|').ToList();
                    }
                    else
                    {
                        stringValues = new List<string>();
                    }
                }

                var v = value.ToString()!;
                
                var unknownText = _translationManager.GetTranslationFromId("unknownValue");

                // A value echoed back from the display, e.g. "Z - U" where U is the unknown text,
                // is cut to "Z" so it can match as a key.
                if (v.Contains(unknownText))
                {
                    v = RemoveUnknownItemFromOtherValue(v);
                }

                // Matching is exact and ordinal against keys; a missing key yields a default pair
                // whose Value is null, so an entry with a null description also counts as
                // unmatched.
                var matchingItem = DictionaryChoices.FirstOrDefault(c => string.Equals(c.Key, v));
                if (matchingItem.Value != null)
                {
                    string? matchedKey = matchingItem.Key;
                    string? matchedValue = ParseKeyValue(matchingItem.Key);

                    if (AllowMultiSelect == true)
                    {
                        if (stringValues != null)
                        {
                            // Toggle: selecting an already chosen item removes it, otherwise it is
                            // appended; the key list is toggled the same way to keep both lists
                            // aligned.
                            if (stringValues.Contains(matchedValue))
                            {
                                stringValues.Remove(matchedValue);
                            }
                            else
                            {
                                stringValues.Add(matchedValue);
                            }

                            StringValue = string.Join("|", stringValues);
                        }

                        if (keyValues != null)
                        {
                            if (keyValues.Contains(matchedKey))
                            {
                                keyValues.Remove(matchedKey);
                            }
                            else
                            {
                                keyValues.Add(matchedKey);
                            }

                            Key = string.Join("|", keyValues);
                        }
                    }
                    else
                    {
                        Key = matchedKey;
                        StringValue = matchedValue;
                    }
                }
                else
                {
                    // With LimitToList, an unmatched value clears a single selection but leaves a
                    // multi-selection unchanged.
                    if (LimitToList)
                    {
                        Key = AllowMultiSelect ? Key : null;
                        StringValue = AllowMultiSelect ? StringValue : null;
                    }
                    else
                    {
                        // Free text is kept as the key; since it is not in the dictionary,
                        // ParseKeyValue shows it as "v - U".
                        if (AllowMultiSelect != true)
                        {
                            Key = v;
                            StringValue = ParseKeyValue(Key);
                            return;
                        }

                        if (stringValues != null)
                        {
                            var selectedValue = ParseKeyValue(v);
                            if (stringValues.Contains(selectedValue))
                            {
                                stringValues.Remove(selectedValue);
                            }
                            else
                            {
                                stringValues.Add(selectedValue);
                            }

                            StringValue = string.Join("|", stringValues);
                        }


                        // Unreachable as null in multi-select mode; keyValues was built above.
                        if (keyValues == null) return;

                        if (keyValues.Contains(v))
                        {
                            keyValues.Remove(v);
                        }
                        else
                        {
                            keyValues.Add(v);
                        }

                        Key = string.Join("|", keyValues);
                    }
                }
            }
            get
            {
                // Key, not StringValue, decides whether anything is selected.
                if (string.IsNullOrEmpty(Key))
                {
                    return null;
                }

                return StringValue;
            }
        }


        /// <summary>
        /// returns <value> - <description> if title is set to ShowAll, only the value or only the description otherwise, and NULL for an empty key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public string? ParseKeyValue(string key)
        {
            // Null or empty keys give null, which the constructor relies on for an empty initial
            // key.
            if (string.IsNullOrEmpty(key))
            {
                return null;
            }

            DictionaryChoices.TryGetValue(key, out var description);
            var showValueAndDescription = ShowValueAndDescription;

            // A key missing from the dictionary, or mapped to an empty description, is always
            // shown as "key - U" whatever the configured display type.
            if (string.IsNullOrEmpty(description))
            {
                showValueAndDescription = ListExtDisplayValueType.SaveAndShowAll;
                description = _translationManager.GetTranslationFromId("unknownValue");
            }

            // For key "A" mapped to "Alpha": SaveAndShowDescription gives "Alpha",
            // SaveAndShowValue gives "A", any other type gives "A - Alpha".
            if (showValueAndDescription == ListExtDisplayValueType.SaveAndShowDescription)
            {
                return string.IsNullOrEmpty(description) ? "" : description;
            }

            if (showValueAndDescription == ListExtDisplayValueType.SaveAndShowValue)
            {
                return string.IsNullOrEmpty(key) ? "" : key;
            }

            return key + " - " + description;
        }

        /// <summary>
        /// Restores both strings from OldSavedKey and OldSavedValue, which this class never sets
        /// itself, so callers must fill them first.
        /// </summary>
        public void ResetToLastSavedValues()
        {
            Key = OldSavedKey;
            StringValue = OldSavedValue;
        }

        /// <summary>
        /// Null or empty input is returned unchanged.
        /// </summary>
        public string? RemoveUnknownItemFromOtherValue(string? value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Removes every "- U" occurrence and trims, so "Z - U" becomes "Z".
            return value.Replace("- " + _translationManager.GetTranslationFromId("unknownValue"), "").Trim();
        }

        /// <summary>
        /// Raw dictionary keys, '|'-joined in multi-select mode; set only through the constructor
        /// and Value.
        /// </summary>
        public string Key { get; private set; }

        public bool LimitToList { get; set; }

        public bool Sort { get; set; }

        public ListExtDisplayValueType ShowValueAndDescription { get; set; }

        public bool AllowMultiSelect { get; private set; }

        public int MaximumLength { get; private set; }

        public string OtherTextValue { get; set; }

        public string OldSavedKey { get; set; }

        public string OldSavedValue { get; set; }

        /// <summary>
        /// Read-only reference to the dictionary passed in the constructor; lookups go through it,
        /// so changes made by the caller show up here.
        /// </summary>
        public Dictionary<string, string> DictionaryChoices { get; }

        /// <summary>
        /// The text shown for the selection: the '|'-joined display values read "A - descA | B - descB".
        /// </summary>
        public string DisplayText { get; private set; }

        /// <summary>
        /// A null value gives a null DisplayText.
        /// </summary>
        public void UpdateDisplayText(string value)
        {
            DisplayText = value?.Replace("|", " | ");
        }
    }
}

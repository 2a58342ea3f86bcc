/*
 * A ComboBox that lists characters and the CharacterViewModel items it shows. Assigning
 * AvailableCharacters replaces ItemsSource with one view model per char. The view model gets its
 * name, value and codes from UnicodeUtility and joins them into the text the combo displays.
 * Because of the paths set in the constructor, SelectedValue is the view model's Value string.
 */
using System.Linq;
using System.Windows;
using Soltenor.Core.Mvvm;
using Soltenor.Utilities.Texts;
using System.Windows.Controls;

namespace Soltenor.Presentation.CustomControls
{
    public class CharacterSelector : ComboBox
    {
        public static readonly DependencyProperty AvailableCharactersProperty =
            DependencyProperty.Register(
                                        "AvailableCharacters",
                                        typeof(char[]),
                                        typeof(CharacterSelector),
                                        new PropertyMetadata(AvailableCharactersChanged));

        public char[] AvailableCharacters
        {
            get => (char[]) GetValue(AvailableCharactersProperty);
            set => SetValue(AvailableCharactersProperty, value);
        }

        /// <summary>
        /// A null new value returns early, so the previous item list stays in place. Each char
        /// widens implicitly to its int code for the CharacterViewModel constructor.
        /// </summary>
        private static void AvailableCharactersChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            if (args.NewValue == null)
            {
                return;
            }
            var control = (ComboBox) obj;
            var characters = args.NewValue as char[];
            control.ItemsSource = characters.Select(x => new CharacterViewModel(x));
        }

        public CharacterSelector()
        {
            // The combo shows DisplayValue for each item, and SelectedValue gets the item's Value
            // string.
            DisplayMemberPath = "DisplayValue";
            SelectedValuePath = "Value";
        }
    }

    public class CharacterViewModel : ViewModelBase
    {
        private readonly int _charCode;

        public string Name
        {
            get;
            private set;
        }

        public string Value
        {
            get;
            private set;
        }

        public int Code
        {
            get;
            private set;
        }

        /// <summary>
        /// A character whose Value equals the NothingCharacter's Value shows a blank in place of
        /// its glyph. The name and the alt code follow it, as in " x  Name   (alt)".
        /// </summary>
        public string DisplayValue => $" {(Value == NothingCharacter.Value ? " " : Value)}  {Name}   ({GetAltCode()})";

        public static CharacterViewModel NothingCharacter = new CharacterViewModel(0);

        private CharacterViewModel() { }

        /// <summary>
        /// Code is derived again from Value, while _charCode keeps the code that was passed in;
        /// GetAltCode receives both.
        /// </summary>
        public CharacterViewModel(int code)
        {
            _charCode = code;
            Name = UnicodeUtility.GetLocalizedCharName(code);
            Value = UnicodeUtility.GetValue(code);
            Code = UnicodeUtility.GetCode(Value);
        }

        private string GetAltCode()
        {
            return UnicodeUtility.GetAltCode(Code, _charCode);
        }
    }
}

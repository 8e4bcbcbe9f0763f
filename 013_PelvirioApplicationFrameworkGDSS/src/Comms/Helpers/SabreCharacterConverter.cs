/*
 * Maps three special characters to and from the forms held in the public static fields.
 * ConvertRealtoChar and ConvertCharToReal run in opposite directions, while the cryptic variant
 * writes a literal '‡' in place of the 0x87 code.
 */
using System;


namespace Pelvirio.ApplicationFramework.GDS.Sabre.Comms.Helpers
{
    public class SabreCharacterConverter
    {
        /// <summary>
        /// These fields are not readonly, so reassigning one changes what every conversion method
        /// writes or looks for.
        /// </summary>
        public static char SABRE_CROSS_OF_LORRAINE_YEN = '¥';
        public static char SABRE_CROSS_OF_LORRAINE_DOUBLE_DAGGER = (char)0x87;
        public static char SABRE_CHANGE_CHARACTER = '¤';
        public static char SABRE_END_ITEM_CHARACTER = '§';


        /// <summary>
        /// text must not be null, since Length is read first. Empty text is returned as given.
        /// </summary>
        public static string ConvertRealtoChar(string text) {
            if (text.Length > 0) {
                text = text.Replace('¥', SABRE_CROSS_OF_LORRAINE_DOUBLE_DAGGER);
                text = text.Replace('¤', SABRE_CHANGE_CHARACTER);
                text = text.Replace('§', SABRE_END_ITEM_CHARACTER);
            }
            return text;
        }

        public static string ConvertRealtoCharForCryptic(string text) {
            if (text.Length > 0) {
                text = text.Replace('¥', '‡');
                text = text.Replace('¤', SABRE_CHANGE_CHARACTER);
                text = text.Replace('§', SABRE_END_ITEM_CHARACTER);
            }
            return text;
        }

        public static string ConvertCharToReal(string text) {
            if (text.Length > 0) {
                // Every 'Â' is removed before the reverse mappings run, so none is left in the
                // result.
                text = text.Replace("Â", string.Empty);
                text = text.Replace(SABRE_CROSS_OF_LORRAINE_DOUBLE_DAGGER, '¥');
                text = text.Replace(SABRE_CHANGE_CHARACTER, '¤');
                text = text.Replace(SABRE_END_ITEM_CHARACTER, '§');
            }
            return text;
        }
    }
}

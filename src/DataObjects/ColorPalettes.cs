/*
 * Defines shared color lists and a name-to-color map as public static fields. Every caller reads
 * the same instances, so a change to one list is seen everywhere. Two different Color types are
 * mixed here. System.Drawing.Color.FromArgb takes alpha first, while the Color brought in by using
 * Eto.Drawing takes red, green and blue first, with alpha last. So 255 is the alpha channel in the
 * first position of the System.Drawing lists and in the last position of the Eto lists.
 */
using Eto.Drawing;
using System.Collections.Generic;

namespace Chameleon.DataObjects
{
    internal static class ColorPalettes
    {
        /// <summary>
        /// NeonsBlue, NeonsMagenta, NeonsGreen and NeonsOrange each hold 13 System.Drawing colors.
        /// They differ only in their first entry; the other twelve entries are the same in all four
        /// lists. Code that picks a color by index gets a different color from the four lists only
        /// at index 0.
        /// </summary>
        public static List<System.Drawing.Color> NeonsBlue = new List<System.Drawing.Color>() {
            System.Drawing.Color.FromArgb(255, 5, 223, 215),
            System.Drawing.Color.FromArgb(255, 0, 0, 0),
            System.Drawing.Color.FromArgb(255, 5, 223, 215),
            System.Drawing.Color.FromArgb(255, 163, 247, 191),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 255, 245, 145),
            System.Drawing.Color.FromArgb(255, 48, 35, 135),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 5, 223, 215),
            System.Drawing.Color.FromArgb(255, 163, 247, 191),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 255, 245, 145),
            System.Drawing.Color.FromArgb(255, 48, 35, 135),
        };

        /// <summary>
        /// Apart from its first entry, this list matches NeonsBlue.
        /// </summary>
        public static List<System.Drawing.Color> NeonsMagenta = new List<System.Drawing.Color>() {
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 0, 0, 0),
            System.Drawing.Color.FromArgb(255, 5, 223, 215),
            System.Drawing.Color.FromArgb(255, 163, 247, 191),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 255, 245, 145),
            System.Drawing.Color.FromArgb(255, 48, 35, 135),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 5, 223, 215),
            System.Drawing.Color.FromArgb(255, 163, 247, 191),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 255, 245, 145),
            System.Drawing.Color.FromArgb(255, 48, 35, 135),
        };

        /// <summary>
        /// Apart from its first entry, this list matches NeonsBlue.
        /// </summary>
        public static List<System.Drawing.Color> NeonsGreen = new List<System.Drawing.Color>() {
            System.Drawing.Color.FromArgb(255, 57, 255, 20),
            System.Drawing.Color.FromArgb(255, 0, 0, 0),
            System.Drawing.Color.FromArgb(255, 5, 223, 215),
            System.Drawing.Color.FromArgb(255, 163, 247, 191),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 255, 245, 145),
            System.Drawing.Color.FromArgb(255, 48, 35, 135),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 5, 223, 215),
            System.Drawing.Color.FromArgb(255, 163, 247, 191),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 255, 245, 145),
            System.Drawing.Color.FromArgb(255, 48, 35, 135),
        };

        /// <summary>
        /// Apart from its first entry, this list matches NeonsBlue.
        /// </summary>
        public static List<System.Drawing.Color> NeonsOrange = new List<System.Drawing.Color>() {
            System.Drawing.Color.FromArgb(255, 255, 179, 0),
            System.Drawing.Color.FromArgb(255, 0, 0, 0),
            System.Drawing.Color.FromArgb(255, 5, 223, 215),
            System.Drawing.Color.FromArgb(255, 163, 247, 191),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 255, 245, 145),
            System.Drawing.Color.FromArgb(255, 48, 35, 135),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 5, 223, 215),
            System.Drawing.Color.FromArgb(255, 163, 247, 191),
            System.Drawing.Color.FromArgb(255, 250, 38, 160),
            System.Drawing.Color.FromArgb(255, 255, 245, 145),
            System.Drawing.Color.FromArgb(255, 48, 35, 135),
        };

        /// <summary>
        /// These are Eto colors, so the trailing 255 is alpha. The 11 RGB triples match the
        /// Categories list below, which lets Eto UI code and System.Drawing code use the same
        /// sequence by index.
        /// </summary>
        public static List<Color> Neons = new List<Color> {
            Color.FromArgb(  5, 223, 215, 255),
            Color.FromArgb(163, 247, 191, 255),
            Color.FromArgb(250,  38, 160, 255),
            Color.FromArgb(255, 245, 145, 255),
            Color.FromArgb( 48,  35, 135, 255),
            Color.FromArgb(250,  38, 160, 255),
            Color.FromArgb(  5, 223, 215, 255),
            Color.FromArgb(163, 247, 191, 255),
            Color.FromArgb(250,  38, 160, 255),
            Color.FromArgb(255, 245, 145, 255),
            Color.FromArgb( 48,  35, 135, 255),
        };

        /// <summary>
        /// These are the 11 RGB values of Neons in System.Drawing form, with alpha first. An index
        /// of 11 or more falls outside the list.
        /// </summary>
        public static List<System.Drawing.Color> Categories = new List<System.Drawing.Color>()
        {
            System.Drawing.Color.FromArgb(255,   5, 223, 215),
            System.Drawing.Color.FromArgb(255, 163, 247, 191),
            System.Drawing.Color.FromArgb(255, 250,  38, 160),
            System.Drawing.Color.FromArgb(255, 255, 245, 145),
            System.Drawing.Color.FromArgb(255,  48,  35, 135),
            System.Drawing.Color.FromArgb(255, 250,  38, 160),
            System.Drawing.Color.FromArgb(255,   5, 223, 215),
            System.Drawing.Color.FromArgb(255, 163, 247, 191),
            System.Drawing.Color.FromArgb(255, 250,  38, 160),
            System.Drawing.Color.FromArgb(255, 255, 245, 145),
            System.Drawing.Color.FromArgb(255,  48,  35, 135),
        };

        /// <summary>
        /// Keys use the default case-sensitive string comparer. Reading a missing key with the
        /// indexer throws KeyNotFoundException, so callers must use exactly these spellings or
        /// TryGetValue. The values are Eto colors with alpha last.
        /// </summary>
        public static Dictionary<string, Color> CategoryColors = new Dictionary<string, Color>()
        {
            {"Residential",  Color.FromArgb(252, 126,  68, 255) },
            {"Offices",      Color.FromArgb( 84, 150, 255, 255) },
            {"Services",     Color.FromArgb(255,  61, 145, 255) },
            {"Public",       Color.FromArgb(160, 102, 241, 255) },
            {"Green",        Color.FromArgb( 42, 157, 143, 255) },
            {"GreyLight",    Color.FromArgb(225, 225, 225, 255) },
            {"BlackLight",   Color.FromArgb( 50,  50,  50, 255) },
        };
    }
}

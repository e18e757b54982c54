/*
 * Walks the bytes once. It keeps the four designated sets G0..G3, which of them GL and GR point
 * at, and a pending single shift. A printable byte is read through the single shift if one is
 * pending, otherwise through GL when it is below 0x80 and through GR when it is above. Two-byte
 * kanji codes are collected as EUC-JP bytes, and Flush turns them into text before any other
 * output, which keeps their order. Escape changes designations and shifts, and control codes move
 * the index past their parameters. ToFullWidth works separately, on text that has already been
 * decoded.
 */
using System.Collections.Generic;
using System.Text;

namespace Obrinix.Data.EITCore
{
    /// <summary>
    /// Turns the 8-unit character strings of the broadcast service information (event names, texts,
    /// items) into text: G0..G3 designation by escape sequences, locking and single shifts, kanji
    /// (through JIS X 0208 / EUC-JP), alphanumerics, hiragana, katakana and half-width katakana.
    /// Control codes are skipped with their parameters; DRCS, mosaic and additional-symbol
    /// characters have no text and are left out.
    /// </summary>
    internal static class AribString
    {
        /// <summary>
        /// Final bytes that Escape stores into g. DRCS is above the byte range and is ORed on top,
        /// so a DRCS set never equals any of these and falls to AppendOne's default.
        /// </summary>
        const int KANJI = 0x42, JIS_KANJI1 = 0x39, JIS_KANJI2 = 0x3A, ADD_SYMBOLS = 0x3B;
        const int ALNUM = 0x4A, P_ALNUM = 0x36, HIRAGANA = 0x30, P_HIRAGANA = 0x37;
        const int KATAKANA = 0x31, P_KATAKANA = 0x38, JISX0201_KATAKANA = 0x49;
        const int DRCS = 0x100;

        /// <summary>
        /// Characters for codes 0x77..0x7E of the hiragana and katakana sets, in order; the index
        /// is the code minus 0x77.
        /// </summary>
        const string HiraganaTail = "ゝゞー。「」、・";
        const string KatakanaTail = "ヽヾー。「」、・";

        /// <summary>
        /// Looked up on first use and kept for later calls.
        /// </summary>
        static Encoding eucJp;

        static Encoding EucJp
        {
            get
            {
                if (eucJp == null)
                {
                    // GetEncoding throws where the platform has no euc-jp encoding, so the first
                    // kanji flush would then fail.
                    eucJp = Encoding.GetEncoding("euc-jp");
                }
                return eucJp;
            }
        }

        public static string Decode(byte[] data, int offset, int length)
        {
            // The starting state has G0 as kanji, G1 as alphanumerics, G2 as hiragana and G3 as
            // katakana. GL points at G0 and GR at G2, so bytes 0xA1..0xFE start out as hiragana.
            int[] g = { KANJI, ALNUM, HIRAGANA, KATAKANA };
            bool[] two = { true, false, false, false };
            int gl = 0, gr = 2;
            // -1 means no single shift. SS2 and SS3 set it for the next printable character only.
            int single = -1;
            var sb = new StringBuilder();
            var kanji = new List<byte>();
            int end = offset + length;
            int i = offset;

            while (i < end)
            {
                byte b = data[i++];
                if ((b >= 0x21 && b <= 0x7E) || (b >= 0xA1 && b <= 0xFE))
                {
                    // For example, after SS3 the byte 0x30 is read once in G3, and then GL applies
                    // again.
                    int n = single >= 0 ? single : (b < 0x80 ? gl : gr);
                    single = -1;
                    if (two[n])
                    {
                        // A lone first byte of a two-byte code at the end is dropped.
                        if (i >= end)
                        {
                            break;
                        }
                        byte b2 = data[i++];
                        if (g[n] == KANJI || g[n] == JIS_KANJI1 || g[n] == JIS_KANJI2)
                        {
                            // Only the low 7 bits are kept, so GL and GR codes map alike: GL bytes
                            // 0x30 0x21 become EUC-JP 0xB0 0xA1. Rows above 0x74 are dropped.
                            int row = b & 0x7F;
                            if (row <= 0x74)
                            {
                                kanji.Add((byte)(row | 0x80));
                                kanji.Add((byte)(b2 | 0x80));
                            }
                        }
                        // A two-byte code in a non-kanji set, such as DRCS, uses both bytes and
                        // adds no text.
                        continue;
                    }
                    // Pending kanji are written first, so this character follows them in the text.
                    Flush(sb, kanji);
                    AppendOne(sb, g[n], b & 0x7F);
                    continue;
                }

                Flush(sb, kanji);
                switch (b)
                {
                    case 0x20:
                    case 0xA0:
                        // Both 0x20 and 0xA0 become a plain space.
                        sb.Append(' ');
                        break;
                    case 0x0D:
                        sb.Append('\n');
                        break;
                    case 0x0F: gl = 0; break;           // LS0
                    case 0x0E: gl = 1; break;           // LS1
                    case 0x19: single = 2; break;       // SS2
                    case 0x1D: single = 3; break;       // SS3
                    // Each skip is the number of parameter bytes of that control; a wrong count
                    // would shift all the text after it.
                    case 0x16: i += 1; break;           // PAPF
                    case 0x1C: i += 2; break;           // APS
                    case 0x8B:                          // SZX
                    case 0x91:                          // FLC
                    case 0x93:                          // POL
                    case 0x94:                          // WMM
                    case 0x97:                          // HLC
                    case 0x98:                          // RPC
                        i += 1;
                        break;
                    case 0x90:                          // COL
                    case 0x92:                          // CDC
                        // COL and CDC take one parameter byte, or two when the first one is 0x20.
                        i += (i < end && data[i] == 0x20) ? 2 : 1;
                        break;
                    case 0x9D:                          // TIME
                        i += 2;
                        break;
                    case 0x95:                          // MACRO: up to MACRO 0x4F
                        // Skips to the byte pair 0x95 0x4F and past it. If the pair never appears,
                        // i ends up past end and the loop stops.
                        while (i + 1 < end && !(data[i] == 0x95 && data[i + 1] == 0x4F))
                        {
                            i++;
                        }
                        i += 2;
                        break;
                    case 0x9B:                          // CSI: parameters up to the final byte
                        // Bytes are skipped until one in 0x40..0x6F, which is taken as the final
                        // byte and skipped as well.
                        while (i < end && !(data[i] >= 0x40 && data[i] <= 0x6F))
                        {
                            i++;
                        }
                        i++;
                        break;
                    case 0x1B:
                        // Escape works on the same g and two arrays and the same shift state as
                        // this method.
                        i = Escape(data, i, end, g, two, ref gl, ref gr);
                        break;
                    default:
                        // Any other control byte is ignored and takes no parameters.
                        break;
                }
            }
            // Writes out any kanji still collected at the end of the data.
            Flush(sb, kanji);
            return sb.ToString();
        }

        /// <summary>
        /// Handles the bytes after ESC and returns the index after the sequence.
        /// </summary>
        static int Escape(byte[] data, int i, int end, int[] g, bool[] two, ref int gl, ref int gr)
        {
            // An ESC at the end of the data changes nothing.
            if (i >= end)
            {
                return i;
            }
            byte c = data[i++];
            switch (c)
            {
                case 0x6E: gl = 2; return i;            // LS2
                case 0x6F: gl = 3; return i;            // LS3
                case 0x7E: gr = 1; return i;            // LS1R
                case 0x7D: gr = 2; return i;            // LS2R
                case 0x7C: gr = 3; return i;            // LS3R
            }

            // For example, ESC 0x29 0x4A puts ALNUM into G1 as a one-byte set, and ESC 0x28 0x20
            // 0x30 stores 0x130 in G0.
            if (c >= 0x28 && c <= 0x2B)
            {
                // one-byte set into G(c - 0x28), or a one-byte DRCS with 0x20 first
                int n = c - 0x28;
                int drcs = 0;
                if (i < end && data[i] == 0x20)
                {
                    drcs = DRCS;
                    i++;
                }
                // Without a final byte, the designation is left unchanged.
                if (i < end)
                {
                    g[n] = data[i++] | drcs;
                    two[n] = false;
                }
                return i;
            }

            // An ESC 0x24 with nothing after it changes nothing.
            if (c == 0x24 && i < end)
            {
                // two-byte set: ESC 0x24 F into G0, or ESC 0x24 (0x28..0x2B) [0x20] F
                int n = 0;
                int drcs = 0;
                // For example, ESC 0x24 0x42 sets G0 to KANJI, and ESC 0x24 0x29 0x42 sets G1 to
                // KANJI.
                if (data[i] >= 0x28 && data[i] <= 0x2B)
                {
                    n = data[i++] - 0x28;
                    if (i < end && data[i] == 0x20)
                    {
                        drcs = DRCS;
                        i++;
                    }
                }
                if (i < end)
                {
                    g[n] = data[i++] | drcs;
                    two[n] = true;
                }
            }
            return i;
        }

        static void AppendOne(StringBuilder sb, int set, int c)
        {
            switch (set)
            {
                case ALNUM:
                case P_ALNUM:
                    // The 7-bit code is taken as the same ASCII character.
                    sb.Append((char)c);
                    break;
                case HIRAGANA:
                case P_HIRAGANA:
                    // Codes 0x21..0x73 map onto U+3041..U+3093. Codes 0x74..0x76 have no character
                    // here and become a space.
                    if (c <= 0x73)
                    {
                        sb.Append((char)(0x3041 + c - 0x21));
                    }
                    else if (c >= 0x77)
                    {
                        sb.Append(HiraganaTail[c - 0x77]);
                    }
                    else
                    {
                        sb.Append(' ');
                    }
                    break;
                case KATAKANA:
                case P_KATAKANA:
                    if (c <= 0x76)
                    {
                        // Codes 0x21..0x76 map onto U+30A1..U+30F6, and 0x77..0x7E come from
                        // KatakanaTail.
                        sb.Append((char)(0x30A1 + c - 0x21));
                    }
                    else
                    {
                        sb.Append(KatakanaTail[c - 0x77]);
                    }
                    break;
                case JISX0201_KATAKANA:
                    if (c <= 0x5F)
                    {
                        // Codes 0x21..0x5F map onto U+FF61..U+FF9F; higher codes are dropped.
                        sb.Append((char)(0xFF61 + c - 0x21));
                    }
                    break;
                default:
                    // DRCS, mosaic, macro: no text
                    break;
            }
        }

        static void Flush(StringBuilder sb, List<byte> kanji)
        {
            if (kanji.Count > 0)
            {
                // All collected bytes are decoded in one call, so each byte pair stays together.
                sb.Append(EucJp.GetString(kanji.ToArray()));
                kanji.Clear();
            }
        }

        /// <summary>
        /// The full-width form kept beside names and texts for searching: printable ASCII becomes
        /// its full-width counterpart and a space the ideographic space.
        /// </summary>
        public static string ToFullWidth(string s)
        {
            if (s == null)
            {
                // Null in gives null out.
                return null;
            }
            var sb = new StringBuilder(s.Length);
            foreach (char ch in s)
            {
                if (ch >= 0x21 && ch <= 0x7E)
                {
                    // Adding 0xFEE0 maps 0x21..0x7E onto U+FF01..U+FF5E: 'A' (0x41) becomes
                    // U+FF21.
                    sb.Append((char)(ch + 0xFEE0));
                }
                else if (ch == ' ')
                {
                    sb.Append('\u3000');
                }
                else
                {
                    // Every other character, kana and kanji included, is kept as it is.
                    sb.Append(ch);
                }
            }
            return sb.ToString();
        }
    }
}

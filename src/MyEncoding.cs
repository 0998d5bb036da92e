/*
 * Guesses a file's code page from its bytes alone. GetCode reads the whole file once and checks
 * byte order marks first, then escape sequences, then strict UTF-8 decoding. Only then does it ask
 * CountPairs to score the two Japanese double-byte encodings.
 */
using System;
using System.IO;
using System.Text;

namespace WindowsFormsApplication1
{
    public class MyEncoding
    {
        /// <summary>
        /// Returns the code page of a text file's bytes: a byte order mark, ISO-2022-JP escape
        /// sequences, valid UTF-8, else Shift_JIS or EUC-JP, whichever reads more bytes as pairs.
        /// </summary>
        public static int GetCode(string path)
        {
            byte[] b = File.ReadAllBytes(path);
            if (3 <= b.Length && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF)
            {
                return 65001;
            }
            if (2 <= b.Length && b[0] == 0xFF && b[1] == 0xFE)
            {
                return 1200;
            }
            if (2 <= b.Length && b[0] == 0xFE && b[1] == 0xFF)
            {
                return 1201;
            }
            // ESC $ B, ESC $ @, ESC ( B, ESC ( J
            for (int i = 0; i + 1 < b.Length; i++)
            {
                // The first ESC followed by '$' or '(' anywhere in the file decides, even if the
                // rest is UTF-8.
                if (b[i] == 0x1B && (b[i + 1] == '$' || b[i + 1] == '('))
                {
                    return 50220;
                }
            }
            try
            {
                // The second argument makes invalid bytes throw instead of becoming U+FFFD, so
                // pure ASCII also lands here and returns 65001.
                new UTF8Encoding(false, true).GetString(b);
                return 65001;
            }
            catch (DecoderFallbackException)
            {
            }
            int sjis = CountPairs(b, (b1, b2) => ((0x81 <= b1 && b1 <= 0x9F) || (0xE0 <= b1 && b1 <= 0xFC))
                && ((0x40 <= b2 && b2 <= 0x7E) || (0x80 <= b2 && b2 <= 0xFC)));
            int euc = CountPairs(b, (b1, b2) => (0xA1 <= b1 && b1 <= 0xFE && 0xA1 <= b2 && b2 <= 0xFE)
                || (b1 == 0x8E && 0xA1 <= b2 && b2 <= 0xDF));
            // A tie, including a file with no pairs for either encoding, returns 932.
            return (sjis < euc) ? 51932 : 932;
        }

        private static int CountPairs(byte[] b, Func<byte, byte, bool> isPair)
        {
            int count = 0;
            for (int i = 0; i + 1 < b.Length; i++)
            {
                if (isPair(b[i], b[i + 1]))
                {
                    count++;
                    // Skipping the second byte keeps pairs from overlapping: 0x82 0xA0 0x82 0xA0
                    // scores two Shift_JIS pairs, at offsets 0 and 2.
                    i++;
                }
            }
            return count;
        }
    }
}

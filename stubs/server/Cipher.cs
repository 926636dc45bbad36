// Stand-in for the project's PHP server endpoint (xyz.endpoint): the client's cipher (xyz.CryptString / DecryptString / DecryptString2).
using System.Globalization;
using System.Text;

namespace TalsaroStandIn
{
    public static class Cipher
    {
        const string Symbols = "0123456789ABCDEFGHIJKLMNOPQRSTUV";
        const string Key = "AA";
        const int BlockLength = 100;

        // CRC-16/MODBUS over the 16-bit char values, as xyz._crc16.
        static ushort Crc16(string s)
        {
            ushort crc = 0xFFFF;
            foreach (char ch in s)
            {
                crc ^= ch;
                for (int i = 0; i < 8; i++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        // xyz.CryptString: mask with the key, append the key and the CRC in hex, then 5 bits a symbol, LSB first.
        public static string Crypt(string plain)
        {
            StringBuilder t = new StringBuilder();
            for (int i = 0; i < plain.Length; i++)
            {
                char c = plain[i] > 0xFF ? '?' : plain[i];   // the client reads one byte a char (Latin-1)
                t.Append((char)(c ^ (Key[i & 1] & 0x3F)));
            }
            t.Append(Key);
            t.Append(Crc16(t.ToString()).ToString("x4"));
            StringBuilder o = new StringBuilder();
            int bits = t.Length * 8;
            for (int p = 0; p < bits; p += 5)
            {
                int v = 0;
                for (int b = 0; b < 5; b++)
                {
                    int q = p + b;
                    if (q < bits && ((t[q >> 3] >> (q & 7)) & 1) != 0)
                    {
                        v |= 1 << b;
                    }
                }
                o.Append(Symbols[v]);
            }
            return o.ToString();
        }

        // xyz.DecryptString; null when the text is not a valid block.
        public static string Decrypt(string crypted)
        {
            int length = crypted.Length * 5 / 8;
            if (length < 6)
            {
                return null;
            }
            byte[] w = new byte[length + 1];
            for (int i = 0; i < crypted.Length; i++)
            {
                int v = Symbols.IndexOf(crypted[i]);
                if (v < 0)
                {
                    return null;
                }
                for (int b = 0; b < 5; b++)
                {
                    int q = i * 5 + b;
                    if (((v >> b) & 1) != 0)
                    {
                        w[q >> 3] |= (byte)(1 << (q & 7));
                    }
                }
            }
            StringBuilder s = new StringBuilder();
            for (int i = 0; i < length; i++)
            {
                s.Append((char)w[i]);
            }
            string all = s.ToString();
            ushort crc;
            if (!ushort.TryParse(all.Substring(length - 4), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out crc) || Crc16(all.Substring(0, length - 4)) != crc)
            {
                return null;
            }
            StringBuilder plain = new StringBuilder();
            for (int i = 0; i < length - 6; i++)
            {
                plain.Append((char)(all[i] ^ (all[length - 6 + (i & 1)] & 0x3F)));
            }
            return plain.ToString();
        }

        // The answer envelope the client's GetRequestN reads: '!' + blocks joined by '$' + '?' (DecryptString2).
        public static string Envelope(string plain)
        {
            StringBuilder o = new StringBuilder("!");
            for (int i = 0; i == 0 || i < plain.Length; i += BlockLength)
            {
                if (i > 0)
                {
                    o.Append('$');
                }
                o.Append(Crypt(plain.Substring(i, System.Math.Min(BlockLength, plain.Length - i))));
            }
            return o.Append('?').ToString();
        }
    }
}

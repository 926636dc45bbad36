using System;
using System.Linq;
using System.Text;
using CompressString;
using Xunit;

namespace Tests
{
    public class Shared
    {
        [Fact]
        public void C1_long_texts_and_bytes_come_back_whole()
        {
            // an icon: 100 x 100 pixels of 6 hex digits
            StringBuilder icon = new StringBuilder();
            // a fixed seed gives the same 60000-character icon on every run, so a failure repeats
            Random r = new Random(1);
            for (int i = 0; i < 10000; i++) icon.Append(r.Next(0x1000000).ToString("x6"));
            Assert.Equal(icon.ToString(), StringCompressor.DecompressString(StringCompressor.CompressString(icon.ToString())));

            // 70000 bytes, past 65535; i * 7 % 251 keeps every value within 0..250
            byte[] device = Enumerable.Range(0, 70000).Select(i => (byte)(i * 7 % 251)).ToArray();
            Assert.Equal(device, StringCompressor.Decompress(StringCompressor.Compress(device)));
        }
    }
}

/*
 * Bit helpers that unpack a two-byte 1-5-5-5 pixel into a Color and print integers as fixed-width
 * binary strings, most significant bit first.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MileLin
{
    static class TGAUtilities
    {
        internal static int GetBits(byte b, int offset, int count)
        {
            // Shifts the wanted bits down to position 0 and masks them off, e.g. b=0xB4, offset 2,
            // count 5 gives 0x2D & 0x1F = 13.
            return (b >> offset) & ((1 << count) - 1);
        }

        /// <summary>
        /// Alpha is bit 7 of one (0 or 255), red is bits 2-6 of one, green joins bits 0-1 of one
        /// with bits 5-7 of two, and blue is bits 0-4 of two; each 5-bit channel is shifted left by
        /// 3, so 31 becomes 248, not 255.
        /// </summary>
        internal static Color GetColorFrom2Bytes(byte one, byte two)
        {
            int a1 = GetBits(one, 2, 5);
            int b1 = a1 << 3;
            int a = GetBits(one, 0, 2);
            int b = a << 6;
            int a2 = GetBits(two, 5, 3);
            int b2 = a2 << 3;
            int c = b + b2;
            int a3 = GetBits(two, 0, 5);
            int b3 = a3 << 3;
            int a0 = GetBits(one, 7, 1);
            int b0 = a0 * 255;
            return Color.FromArgb(b0, b1, c, b3);
        }

        internal static string GetIntBinaryString(int n)
        {
            char[] b = new char[32];
            int pos = 31;
            int i = 0;

            // Bit i goes to slot 31-i, so bit 0 ends up as the last character.
            while (i < 32)
            {
                if ((n & (1 << i)) != 0)
                {
                    b[pos] = '1';
                }
                else
                {
                    b[pos] = '0';
                }
                pos--;
                i++;
            }
            return new string(b);
        }

        internal static string GetInt16BinaryString(Int16 n)
        {
            char[] b = new char[16];
            int pos = 15;
            int i = 0;

            while (i < 16)
            {
                // n is widened to int, but only bits 0-15 are tested, so a negative value still
                // yields exactly 16 digits.
                if ((n & (1 << i)) != 0)
                {
                    b[pos] = '1';
                }
                else
                {
                    b[pos] = '0';
                }
                pos--;
                i++;
            }
            return new string(b);
        }
    }
}

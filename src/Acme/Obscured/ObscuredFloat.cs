using System;

namespace Acme.Obscured
{
    /// <summary>
    /// A float kept encrypted in memory: its bits are mixed with a key of its own, so the plain
    /// value never sits in a field. GetEncrypted gives the bits under the shared cryptoKey, which
    /// Decrypt turns back into the exact value.
    /// </summary>
    [Serializable]
    public struct ObscuredFloat
    {
        private static readonly int cryptoKey = new Random().Next(1, int.MaxValue);
        private static readonly Random keys = new Random();

        private int currentCryptoKey;
        private Byte4 hiddenValue;

        private ObscuredFloat(float value)
        {
            currentCryptoKey = keys.Next(1, int.MaxValue);
            hiddenValue = Encrypt(value, currentCryptoKey);
        }

        private static Byte4 Encrypt(float value, int key)
        {
            int bits = BitConverter.SingleToInt32Bits(value) ^ key;
            return new Byte4 { B1 = (byte)bits, B2 = (byte)(bits >> 8), B3 = (byte)(bits >> 16), B4 = (byte)(bits >> 24) };
        }

        private static int Bits(Byte4 b)
        {
            return b.B1 | (b.B2 << 8) | (b.B3 << 16) | (b.B4 << 24);
        }

        private float InternalDecrypt()
        {
            return BitConverter.Int32BitsToSingle(Bits(hiddenValue) ^ currentCryptoKey);
        }

        public int GetEncrypted()
        {
            return BitConverter.SingleToInt32Bits(InternalDecrypt()) ^ cryptoKey;
        }

        public static float Decrypt(int encrypted)
        {
            return BitConverter.Int32BitsToSingle(encrypted ^ cryptoKey);
        }

        public static implicit operator ObscuredFloat(float value)
        {
            return new ObscuredFloat(value);
        }

        public static implicit operator float(ObscuredFloat value)
        {
            return value.InternalDecrypt();
        }
    }
}

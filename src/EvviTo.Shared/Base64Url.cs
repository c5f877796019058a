/*
 * Converts between bytes and URL-safe Base64, where '-' and '_' replace '+' and '/' and the
 * trailing '=' padding is dropped on encode and restored on decode.
 */
using System;

namespace EvviTo.Shared
{
    public static class Base64Url
    {
        public static string Encode(byte[] input)
        {
            return Convert.ToBase64String(input).Split('=')[0].Replace('+', '-').Replace('/', '_');
        }
        public static byte[] Decode(string input)
        {
            var builtInput = input;
            builtInput = builtInput.Replace('-', '+');
            builtInput = builtInput.Replace('_', '/');
            // Unpadded input of length 4n+2 needs "==" and 4n+3 needs "=". For example, "QQ"
            // becomes "QQ==" and decodes to one byte. A remainder of 1 cannot come from any byte
            // count.
            switch (builtInput.Length % 4)
            {
                case 0:
                    break;
                case 2:
                    builtInput += "==";
                    break;
                case 3:
                    builtInput += "=";
                    break;
                default:
                    throw new Exception("Illegal base64url string!");
            }
            return Convert.FromBase64String(builtInput);
        }
    }
}

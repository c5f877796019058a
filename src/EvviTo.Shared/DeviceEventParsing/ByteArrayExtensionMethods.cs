/*
 * Byte helpers for reporting and checking device responses: a readable decimal listing of an
 * array, used in error messages, and a one-based bit test.
 */
using System;
using System.Text;

namespace EvviTo.Shared
{
    public static class ByteArrayExtensionMethods
    {
        /// <summary>
        /// Each byte is written as a decimal number, so {0x41, 7} gives "{ 65, 7 }" and an empty
        /// array gives "{  }".
        /// </summary>
        public static string ToOutputString(this Byte[] byteArray)
        {
            var outputString = new StringBuilder("{ ");

            for (int index = 0; index < byteArray.Length; index++)
            {
                var item = byteArray[index];

                outputString.Append(item);

                if (index < (byteArray.Length - 1))
                {
                    outputString.Append(", ");
                }
            }

            outputString.Append(" }");

            return outputString.ToString();
        }

		/// <summary>
		/// bitToGet is one-based: 1 tests mask 1, 2 tests mask 2 and 8 tests mask 128.
		/// </summary>
		public static bool GetBit(this byte b, int bitToGet)
		{
		    return ((b & (1 << (bitToGet - 1))) != 0);
		}
    }
}

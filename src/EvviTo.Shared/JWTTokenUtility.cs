/*
 * Decides whether a JWT counts as expired. It decodes the payload segment, reads the exp claim,
 * moves that time one hour earlier and compares the result with the current UTC time.
 */
using System;
using System.Text;
using Newtonsoft.Json;

namespace EvviTo.Shared
{
    public class JWTTokenUtility
    {
        private const int JWTTokenExpiryInSeconds = 3600;

        public bool IsTokenExpired(string token)
        {
            byte[][] payloads = Parse(token);

            // Index 1 is the payload in the header.payload.signature layout of a JWT.
            dynamic obj = JsonConvert.DeserializeObject<dynamic>(Encoding.UTF8.GetString(payloads[1]));
            var tokenExpiry = obj.exp.Value;

            AdjustExpiryTime(ref tokenExpiry);

            DateTime expirationDate = GetDateTimeBasedOnUnixTime(tokenExpiry);

            return IsExpirationDateInThePast(expirationDate);
        }

        private bool IsExpirationDateInThePast(DateTime expirationDate)
        {
            return DateTime.Compare(expirationDate, DateTime.UtcNow)<0? true: false;
        }

        private DateTime GetDateTimeBasedOnUnixTime(dynamic tokenExpiryInMilliseconds)
        {
            DateTime convertedDateTime = DateTime.SpecifyKind(new DateTime(1970, 1, 1), DateTimeKind.Utc);
            return convertedDateTime.AddMilliseconds(tokenExpiryInMilliseconds);
        }

        private void AdjustExpiryTime(ref dynamic tokenExpiry)
        {
            // Takes off 3600 seconds, then converts seconds to milliseconds. For example, exp
            // 1000000 becomes (1000000 - 3600) * 1000 = 996400000 ms after the Unix epoch, so the
            // token reads as expired an hour early.
            tokenExpiry = (tokenExpiry - JWTTokenExpiryInSeconds) * 1000;
        }

        private byte[][] Parse(string token)
        {
            var encodedTokens = token.Split('.');
            var payloads = new byte[encodedTokens.Length][];
            for (int i = 0; i < encodedTokens.Length; i++)
            {
                payloads[i] = Base64Url.Decode(encodedTokens[i]);
            }
            return payloads;
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Briteren
{
    /// <summary>
    /// The map API's SN signature: the lower-case hex MD5 of the url-encoded
    /// uri + "?" + query + secret key, the query keeping the caller's order.
    /// </summary>
    public static class AKSNCaculater
    {
        public static string CaculateAKSN(string ak, string sk, string uri, Dictionary<string, string> query)
        {
            string queryString = string.Join("&", query.Select(x => x.Key + "=" + UrlEncode(x.Value)));
            using (var md5 = MD5.Create())
            {
                byte[] hash = md5.ComputeHash(Encoding.UTF8.GetBytes(UrlEncode(uri + "?" + queryString + sk)));
                return string.Concat(hash.Select(b => b.ToString("x2")));
            }
        }

        /// <summary>
        /// UTF-8 percent-encoding; letters, digits and - _ . ~ stay as they are.
        /// </summary>
        public static string UrlEncode(string str)
        {
            return Uri.EscapeDataString(str);
        }
    }
}

/*
 * Pins two results of AKSNCaculater: the signature is the MD5 hex of the percent-encoded path and
 * query with the secret key appended, and UrlEncode gives UTF-8 percent encoding, a space becoming
 * %20 and + becoming %2B.
 */
using System.Collections.Generic;
using Briteren;
using Xunit;

public class AKSNTests
{
    [Fact]
    public void SignatureIsMd5OfTheEncodedRequestAndSecretKey()
    {
        var query = new Dictionary<string, string> { { "ak", "A" }, { "output", "json" }, { "location", "31.2,121.5" } };
        // Worked out independently: md5("%2Freverse_geocoding%2Fv3%2F%3Fak%3DA%26output%3Djson%26location%3D31.2%252C121.5S")
        Assert.Equal("25c4c4e5de84cca29377596004d7f33f", AKSNCaculater.CaculateAKSN("A", "S", "/reverse_geocoding/v3/", query));
    }

    [Fact]
    public void UrlEncodeIsUtf8PercentEncoding()
    {
        Assert.Equal("%E5%8C%97%E4%BA%AC%20a%2Bb", AKSNCaculater.UrlEncode("北京 a+b"));
    }
}

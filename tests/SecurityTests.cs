/*
 * Checks the Security helpers by round trips, failure cases and one known digest.
 */
using System.Text;
using TrainUpdate;
using Xunit;

namespace TrainUpdate.Tests
{
    public class SecurityTests
    {
        [Fact]
        public void DESRoundTripsWithAnEightCharacterKeyOnly()
        {
            string cipher = Security.DESEncrypt("列车 update", "12345678");
            Assert.NotEqual("", cipher);
            Assert.Equal("列车 update", Security.DESDecrypt(cipher, "12345678"));
            // A 7-character key makes encryption give an empty string instead of throwing; a
            // 9-character key or text that is not a cipher likewise gives empty output on
            // decryption.
            Assert.Equal("", Security.DESEncrypt("text", "1234567"));
            Assert.Equal("", Security.DESDecrypt(cipher, "123456789"));
            Assert.Equal("", Security.DESDecrypt("not a cipher", "12345678"));
        }

        [Fact]
        public void TripleDESRoundTripsWithTheDefaultKey()
        {
            string json = "{\"MainSoftName\":\"主程序\"}";
            // A null key selects the default key on both sides.
            string cipher = Security.TripleDESEncrypt(json, null);
            Assert.NotEqual(json, cipher);
            Assert.Equal(json, Security.TripleDESDecrypt(cipher, null));
        }

        [Fact]
        public void MD5IsTheLowerCaseHexDigest()
        {
            // The digest of "abc" as 32 lower-case hex digits.
            Assert.Equal("900150983cd24fb0d6963f7d28e17f72", Security.GetMD5("abc", Encoding.UTF8));
        }

        [Fact]
        public void RSARoundTripsATextLongerThanOneBlock()
        {
            string privateKey = null, publicKey = null;
            Security.GetRSAKey(ref privateKey, ref publicKey);
            // 100 copies of one CJK character, long enough that the test expects RSAEncrypt to
            // split it across blocks.
            string text = new string('车', 100);
            Assert.Equal(text, Security.RSADecrypt(Security.RSAEncrypt(text, publicKey), privateKey));
        }

        [Fact]
        public void SecureStringGivesTheTextBack()
        {
            Assert.Equal("密码 pass", Security.DecryptText(Security.EncryptText("密码 pass")));
        }
    }
}

/*
 * Symmetric string encryption with the Rijndael cipher in CBC mode. Encrypt turns UTF-8 text into
 * Base64 cipher text, and Decrypt reverses it. Both derive a 32-byte key from the pass phrase with
 * PasswordDeriveBytes and no salt, and both use the same fixed IV bytes, so a given phrase and
 * text always give the same output. Zero padding fills the last block with zero bytes, which
 * Decrypt strips.
 */
using System;
using System.Security.Cryptography;
using System.Linq;
using System.Text;
using System.IO;

public static class Crypt
{
    /// <summary>
    /// Key size in bits. Dividing by 8 gives the 32 bytes requested from the derivation.
    /// </summary>
    private const int Keysize = 256;

    private const int DerivationIterations = 1000;

    public static string Encrypt(string plainText, string passPhrase)
    {
        // Decrypt uses the same IV bytes; a different IV would corrupt the first decrypted block.
        var ivBytes = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

        var plainTextBytes = Encoding.UTF8.GetBytes(plainText);

        using (var password = new PasswordDeriveBytes(passPhrase, null))
        {
            var keyBytes = password.GetBytes(Keysize / 8);
            // With the default 128-bit block, input is padded to a multiple of 16 bytes. For
            // example, 5 bytes of text become 16 cipher bytes, or 24 Base64 characters.
            using (var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros })
            {
                var encryptor = symmetricKey.CreateEncryptor(keyBytes, ivBytes);
                using (var memoryStream = new MemoryStream())
                using (var cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainTextBytes, 0, plainTextBytes.Length);
                    // Writes the final padded block into the buffer before it is read.
                    cryptoStream.FlushFinalBlock();
                    var cipherTextBytes = memoryStream.ToArray();
                    memoryStream.Close();
                    cryptoStream.Close();
                    return Convert.ToBase64String(cipherTextBytes);
                }
            }
        }
    }

    public static string Decrypt(string cipherText, string passPhrase)
    {
        var ivBytes = Encoding.UTF8.GetBytes("SALT_PLACEHOLDER");

        var cipherTextBytes = Convert.FromBase64String(cipherText);

        using (var password = new PasswordDeriveBytes(passPhrase, null))
        {
            var keyBytes = password.GetBytes(Keysize / 8);
            using (var symmetricKey = new RijndaelManaged { Mode = CipherMode.CBC, Padding = PaddingMode.Zeros })
            {
                var decryptor = symmetricKey.CreateDecryptor(keyBytes, ivBytes);
                using (var memoryStream = new MemoryStream(cipherTextBytes))
                using (var cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                {
                    // The cipher length is an upper bound, because padding only adds bytes.
                    var plainTextBytes = new byte[cipherTextBytes.Length];
                    var decryptedByteCount = cryptoStream.Read(plainTextBytes, 0, plainTextBytes.Length);
                    memoryStream.Close();
                    cryptoStream.Close();
                    // Decodes only the bytes actually read, then trims trailing NUL characters.
                    // Text that itself ends in NUL loses those characters.
                    return Encoding.UTF8.GetString(plainTextBytes, 0, decryptedByteCount).TrimEnd('\0');
                }
            }
        }
    }

    private static byte[] Generate256BitsOfRandomEntropy()
    {
        var randomBytes = new byte[32];
        using (RNGCryptoServiceProvider rngCsp = new RNGCryptoServiceProvider())
            rngCsp.GetBytes(randomBytes);
        return randomBytes;
    }
}

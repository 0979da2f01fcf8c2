/*
 * Encrypts strings with Rijndael, using a key and IV held in static fields, into Base64 text that
 * DecryptString reverses. The encrypted bytes start with the UTF-8 plaintext length as a plain
 * 4-byte integer, followed by the ciphertext. Both methods must agree on this layout, the 256-bit
 * block size, and the key and IV.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Brimeto.MGISSDK.Utilities
{
    /// <summary>
    /// capable of encrypting/decrypting strings with Rijndael encryption strategy
    /// </summary>
    public class StringEncryptor
    {
        /// <summary>
        /// Both methods turn this string into bytes with ASCII encoding, and that byte count must
        /// be a key size Rijndael accepts.
        /// </summary>
        private static string m_EncKey = "REPLACE_WITH_32_CHAR_SECRET_KEY!";
        private static string m_EncIV = "REPLACE_WITH_32_CHAR_SECRET_IV!!";

        public static string EncryptString(string TextToEncrypt)
        {
            try
            {
                System.Text.ASCIIEncoding ASCIIenc = new System.Text.ASCIIEncoding();
                Byte[] TextBytes = Encoding.UTF8.GetBytes(TextToEncrypt);
                Byte[] Key = ASCIIenc.GetBytes(m_EncKey);
                Byte[] InitVarBytes = ASCIIenc.GetBytes(m_EncIV);

                RijndaelManaged RijndaelCipher = new RijndaelManaged();
                // Sets 256-bit blocks instead of the default 128 bits, so the IV must be 32 bytes,
                // and DecryptString must set the same size.
                RijndaelCipher.BlockSize = 256;

                ICryptoTransform Encryptor = RijndaelCipher.CreateEncryptor(Key, InitVarBytes);

                System.IO.MemoryStream memoryStream = new System.IO.MemoryStream();
                System.IO.BinaryWriter binaryWriter = new System.IO.BinaryWriter(memoryStream);

                // Written straight into memoryStream before the CryptoStream wraps it, so the
                // prefix stays unencrypted. For example, "abc" gives the prefix 03 00 00 00 and
                // one padded 32-byte block, 36 bytes in all, which become 48 Base64 characters.
                binaryWriter.Write(TextBytes.Length);

                CryptoStream encryptionStream = new CryptoStream(memoryStream, Encryptor, CryptoStreamMode.Write);
                encryptionStream.Write(TextBytes, 0, TextBytes.Length);
                // Emits the final padded block; without this call ToArray would lack the last
                // block.
                encryptionStream.FlushFinalBlock();

                Byte[] CypherTextBytes = memoryStream.ToArray();

                string CypherText = Convert.ToBase64String(CypherTextBytes);

                return CypherText;
            }
            catch (Exception e)
            {
                // Callers only see System.Exception, with the original message and stack trace
                // carried in its text.
                string s = string.Format("Exception: {0}:\r\n{1}", e.Message, e.StackTrace);
                throw new System.Exception(s);
            }
        }

        public static string DecryptString(string TextToDecrypt)
        {
            try
            {
                Byte[] CypherTextBytes = Convert.FromBase64String(TextToDecrypt);

                System.Text.ASCIIEncoding ASCIIenc = new System.Text.ASCIIEncoding();
                Byte[] Key = ASCIIenc.GetBytes(m_EncKey);
                Byte[] InitVarBytes = ASCIIenc.GetBytes(m_EncIV);

                RijndaelManaged RijndaelCipher = new RijndaelManaged();
                RijndaelCipher.BlockSize = 256;

                ICryptoTransform Decryptor = RijndaelCipher.CreateDecryptor(Key, InitVarBytes);

                System.IO.MemoryStream memoryStream = new MemoryStream(CypherTextBytes);
                System.IO.BinaryReader binaryReader = new System.IO.BinaryReader(memoryStream);

                // Reading the prefix moves the stream past it, so the CryptoStream below starts at
                // the first ciphertext byte.
                int PlainTextByteLength = binaryReader.ReadInt32();

                CryptoStream decryptionStream = new CryptoStream(memoryStream, Decryptor, CryptoStreamMode.Read);

                // For input made by EncryptString, this buffer is at least the plaintext length,
                // because the prefix and padding add bytes.
                Byte[] PlainTextBytes = new Byte[CypherTextBytes.GetLength(0)];
                decryptionStream.Read(PlainTextBytes, 0, PlainTextByteLength);

                // Decodes only the prefixed count of bytes and ignores the unused tail of the
                // buffer.
                string PlainText = Encoding.UTF8.GetString(PlainTextBytes, 0, PlainTextByteLength);

                return PlainText;
            }
            catch (Exception e)
            {
                string s = string.Format("Exception: {0}:\r\n{1}", e.Message, e.StackTrace);
                throw new System.Exception(s);
            }
        }
    }
}

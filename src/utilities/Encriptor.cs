/*
 * Encrypts and decrypts byte arrays with AES, using a 16-byte key cut from a digest of a fixed
 * base string, optionally prefixed by a user name. encryptBytes puts the random IV in front of the
 * ciphertext, and decryptBytes reads it back from those first 16 bytes. Both sides must pass the
 * same flag and user name to derive the same key.
 */
using System;
using System.IO;
using System.Security.Cryptography;

namespace WelteRix.utilities
{
    class Encriptor
    {

        /// <summary>
        /// Aes.Create makes a new IV on each call, so encrypting the same bytes twice gives
        /// different output.
        /// </summary>
        public byte[] encryptBytes(byte[] file, bool useUserDataForKey, string userName)
        {

            using (Aes myAes = Aes.Create())
            {
                myAes.Key = getKey(useUserDataForKey, userName);



                // Encrypt the bytes to an array of bytes.
                byte[] encrypted = AesEncryptToBytes(file, myAes.Key, myAes.IV);
                byte[] result = new byte[myAes.IV.Length + encrypted.Length];
                Buffer.BlockCopy(myAes.IV, 0, result, 0, myAes.IV.Length);
                Buffer.BlockCopy(encrypted, 0, result, myAes.IV.Length, encrypted.Length);
                return result;

            }
        }

        /// <summary>
        /// Expects the layout written by encryptBytes. Input shorter than one 16-byte block makes
        /// the IV copy throw, and a wrong key or altered data usually fails at the PKCS7 padding
        /// check while copying.
        /// </summary>
        public byte[] decryptBytes(byte[] file, bool useUserDataForKey, string userName)
        {
            byte[] decryptedFile = file;

            using (Aes myAes = Aes.Create())
            {
                myAes.Key = getKey(useUserDataForKey, userName);
                // CBC and PKCS7 are the .NET defaults that AesEncryptToBytes relies on, so both
                // directions match.
                myAes.Mode = CipherMode.CBC;
                myAes.Padding = PaddingMode.PKCS7;
                myAes.BlockSize = 128;
                byte[] iv = new byte[myAes.BlockSize / 8];
                Array.Copy(file, 0, iv, 0, iv.Length);
                myAes.IV = iv;
                // Decrypt the file array of bytes.
                using (System.IO.MemoryStream msDecrypt = new System.IO.MemoryStream(file, iv.Length, file.Length - iv.Length))
                {


                    using (ICryptoTransform decryptor = myAes.CreateDecryptor())
                    {
                        using (CryptoStream csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                        {
                            // Read the decrypted bytes from the decrypting stream and place them in the array.
                            using (MemoryStream msPlain = new MemoryStream())
                            {
                                csDecrypt.CopyTo(msPlain);
                                decryptedFile = msPlain.ToArray();
                            }
                            return decryptedFile;
                        }
                    }
                }
            }
        }


        byte[] AesEncryptToBytes(byte[] fileBytes, byte[] key, byte[] iv)
        {
            byte[] encrypted;
            // Create an Aes object  
            // with the specified key and IV.  
            using (Aes aesAlg = Aes.Create())
            {
                aesAlg.Key = key;
                aesAlg.IV = iv;
                using (MemoryStream msEncrypt = new MemoryStream())
                {
                    using (ICryptoTransform encryptor = aesAlg.CreateEncryptor())
                    {
                        // Disposing the CryptoStream writes the final padded block, so the memory
                        // stream is read only after it closes; null input yields one block of
                        // padding alone.
                        using (CryptoStream csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                        {
                            //Write all data to the stream.  
                            if (fileBytes != null)
                            {
                                csEncrypt.Write(fileBytes, 0, fileBytes.Length);
                            }
                        }
                        encrypted = msEncrypt.ToArray();
                    }
                }
            }

            // Return the encrypted bytes from the memory stream.  
            return encrypted;
        }


        /// <summary>
        /// Maps each byte to the char with the same code, so values 0 to 255 round-trip through
        /// stringToBytes.
        /// </summary>
        string bytesToString(byte[] bytes)
        {
            string dummyString = "";
            foreach (byte b in bytes)
            {
                dummyString += (char)b;
            }
            return dummyString;

        }

        /// <summary>
        /// Keeps only the low 8 bits of each char, so characters above 255 lose information.
        /// </summary>
        byte[] stringToBytes(string striVal)
        {
            byte[] bytes = new byte[striVal.Length];
            for (int i = 0; i < striVal.Length; i++)
            {
                bytes[i] = (byte)striVal[i];
            }

            return bytes;
        }

        /// <summary>
        /// The user name is prepended and the joined text is cut to the base string's length, so
        /// only the first characters of a long name count. Example: a 4-character name leaves room
        /// for the first length minus 4 characters of the base.
        /// </summary>
        public byte[] getKey(bool useUserName, string userName)
        {
            string dummyString = "";
            if (useUserName)
            {
                dummyString = userName;
            }
            string baseKey = "ENCRYPTION_KEY_PLACEHOLDER";
            dummyString += baseKey;
            dummyString = dummyString.Substring(0, baseKey.Length);
            return getSumary(dummyString);
        }

        /// <summary>
        /// Keeps the first 16 bytes of the Sha1Manager digest, which sets a 128-bit AES key.
        /// </summary>
        byte[] getSumary(string originalKey)
        {
            Sha1Manager sha1 = new Sha1Manager();
            byte[] sumary = new byte[16];
            Array.Copy(sha1.getSHA1MessageDigest(originalKey), 0, sumary, 0, sumary.Length);
            return sumary;
        }





    }


}

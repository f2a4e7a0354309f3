/*
 * Hashes a string's UTF-8 bytes with SHA-1 and returns the 20-byte digest; the hasher is disposed
 * after each call.
 */
namespace WelteRix
{
    using System.Security.Cryptography;
    using System.Text;

    class Sha1Manager
    {

        public byte[] getSHA1MessageDigest(string originalKey)
        {

            byte[] inputBytes = Encoding.UTF8.GetBytes(originalKey);

            using (SHA1Managed sha1 = new SHA1Managed())
            {
                
              return  sha1.ComputeHash(inputBytes);
                
            }


        }

    }
}

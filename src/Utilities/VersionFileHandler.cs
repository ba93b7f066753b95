using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DalriZo.Utilities
{
    public static class VersionFileHandler
    {
        /// <summary>
        /// Shared key used to encrypt and decrypt the version file.
        /// </summary>
        private static readonly string EncryptionKey = "CHANGE-ME-KEY-16";

        /// <summary>
        /// Writes the version info (encrypted) to the file path,
        /// using the EncryptionKey above. Also sets file read-only.
        /// </summary>
        public static void WriteVersionFile(
            string path,
            string appVersion,
            string rbacVersion,
            string appDescription,
            string rbacName
        )
        {
            try
            {
                // Ensure directory exists
                string dir = Path.GetDirectoryName(path);
                if (!string.IsNullOrEmpty(dir) && !Directory.Exists(dir))
                {
                    Directory.CreateDirectory(dir);
                }

                // Construct plain text lines
#if DEBUG
                string buildConfig = "Debug";
#else
                string buildConfig = "Release";
#endif

                StringBuilder sb = new StringBuilder();
                sb.AppendLine($"AppVersion={appVersion}");
                sb.AppendLine($"AppDescription={appDescription}");
                sb.AppendLine($"RbacName={rbacName}");
                sb.AppendLine($"RbacVersion={rbacVersion}");
                sb.AppendLine($"BuildConfig={buildConfig}");

                // Encrypt
                string encryptedContent = EncryptString(sb.ToString(), EncryptionKey);

                // If file exists, remove read-only before overwriting
                if (File.Exists(path))
                {
                    FileAttributes attr = File.GetAttributes(path);
                    if ((attr & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
                    {
                        File.SetAttributes(path, attr & ~FileAttributes.ReadOnly);
                    }
                }

                // Write encrypted text
                File.WriteAllText(path, encryptedContent);

                // Mark read-only
                File.SetAttributes(path, FileAttributes.ReadOnly);
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error writing unified version file: {ex.Message}");
            }
        }

        /// <summary>
        /// Reads & decrypts a version file with the same EncryptionKey,
        /// returning a VersionFileData struct (or defaults if missing).
        /// </summary>
        public static VersionFileData ReadVersionFileData(string filePath)
        {
            var result = new VersionFileData();

            if (!File.Exists(filePath))
                return result;  // no file => blank data

            try
            {
                // read encrypted content
                string encrypted = File.ReadAllText(filePath);

                // decrypt
                string decrypted = DecryptString(encrypted, EncryptionKey);

                // parse lines 
                var lines = decrypted.Split(new[] { "\r\n", "\n" }, StringSplitOptions.None);
                foreach (var line in lines)
                {
                    // Trim to remove any stray carriage returns
                    string trimmedLine = (line ?? "").Trim();
                    if (trimmedLine.Length == 0)
                        continue; // skip empty

                    int splitterIndex = trimmedLine.IndexOf('=');
                    if (splitterIndex <= 0)
                        continue; // skip invalid

                    string key = trimmedLine.Substring(0, splitterIndex).Trim();
                    string value = trimmedLine.Substring(splitterIndex + 1).Trim();

                    // map to result
                    if (key.Equals("AppVersion", StringComparison.OrdinalIgnoreCase))
                        result.appVersion = value;
                    else if (key.Equals("RbacVersion", StringComparison.OrdinalIgnoreCase))
                        result.rbacVersion = value;
                    else if (key.Equals("RbacName", StringComparison.OrdinalIgnoreCase))
                        result.rbacDescription = value;
                    else if (key.Equals("AppDescription", StringComparison.OrdinalIgnoreCase))
                        result.appDescription = value;
                    else if (key.Equals("BuildConfig", StringComparison.OrdinalIgnoreCase))
                        result.buildConfig = value;
                }

                return result;
            }
            catch (Exception ex)
            {
                Console.WriteLine($"Error reading version file: {ex.Message}");
                return result; // return blank
            }
        }

        /// <summary>
        /// AES encryption with the given key and a random IV,
        /// which is prepended to the Base64-encoded output.
        /// </summary>
        private static string EncryptString(string plainText, string key)
        {
            using (Aes aes = Aes.Create())
            {
                using (var encryptor = aes.CreateEncryptor(Encoding.UTF8.GetBytes(key), aes.IV))
                using (var msEncrypt = new MemoryStream())
                {
                    using (var csEncrypt = new CryptoStream(msEncrypt, encryptor, CryptoStreamMode.Write))
                    using (var swEncrypt = new StreamWriter(csEncrypt))
                    {
                        swEncrypt.Write(plainText);
                    }

                    byte[] iv = aes.IV;
                    byte[] encryptedBytes = msEncrypt.ToArray();
                    byte[] result = new byte[iv.Length + encryptedBytes.Length];

                    Array.Copy(iv, 0, result, 0, iv.Length);
                    Array.Copy(encryptedBytes, 0, result, iv.Length, encryptedBytes.Length);

                    return Convert.ToBase64String(result);
                }
            }
        }

        /// <summary>
        /// AES decryption with the given key and the IV read from the start of the data.
        /// </summary>
        private static string DecryptString(string cipherText, string key)
        {
            byte[] buffer = Convert.FromBase64String(cipherText);

            using (Aes aes = Aes.Create())
            {
                byte[] iv = new byte[aes.BlockSize / 8];
                byte[] dataBytes = new byte[buffer.Length - iv.Length];

                Array.Copy(buffer, iv, iv.Length);
                Array.Copy(buffer, iv.Length, dataBytes, 0, dataBytes.Length);

                using (var decryptor = aes.CreateDecryptor(Encoding.UTF8.GetBytes(key), iv))
                using (var msDecrypt = new MemoryStream(dataBytes))
                using (var csDecrypt = new CryptoStream(msDecrypt, decryptor, CryptoStreamMode.Read))
                using (var srDecrypt = new StreamReader(csDecrypt))
                {
                    return srDecrypt.ReadToEnd();
                }
            }
        }
    }
}

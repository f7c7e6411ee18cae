/*
 * Stores objects on disk as JSON text, either plain or AES-encrypted with one shared key, and
 * reads them back as typed objects or null. Passing a null object to either persist method deletes
 * the file instead of writing it. Both read paths end in DeserializeOrNull, so a null load comes
 * back as null. The encrypted read also deletes the file and returns null when loading or
 * decrypting throws.
 */
using System;
using System.Runtime.CompilerServices;
using Galteren.PelneLio;

namespace Galteren.Utility
{
    internal static class FileHelper
    {
        /// <summary>
        /// all file names store in memory
        /// should be called only once because it is to read disk
        /// </summary>
        internal static string[] GetAllFileNames()
        {
            return FileIO.GetAllFileNames();
        }

        /// <summary>
        /// persist object to string
        /// </summary>
        internal static void Persist(object obj, string filename)
        {
            // A null object means there is nothing to store, so the file is removed rather than
            // written as serialized null.
            if (obj == null)
            {
                Delete(filename);
                return;
            }
            FileIO.SaveText(filename, JSONUtil.Serialize(obj));
        }

        /// <summary>
        /// restore
        /// </summary>
        internal static T RetrieveOrNull<T>(string filename,
            [CallerMemberName] string methodCalled = "")
            where T : class
        {
            // The compiler fills methodCalled with the caller's name, and it is passed on so the
            // empty-string assertion can name who asked.
            return DeserializeOrNull<T>(FileIO.LoadText(filename), methodCalled);
        }




        internal static void CryptoPersist(object obj, string filename)
        {
            if (obj == null)
            {
                Delete(filename);
                return;
            }
            SaveEncryptedText(filename, JSONUtil.Serialize(obj));
        }

        internal static T CryptoRetrieveOrNull<T>(string filename,
            [CallerMemberName] string methodCalled = "")
            where T : class
        {
            return DeserializeOrNull<T>(LoadEncryptedText(filename), methodCalled);
        }





        internal static void Delete(string filename)
        {
            FileIO.DeleteFile(filename);
        }
        /// <summary>
        /// Files written through this instance can be read back only by decrypting with the same
        /// key.
        /// </summary>
        static readonly AES FileAES = new AES("FILE-ENCRYPTION-KEY-PLACEHOLDER");

        static T DeserializeOrNull<T>(string jsonString,
            [CallerMemberName] string caller = "")
            where T : class
        {
            AppDebug.Assert(jsonString != "", "jsonstring should not be empty " + caller);
            // A null load returns null without calling the deserializer.
            return (jsonString == null) ? null : JSONUtil.Deserialize<T>(jsonString);
        }
        static void SaveEncryptedText(string filename, string text)
        {
            AppDebug.Assert(text != null, "text should not be null");
            AppDebug.Assert(text != "", "text should not be empty string");

            FileIO.SaveText(filename, FileAES.Encrypt(text));
        }

        static string LoadEncryptedText(string filename)
        {
            try
            {
                string loaded = FileIO.LoadText(filename);
                AppDebug.Assert(loaded != "", "loaded should not be empty string");
                return (loaded == null) ? null : FileAES.Decrypt(loaded);
            }
            catch (Exception e)
            {
                // A file whose content cannot be loaded or decrypted is deleted, so the unreadable
                // content is not kept on disk.
                AppDebug.LogException(e, false);
                Delete(filename);
                return null;

            }
        }


    }
}

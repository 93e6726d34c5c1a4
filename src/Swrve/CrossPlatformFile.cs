/*
 * Static helpers that wrap System.IO to delete, test for, and read or write whole files as bytes
 * or text. Each call opens and disposes its own stream. The save methods recreate the target file
 * and log exceptions from the write itself through Debug.LogError instead of throwing them.
 */
using System;
using System.IO;
using UnityEngine;

namespace Swrve 
{
    public static class CrossPlatformFile
    {
        public static void Delete(string path)
        {
            // File.Delete does nothing when the file is absent, but throws if the directory in the
            // path does not exist.
            File.Delete(path);
        }

        public static bool Exists(string path)
        {
            return File.Exists(path);
        }

        /// <summary>
        /// FileMode.Open throws FileNotFoundException when the file is missing. The buffer is sized
        /// from the stream length, so a 3-byte file yields a 3-byte array.
        /// </summary>
        public static byte[] ReadAllBytes(string path)
        {
            byte[] bytes = null;
            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                bytes = new byte[stream.Length];
                using (BinaryReader reader = new BinaryReader(stream))
                {
                    reader.Read(bytes, 0, (int)stream.Length);
                }
            }
            return bytes;
        }

        /// <summary>
        /// StreamReader picks the encoding from a byte-order mark and otherwise reads UTF-8; a
        /// missing file throws from FileMode.Open.
        /// </summary>
        public static string LoadText(string path)
        {
            string contents = null;
            using (FileStream stream = new FileStream(path, FileMode.Open))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    contents = reader.ReadToEnd();
                }
            }
            return contents;
        }

        /// <summary>
        /// FileMode.Create truncates an existing file before writing. Only the Write call is
        /// guarded, so errors from opening the file propagate.
        /// </summary>
        public static void SaveBytes(string path, byte[] bytes)
        {
            using (FileStream fileStream = File.Open(path, FileMode.Create))
            {
                using (BinaryWriter writer = new BinaryWriter(fileStream))
                {
                    try
                    {
                        writer.Write(bytes);
                    }
                    catch (Exception exc)
                    {
                        Debug.LogError(exc);
                    }
                }
            }
        }

        /// <summary>
        /// StreamWriter writes UTF-8 without a byte-order mark by default. Its flush on dispose
        /// happens outside the try, so errors there propagate.
        /// </summary>
        public static void SaveText(string path, string data)
        {
            using (FileStream fileStream = new FileStream(path, FileMode.Create))
            {
                using (StreamWriter writer = new StreamWriter(fileStream))
                {
                    #pragma warning disable 168     // variable declared but not used.
                    try
                    {
                        writer.Write(data);
                    }
                    catch (Exception exc)
                    {
                        #pragma warning restore 168
                        Debug.LogError(exc);
                    }
                }
            }
        }
    }
}

/*
 * Static helpers that read and write whole text or binary files and list folders; here they store
 * the machine list and the discovery results. Several helpers catch exceptions and report failure
 * only as false, an empty string or null, while AppendContentToFile, the binary readers,
 * ContentOfFileAsBase64 and the file deletions before writes let exceptions reach the caller.
 * WriteContentAsFile writes with the StreamWriter default UTF-8 encoding, which ContentOfFile and
 * LinesOfFile read back. GetRigheFile and WriteListAsFile use the system default code page
 * instead.
 */
using System;
using System.Text;
using System.IO;
using System.Security.Cryptography;

namespace Norrozo
{
    public class FilesManagement
    {
        #region "WRITE CONTENT"
        public static bool WriteContentAsFile(string filePath, string fileContent)
        {
            bool risultato = false;

            // The delete sits outside the try, so a file that cannot be deleted throws to the
            // caller instead of returning false.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            try
            {
                // false means overwrite, not append.
                using (StreamWriter sw = new StreamWriter(filePath, false))
                {
                    sw.Write(fileContent);
                    sw.Close();
                    // true is set only after the write completes; any exception leaves the result
                    // false.
                    risultato = true;
                }
            }
            catch
            {
            }

            return risultato;
        }

        public static bool WriteBase64ContentAsFile(string filePath, string base64Content)
        {
            bool risultato = false;

            try
            {
                // Empty or null content returns false without touching an existing file.
                if (!String.IsNullOrEmpty(base64Content))
                {
                    // Decoding happens before the delete, so invalid Base64 throws
                    // FormatException, which is caught, and the old file survives.
                    byte[] binaryContent = Convert.FromBase64String(base64Content);

                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }

                    // CreateNew relies on the delete just above; if the file exists anyway, it
                    // throws and the method returns false.
                    using (FileStream fs = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                    {
                        fs.Write(binaryContent, 0, binaryContent.Length);
                        fs.Close();
                    }
                    binaryContent = null;

                    risultato = true;
                }
            }
            catch
            {
            }
            return risultato;
        }
        #endregion
        #region "READ CONTENT"

        public static string ContentOfFile(string filePath)
        {
            string content = "";
            try
            {
                if (File.Exists(filePath))
                {
                    // The file is decoded as UTF-8, the StreamWriter default that WriteContentAsFile
                    // writes with.
                    using (StreamReader sr = new StreamReader(filePath, Encoding.UTF8))
                    {
                        content = sr.ReadToEnd();
                    }
                }
            }
            catch
            {
            }

            return content;
        }

        public static string[] LinesOfFile(string filePath)
        {
            // Splits on '\n' only, so lines written with CRLF keep their trailing '\r'. For
            // example "a\nb\n" gives "a", "b" and "".
            return SplitList(ContentOfFile(filePath), "\n");
        }

        public static void BinaryContentOfStream(Stream stream, byte[] data)
        {
            // read the entire data to be read into a (byte) array
            int offset = 0;
            int remaining = data.Length;
            // The stream must support seeking; reading always starts from the beginning and must
            // fill the whole array.
            stream.Seek(0, SeekOrigin.Begin);
            while (remaining > 0)
            {
                int read = stream.Read(data, offset, remaining);
                // A stream shorter than the array ends the loop with EndOfStreamException instead
                // of returning partial data.
                if (read <= 0)
                {
                    throw new EndOfStreamException
                        (String.Format("End of stream reached with {0} bytes left to read", remaining));
                }
                remaining -= read;
                offset += read;
            }
        }

        /// <summary>
        /// The stream opened here is closed before returning, also when the read throws.
        /// </summary>
        public static byte[] BinaryContentOfFile(string filePath)
        {
            using (FileStream fStream = File.OpenRead(filePath))
            {
                // The array is sized to the file length at the moment the file is opened.
                byte[] data = new byte[fStream.Length];

                BinaryContentOfStream(fStream, data);

                return data;
            }
        }
        #endregion
        #region "UPDATE CONTENTS"
        public static bool AppendContentToFile(string filePath, string fileContent)
        {
            bool risultato = false;

            // true opens in append mode and creates the file if it is missing; exceptions
            // propagate, so a normal return always yields true.
            using (StreamWriter sw = new StreamWriter(filePath, true))
            {
                sw.Write(fileContent);
                sw.Close();
                risultato = true;
            }

            return risultato;
        }
        #endregion

        public static string ContentOfFileAsBase64(string filePath)
        {
            string contenutoBase64 = "";
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                byte[] binaryContent = new byte[fs.Length];
                fs.Read(binaryContent, 0, Convert.ToInt32(fs.Length));
                contenutoBase64 = Convert.ToBase64String(binaryContent);
            }
            return contenutoBase64;
        }
        #region "MANAGE COLLECTIONS"
        public static DirectoryInfo[] ListFiles(string startFolder, string fileMask)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(startFolder);

            // GetDirectories returns the subfolders that match the mask, not files.
            DirectoryInfo[] fileList = dirInfo.GetDirectories(fileMask);

            return fileList;
        }

        public static string[] ListFileNames(string startFolder, string fileMask)
        {
            DirectoryInfo dirInfo = new DirectoryInfo(startFolder);

            DirectoryInfo[] fileList = dirInfo.GetDirectories(fileMask);

            // null, not an empty array, when no subfolder matches.
            if (fileList.Length > 0)
            {
                string[] listaLista = new string[fileList.Length];
                for (int i = 0; i < fileList.Length; i++)
                {
                    listaLista[i] = fileList[i].FullName;
                }
                return listaLista;
            }
            else
                return null;
        }

        public static string[] SplitList(string inputText, string delimiterText)
        {
            // Each character of delimiterText is a separate delimiter, so "\r\n" splits at either
            // character and yields empty entries between them.
            char[] delimiter = delimiterText.ToCharArray();
            string[] records = inputText.Split(delimiter);
            return records;
        }
        #endregion
        #region "OTHER FUNC"

        /// <summary>
        /// Ritorna le righe di un fileBatch
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static string[] GetRigheFile(string filePath)
        {
            string content = "";
            try
            {
                if (File.Exists(filePath))
                {
                    // Returns null when the file is missing or cannot be read.
                    content = File.ReadAllText(filePath, Encoding.Default);
                    return content.Split('\n');
                }
            }
            catch
            {
            }
            return null;
        }

        public static bool WriteListAsFile(string filePath, string fileContent)
        {
            bool risultato = false;

            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            try
            {
                File.WriteAllText(filePath, fileContent, Encoding.Default);
                risultato = true;
            }
            catch
            {
            }

            return risultato;
        }
            
        #endregion

        public FilesManagement()
        {
        }
    }
}

/*
 * Static helpers that read and write text, base64 and binary files, list subdirectories and split
 * text. The writers delete an existing file first and report success as a bool, swallowing
 * exceptions inside their try blocks. The text readers return an empty string or null when the
 * file is missing or unreadable. BinaryContentOfFile, ContentOfFileAsBase64 and
 * AppendContentToFile let exceptions reach the caller.
 */
using System;
using System.IO;
using System.Text;

namespace Norrozo
{
    /// <summary>
    /// A class for files and paths manipulation
    /// </summary>
    public class FilesManagement
    {
        public static bool WriteContentAsFile(String filePath, String fileContent) 
        {
            bool result = false;

            // The delete sits outside the try, so a delete that fails throws to the caller instead
            // of returning false.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }

            try
            {
                using (StreamWriter outfile = new StreamWriter(filePath, false))
                {
                    outfile.Write(fileContent);
                    outfile.Close();
                    result = true;
                }
            }
            catch 
            {
            }
            return result;
        }

        public static bool WriteBase64ContentAsFile(String filePath, String base64Content)
        {
            bool result = false;
            try
            {
                // Null or empty content returns false and leaves any existing file alone. Decoding
                // happens before the delete, so invalid base64 throws FormatException, which is
                // caught: the method returns false and the old file is kept.
                if (!String.IsNullOrEmpty(base64Content))
                {
                    Byte[] dataToWrite = Convert.FromBase64String(base64Content);

                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }

                    // CreateNew throws if the path exists again by now. The catch turns that into
                    // false.
                    using (FileStream dataFile = new FileStream(filePath, FileMode.CreateNew, FileAccess.Write, FileShare.None))
                    {
                        dataFile.Write(dataToWrite, 0, dataToWrite.Length);
                        dataFile.Close();
                    }

                    dataToWrite = null;
                    result = true;
                }
            }
            catch 
            {
            }
            return result;
        }

        public static String ContentOfFile(String filePath)
        {
            // An empty string comes back both for a missing file and for a read error, so callers
            // cannot tell these apart from an empty file.
            string textFromFile = "";

            try
            {
                if (File.Exists(filePath))
                {
                    // Read as UTF-8, as WriteContentAsFile writes, unlike GetRigheFile and
                    // WriteListAsFile, which use the system default encoding.
                    using (StreamReader infile = new StreamReader(filePath, Encoding.UTF8))
                    {
                        textFromFile = infile.ReadToEnd();
                    }
                }
            }
            catch {}//give it up
            return textFromFile;
        }

        public static String [] LinesOfFile(String filePath)
        {
            // Lines are split on '\n' only, so files with "\r\n" endings leave a trailing '\r' on
            // each line. A missing file yields a single empty string, not null.
            return SplitList(ContentOfFile(filePath), "\n");
        }

        public static void BinaryContentOfStream(Stream stream, byte[] data)
        {
            // Stream.Read may return fewer bytes than asked, so the loop keeps reading until the
            // buffer is full. It throws EndOfStreamException if the stream ends early. The Seek
            // means the stream must be seekable, and reading always starts from the beginning.
            int offset = 0;
            int remaining = data.Length;

            stream.Seek(0, SeekOrigin.Begin);

            while (remaining > 0)
            {
                int read = stream.Read(data, offset, remaining);

                if (read <= 0)
                {
                    throw new EndOfStreamException(String.Format("End of stream reached with {0} bytes left to read", remaining));
                }

                remaining -= read;
                offset += read;
            }
        }

        public static byte[] BinaryContentOfFile(String filePath)
        {
            using (FileStream stream = File.OpenRead(filePath))
            {
                // The buffer is sized from the file's current length, and the helper fills it
                // completely or throws.
                byte[] fileData = new byte[stream.Length];

                BinaryContentOfStream(stream, fileData);

                return fileData;
            }
        }

        public static bool AppendContentToFile(String filePath, String fileContent) 
        {
            bool result = false;

            // Opening in append mode creates the file if it is absent. Nothing is caught, so true
            // is returned only when the write completes.
            using (StreamWriter outfile = new StreamWriter(filePath, true))
            {
                outfile.Write(fileContent);
                outfile.Close();
                result = true;
            }
            return result;
        }

        public static String ContentOfFileAsBase64(String filePath) 
        {
            string fileContent = "";
            using (FileStream file = new FileStream(filePath, FileMode.Open, FileAccess.Read))
            {
                byte[] byteRead = new byte[file.Length];
                file.Read(byteRead, 0, Convert.ToInt32(file.Length));
                fileContent = Convert.ToBase64String(byteRead);
            }
            return fileContent;
        }

        public static System.IO.DirectoryInfo[] ListFiles(String startFolder, String fileMask)
        {
            // Returns the immediate subdirectories of startFolder whose names match the mask, not
            // files.
            DirectoryInfo folder = new DirectoryInfo(startFolder);
            return folder.GetDirectories(fileMask);
        }

        public static String [] ListFileNames(String startFolder, String fileMask)
        {
            DirectoryInfo folder = new DirectoryInfo(startFolder);
            DirectoryInfo[] folders = folder.GetDirectories(fileMask);
            
            // No match gives null rather than an empty array. Matches are returned as full paths.
            if (folders.Length>0)
            {
                String[] titles = new String[folders.Length];

                for (int i = 0; i < folders.Length; i++)
                {
                    titles[i] = folders[i].FullName;
                }

                return titles;
            }
            return null;
        }

        public static String[] SplitList(string inputText, string delimiterText)
        {
            // Each character of delimiterText is a separate delimiter. For example, ", " splits on
            // every comma and on every space.
            char[] delimiter = delimiterText.ToCharArray();
            return inputText.Split(delimiter);
        }

        public static String [] GetRigheFile(String filePath)
        {
            String righeFile = ""; 

            try
            {
                if (File.Exists(filePath))
                {
                    // Reads with the system default encoding and splits on '\n'. Unlike
                    // LinesOfFile, a missing or unreadable file gives null.
                    righeFile = File.ReadAllText(filePath, Encoding.Default);
                    return righeFile.Split('\n');
                }
            }
            catch { }

            return null;
        }

        public static bool WriteListAsFile(String filePath, String fileContent)
        {
            //True if list was saved
            bool result = false;

            // As in WriteContentAsFile, a failed delete throws instead of returning false.
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            try
            {
                File.WriteAllText(filePath, fileContent, Encoding.Default);
                result = true;
            }
            catch { }

            return result;
        }
    }
}

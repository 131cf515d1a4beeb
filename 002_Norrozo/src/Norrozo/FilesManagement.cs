using System;
using System.Text;
using System.IO;

namespace Norrozo
{
    /// <summary>
    /// Classe per la manipolazione del file system
    /// </summary>
    public class FilesManagement
    {
        /// <summary>
        /// Aggiorna il filesystem con il file specificato
        /// </summary>
        /// <param name="filePath">File da sovrascrivere</param>
        /// <param name="fileContent">Contenuto del file da sovrascrivere</param>
        /// <returns>true se ha successo</returns>
        static public bool WriteContentAsFile(string filePath, string fileContent)
        {
            bool bRes = false;
            // RIMUOVE IL FILE
            //
            if (System.IO.File.Exists(filePath))
            {
                // The old file is deleted before the write, so if the write then fails the caller
                // gets false and the file is gone.
                System.IO.File.Delete(filePath);
            }
            try
            {
                // The using block disposes the writer; the explicit Close inside is redundant but
                // harmless.
                using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath, false))
                {
                    sw.Write(fileContent);
                    sw.Close();
                    bRes = true;
                }
            }
            catch { }
            return bRes;
        }

        /// <summary>
        /// Aggiorna il filesystem con il file specificato
        /// </summary>
        /// <param name="filePath">File da sovrascrivere</param>
        /// <param name="base64Content">Contenuto del file in Base64</param>
        /// <returns>true se ha successo</returns>
        static public bool WriteBase64ContentAsFile(string filePath,string base64Content)
        {
            bool fRes = false;
            try
            {
                if (!String.IsNullOrEmpty(base64Content))
                {
                    // Decoding happens before the delete, so invalid Base64 throws here and leaves
                    // the existing file untouched.
                    byte[] aByteBuffer = Convert.FromBase64String(base64Content);
                    if (File.Exists(filePath))
                    {
                        File.Delete(filePath);
                    }
                    // CreateNew fails if the file reappeared between the delete and this open; the
                    // catch then returns false.
                    using (System.IO.FileStream outStream = new System.IO.FileStream(filePath, System.IO.FileMode.CreateNew, System.IO.FileAccess.Write, System.IO.FileShare.None))
                    {
                        outStream.Write(aByteBuffer, 0, aByteBuffer.Length);
                        outStream.Close();
                    }
                    aByteBuffer = null;
                    fRes = true;
                }
            }
            catch { }
            return fRes;
        }

        /// <summary>
        /// Restituisce il contenuto di un file del file system
        /// </summary>
        static public string ContentOfFile(string filePath)
        {
            string strContent = "";
            try
            {
                if (File.Exists(filePath))
                {
                    // Legge il file con encoding in UTF8, quello con cui lo scrive WriteContentAsFile
                    //
                    using (StreamReader reader = new StreamReader(filePath, Encoding.UTF8))
                    {
                        strContent = reader.ReadToEnd();
                    }
                }
            }
            catch { }
            // Returns an empty string for a missing or unreadable file; LinesOfFile then yields
            // one empty line.
            return strContent;
        }

        /// <summary>
        /// Restituisce il contenuto di un file del file system, sotto forma di lista di linee
        /// </summary>
        static public string[] LinesOfFile(string filePath)
        {
            return SplitList(ContentOfFile(filePath), "\n");
        }

        /// <summary>
        /// Restituisce il contenuto di uno stream
        /// </summary>
        static public void BinaryContentOfStream(Stream stream,byte[] data)
        {
            int offset = 0;
            int remaining = data.Length;
            // Always reads from the start, so the stream must be seekable, and data is filled
            // exactly or an exception is thrown.
            stream.Seek(0, SeekOrigin.Begin);
            while (remaining > 0)
            {
                int read = stream.Read(data, offset, remaining);
                if (read <= 0)
                    throw new EndOfStreamException
                        (String.Format("End of stream reached with {0} bytes left to read", remaining));
                remaining -= read;
                offset += read;
            }
        }
        
        /// <summary>
        /// Restituisce il contenuto binario di un file
        /// </summary>
        static public byte[] BinaryContentOfFile(string filePath)
        {
            // The file stream is disposed before returning, also when the read throws.
            using (FileStream stream = File.OpenRead(filePath))
            {
                byte[] Content = new byte[stream.Length];
                BinaryContentOfStream(stream,Content);
                return Content;
            }
        }

        /// <summary>
        /// Aggiorna/Crea il filesystem aggiungendo in coda il file specificato
        /// </summary>
        /// <param name="filePath">File da modificare</param>
        /// <param name="fileContent">Contenuto del file da aggiungere in coda</param>
        /// <returns>true se ha successo</returns>
        static public bool AppendContentToFile(string filePath, string fileContent)
        {
            bool bRes = false;

            // Exceptions propagate to the caller; false is never returned.
            using (System.IO.StreamWriter sw = new System.IO.StreamWriter(filePath, true))
            {
                sw.Write(fileContent);
                sw.Close();
                bRes = true;
            }

            return bRes;
        }

        /// <summary>
        /// Restituisce il contenuto di un file del file system sotto forma di stringa Base64
        /// </summary>
        static public string ContentOfFileAsBase64(string filePath)
        {
            string strContent = "";
            using (System.IO.FileStream outStream = new System.IO.FileStream(filePath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
            {
                Byte[] aByteBuffer = new Byte[outStream.Length];
                // A single Read may return fewer bytes than requested; the buffer's tail would
                // then stay zero.
                outStream.Read(aByteBuffer, 0, Convert.ToInt32(outStream.Length));
                strContent = Convert.ToBase64String(aByteBuffer);
            }

            return strContent;
        }

        /// <summary>
        /// Restituisce la lista delle cartelle di un percorso che corrispondono alla maschera indicata
        /// </summary>
        /// <param name="startFolder">Percorso di partenza</param>
        /// <param name="fileMask">Maschera di ricerca</param>
        static public DirectoryInfo[] ListFiles(string startFolder, string fileMask)
        {
            DirectoryInfo di = new DirectoryInfo(startFolder);
            // Despite the name, this matches directories, not files.
            DirectoryInfo[] fiArr = di.GetDirectories(fileMask);
            return fiArr;
        }

        /// <summary>
        /// Restituisce la lista dei nomi completi delle cartelle di un percorso che corrispondono alla maschera indicata
        /// </summary>
        /// <param name="startFolder">Percorso di partenza</param>
        /// <param name="fileMask">Maschera di ricerca</param>
        static public string[] ListFileNames(string startFolder, string fileMask)
        {
            DirectoryInfo di = new DirectoryInfo(startFolder);
            DirectoryInfo[] fiArr = di.GetDirectories(fileMask);
            if (fiArr.Length > 0)
            {
                string[] FilesList = new string[fiArr.Length];
                for (int ind = 0; ind < fiArr.Length; ind++)
                {
                    FilesList[ind] = fiArr[ind].FullName;
                }
                return FilesList;
            }
            // Returns null rather than an empty array when nothing matches.
            return null;
        }

        static public string[] SplitList(string inputText,string delimiterText)
        {
            char[] delimiters = delimiterText.ToCharArray();
            // Each character of delimiterText is its own delimiter, so "\r\n" would split on
            // either and leave empty entries.
            return inputText.Split(delimiters);
        }
        
        /// <summary>
        /// Restituisce il contenuto di un file sotto forma di lista di righe
        /// </summary>
        static public string[] GetRigheFile(string filePath)
        {
            string RisStorno = "";
            try
            {
                if (File.Exists(filePath))
                {
                    RisStorno = File.ReadAllText(filePath, System.Text.Encoding.Default);
                    return RisStorno.Split('\n');
                }
            }
            catch { }
            // Null for a missing or unreadable file, unlike ContentOfFile which returns an empty
            // string.
            return null;
        }

        /// <summary>
        /// Aggiorna il filesystem con il file specificato
        /// </summary>
        /// <param name="filePath">File da sovrascrivere</param>
        /// <param name="fileContent">Contenuto del file da sovrascrivere</param>
        /// <returns>true se ha successo</returns>
        static public bool WriteListAsFile(string filePath, string fileContent)
        {
            bool bRes = false;
            // RIMUOVE IL FILE
            //
            if (File.Exists(filePath))
            {
                File.Delete(filePath);
            }
            try
            {
                File.WriteAllText(filePath, fileContent,System.Text.Encoding.Default);
                bRes = true;
            }
            catch { }
            return bRes;
        }
    }
}

/*
 * Deletes older log files that share the new log's extension, then sends all Console output in the
 * process to a fresh UTF-8 log file. The Console.WriteLine error reports used throughout the
 * program therefore land in that file.
 */
using System;
using System.Text;
using System.IO;

namespace Apl.Log
{
    public class ExceptLog
    {
        public static void StartExceptLogCollect(string pathFileName, int saveLogNum)
        {
            try
            {
                string directory = Path.GetDirectoryName(pathFileName);
                string ext = Path.GetExtension(pathFileName);
                string[] fileList = Directory.GetFiles(
                                        directory,
                                        "*" + ext,
                                        SearchOption.AllDirectories);

                // Deletes the first (count − saveLogNum) paths in the order GetFiles returns them,
                // subdirectories included; e.g. 7 files with saveLogNum 5 deletes entries 0 and 1.
                if (fileList.Length > saveLogNum)
                {
                    for (int i = saveLogNum; i < fileList.Length; i++)
                    {
                        File.Delete(fileList[i - saveLogNum]);
                    }
                }

                // Any existing file is overwritten; AutoFlush and the synchronized wrapper write
                // lines promptly and allow calls from several threads.
                Console.SetOut(TextWriter.Synchronized(
                                new StreamWriter(pathFileName, false, System.Text.Encoding.UTF8){AutoFlush = true}));
            }
            catch (Exception ex)
            {
                Console.WriteLine(ex.Message);
                Console.WriteLine(ex.StackTrace);
            }
        }
    }
}

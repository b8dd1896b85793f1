/*
 * Appends one line per call to a daily log file in a fixed subfolder of the roaming
 * application-data folder, creating the folder when it is missing.
 */
using System;
using System.Windows.Forms;

namespace BeltaVo
{
    class Log
    {
        public string FolderPath { get; set; }

        public string FileName { get; set; }

        public Log()
        {
            FolderPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\taltavio\\";
            FileName = "JPK";
        }

        /// <summary>
        /// Without referenceNumber the line marks JPKFile as failed; with one, it pairs the file
        /// with its reference. Errors go to a message box and are not rethrown.
        /// </summary>
        public void UtworzLog(string JPKFile, string referenceNumber = null)
        {
            try
            {
                if (!System.IO.Directory.Exists(FolderPath))
                {
                    System.IO.Directory.CreateDirectory(FolderPath);
                }

                DateTime date = DateTime.Now;
                // The name pattern is JPK_dd.MM.yyyy.log, so all calls on one day share a file.
                string path = String.Format("{0}\\{1}_{2}.log", FolderPath, FileName, date.ToString("dd.MM.yyyy"));
            
                if (referenceNumber == null)
                {
                    System.IO.File.AppendAllText(path, String.Format("{0} {1} Błąd wysyłki\n", date.ToString(), JPKFile));
                }
                else
                {
                    System.IO.File.AppendAllText(path, String.Format("{0} {1} {2}\n", date.ToString(), JPKFile, referenceNumber));
                }
            }
            catch(Exception e)
            {
                MessageBox.Show(e.Message);
            }
          
        }
    }
}

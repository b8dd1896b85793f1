using System.Runtime.InteropServices;
using System.Text;

namespace Sybeno.ECRTestApplication.ECRUtil
{
    /// <summary>
    /// Wrapper over the Win32 private profile functions. Every read and write goes to the file
    /// named by path.
    /// </summary>
    public class IniFile : System.IDisposable
    {
        public string path;  //file name
        //kernel function import
        [DllImport("kernel32", EntryPoint = "WritePrivateProfileString")]
        static extern long WritePrivateProfileString(string section, string key, string val, string filePath);
        //kernel function import
        [DllImport("kernel32", EntryPoint = "GetPrivateProfileString")]
        static extern int GetPrivateProfileString(string section, string key, string def, StringBuilder retVal, int size, string filePath);

        /// <summary>
        /// Constructors
        /// </summary>
        /// <param name="INIPath">Document Path/Documentation path</param>
        public IniFile(string INIPath)
        {
            // Windows looks up a name without a directory in the Windows directory, not the
            // working directory, so pass a full path.
            path = INIPath;
        }
        /// <summary>
        /// Write Data to the INI File
        /// </summary>
        /// <param name="Section"> section</param>
        /// <param name="Key"> key</param>
        /// <param name="Value"> value</param>
        public void IniWriteValue(string Section, string Key, string Value)
        {
            // By Win32 rules, a null Value deletes the key and a null Key deletes the whole
            // section.
            WritePrivateProfileString(Section, Key, Value, this.path);
        }

        /// <summary>
        /// Read Data Value From the Ini File
        /// </summary>
        /// <param name="Section">Section name</param>
        /// <param name="Key">Key Name</param>
        /// <returns></returns>
        public string IniReadValue(string Section, string Key)
        {
            var temp = new StringBuilder(255);
            // Values longer than 254 characters are cut to fit the 255-character buffer. A missing
            // section or key gives an empty string.
            GetPrivateProfileString(Section, Key, "", temp, 255, this.path);
            return temp.ToString();
        }

        public void Dispose()
        {
            // This only clears path, so the instance must not be used after Dispose.
            this.path = null;
            System.GC.Collect();
        }
    }
}

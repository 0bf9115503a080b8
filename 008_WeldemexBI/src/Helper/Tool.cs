using System;
using System.Runtime.InteropServices;
using Weldemex.BI.Framework;

namespace Weldemex.BI
{
    public static class Tool
    {
        [DllImport("mpr.dll", CharSet = CharSet.Unicode)]
        private static extern int WNetGetUniversalName(string localPath, int infoLevel, IntPtr buffer, ref int bufferSize);

        /// <summary>
        /// Ścieżka sieciowa (UNC) katalogu na dysku sieciowym; pusta, gdy katalog nie leży na dysku sieciowym.
        /// </summary>
        public static string GetUniversalName(string path)
        {
            int size = 1024;
            IntPtr buffer = Marshal.AllocCoTaskMem(size);
            try
            {
                // UNIVERSAL_NAME_INFO_LEVEL: bufor zaczyna się wskaźnikiem na ścieżkę UNC.
                if (WNetGetUniversalName(path, 1, buffer, ref size) != 0)
                    return "";
                return Marshal.PtrToStringUni(Marshal.ReadIntPtr(buffer));
            }
            catch (Exception ex)
            {
                Log.Error(ex);
                return "";
            }
            finally
            {
                Marshal.FreeCoTaskMem(buffer);
            }
        }
    }
}

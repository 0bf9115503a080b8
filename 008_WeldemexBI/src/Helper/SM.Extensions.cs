/*
 * Static helpers for application startup and per-user settings. StyleHelper registers a custom
 * DevExpress theme so it can later be selected by name. MainData wraps LocalInfo for the current
 * user, the user data folder and the connection string. It also reads a stored report date range
 * from XML files in that folder, falling back to whole-year defaults, checks names against an
 * allowed character set, and builds the user's avatar as a WPF image from a bitmap on disk or a
 * bundled default.
 */
using DevExpress.Xpf.Core;
using Weldemex.BI.Data.Helper;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Weldemex.BI.Helper
{
    public static class StyleHelper
    {
        public static void RegisterTheme()
        {
            // The theme name is only known to DevExpress after RegisterTheme, so this has to run
            // before anything applies the theme by that name.
            DevExpress.Xpf.Core.Theme theme = new DevExpress.Xpf.Core.Theme("Office2016WhiteBI");
            theme.AssemblyName = "DevExpress.Xpf.Themes.Office2016WhiteBI.v20.2";
            Theme.RegisterTheme(theme);
        }
    }

    public static class MainData
    {
        internal static string User()
        {
            string user = LocalInfo.GetUser();
            if (user.Contains('\\'))
            {
                user = user.Substring(user.IndexOf('\\') + 1);
            }
            return user;
        }
        internal static string UserWithDomain()
        {
            return LocalInfo.GetUser();
        }
        /// <summary>
        /// The Excel export origin is fixed at column 1, row 5.
        /// </summary>
        internal static int ExcelStartColumn()
        {
            return 1;
        }
        internal static int ExcelStartRow()
        {
            return 5;
        }
        /// <summary>
        /// Defaults to 1 January of the current year and is replaced by the DateTime serialized in
        /// dataOd.xml when that file reads successfully. A missing or unreadable file is only
        /// logged, and the default is kept.
        /// </summary>
        internal static DateTime DataOd()
        {
            DateTime m = new DateTime(DateTime.Now.Year, 1, 1);
            try
            {
                System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(DateTime));
                System.IO.StreamReader sr = new System.IO.StreamReader(GetUserAppDataPath() + "\\dataOd.xml");
                m = (DateTime)x.Deserialize(sr);
                sr.Close();
            }
            catch (Exception ex)
            {
                Framework.Log.Error(ex);
            }
            return m;
        }
        internal static DateTime DataDo()
        {
            // Same pattern as DataOd but reading dataDo.xml, with a default of 31 December of the
            // current year.
            DateTime m = new DateTime(DateTime.Now.Year, 12, 31);

            try
            {
                System.Xml.Serialization.XmlSerializer x = new System.Xml.Serialization.XmlSerializer(typeof(DateTime));
                System.IO.StreamReader sr = new System.IO.StreamReader(GetUserAppDataPath() + "\\dataDo.xml");
                m = (DateTime)x.Deserialize(sr);
                sr.Close();
            }
            catch (Exception ex)
            {
                Framework.Log.Error(ex);
            }
            return m;
        }
        public static String GetUserAppDataPath()
        {
            return LocalInfo.UserAppDataPath;
        }
        public static String ReturnConnectionString()
        {
            return LocalInfo.ConnStrDBMS;
        }
        public static DateTime ReturnDefaultDate()
        {
            DateTime data = new DateTime(1900, 01, 01);
            return data;
        }
        public static bool CorrectName(String pName)
        {
            bool Success = true;
            // Allows only ASCII letters, digits, space, underscore, @, dot, hyphen and Polish
            // diacritic letters. The empty string matches, and a null name throws from IsMatch.
            System.Text.RegularExpressions.Regex r = new System.Text.RegularExpressions.Regex(@"^[a-zA-Z0-9 _@.\-żźćńółęąśŻŹĆĄŚĘŁÓŃ]*$");
            if (!r.IsMatch(pName) || pName.Contains("[") || pName.Contains("]")
                || pName.Contains("{") || pName.Contains("}"))
                Success = false;
            return Success;
        }
        public static BitmapImage GetUserTile()
        {
            // Falls back to the bundled default_user.bmp when no per-user bitmap exists.
            System.Drawing.Image img = GetUserImage();

            BitmapImage bi;
            if (img != null)
            {
                // The image is saved as PNG into memory and the stream is rewound, because Save
                // leaves the position at the end and BitmapImage reads from the current position.
                var ms3 = new System.IO.MemoryStream();
                img.Save(ms3, System.Drawing.Imaging.ImageFormat.Png);
                ms3.Position = 0;

                bi = new BitmapImage();
                bi.BeginInit();
                bi.StreamSource = ms3;
                bi.EndInit();
            }
            else
                bi = new BitmapImage(new Uri(@"\Resources\Icons\default_user.bmp", UriKind.Relative));

            return bi;
        }
        static System.Drawing.Image GetUserImage()
        {
            // Looks for a file named after Environment.UserName with a .bmp extension in the Temp
            // folder under local application data.
            if (System.IO.File.Exists(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp\" + Environment.UserName + ".bmp"))
            {
                return System.Drawing.Image.FromFile(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Temp\" + Environment.UserName + ".bmp");
            }
            else
            {
                return null;
            }
        }
    }
}

/*
 * Serializable layout for a page header and footer: six text slots, one alignment format per slot,
 * and picture bytes stored by name. ImageFromByteArray turns stored picture bytes into a WPF
 * image.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Weldemex.BI.Data.Model
{
    [Serializable]
    public class HeaderFooter
    {
        public HeaderFooter()
        {
            // All three collections are filled here, so a new instance already has six empty slots
            // and a format for each index.
            pictures = new Dictionary<string, byte[]>();
            header = new string[] { string.Empty, string.Empty, string.Empty, string.Empty, string.Empty, string.Empty };
            // Keys 0 to 5 match the indexes of header: 0 to 2 are top left, center and right, and
            // 3 to 5 are the same at the bottom; FontSize is left at 0 for each.
            headerFormats = new Dictionary<int, EditFormat>()
            {
                {  0, new EditFormat(){horizontal = System.Windows.HorizontalAlignment.Left ,vertical = System.Windows.VerticalAlignment.Top }},
                {  1, new EditFormat(){horizontal = System.Windows.HorizontalAlignment.Center ,vertical = System.Windows.VerticalAlignment.Top }},
                {  2, new EditFormat(){horizontal = System.Windows.HorizontalAlignment.Right ,vertical = System.Windows.VerticalAlignment.Top }},
                {  3, new EditFormat(){horizontal = System.Windows.HorizontalAlignment.Left ,vertical = System.Windows.VerticalAlignment.Bottom }},
                {  4, new EditFormat(){horizontal = System.Windows.HorizontalAlignment.Center ,vertical = System.Windows.VerticalAlignment.Bottom }},
                {  5, new EditFormat(){horizontal = System.Windows.HorizontalAlignment.Right ,vertical = System.Windows.VerticalAlignment.Bottom }}
            };
        }
        /// <summary>
        /// Header text
        /// 0-Left Top
        /// 1-Center Top
        /// 2-Right Top
        /// 3-Left Bottom
        /// 4-Center Bottom
        /// 5-Right Bottom
        /// </summary>
        public string[] header { get; set; }

        /// <summary>
        /// Header format
        /// 0-Left Top
        /// 1-Center Top
        /// 2-Right Top
        /// 3-Left Bottom
        /// 4-Center Bottom
        /// 5-Right Bottom
        /// </summary>
        public Dictionary<int, EditFormat> headerFormats { get; set; }

        /// <summary>
        /// Picture name
        /// array of picture
        /// </summary>
        public Dictionary<string, byte[]> pictures { get; set; }


        /// <summary>
        /// OnLoad makes the decoder read the whole stream during EndInit, so the image stays valid
        /// after the using block disposes the stream; Freeze makes it read-only and usable from
        /// other threads. Null data makes the MemoryStream constructor throw.
        /// </summary>
        public static System.Windows.Media.Imaging.BitmapImage ImageFromByteArray(byte[] data)
        {

            var img = new System.Windows.Media.Imaging.BitmapImage();
            using (MemoryStream stream = new MemoryStream(data))
            {
                img.BeginInit();
                img.StreamSource = stream;
                img.CacheOption = System.Windows.Media.Imaging.BitmapCacheOption.OnLoad;
                img.EndInit();
                img.Freeze();
            }
            return img;

        }

    }
    [Serializable]
    public class EditFormat
    {
        /// <summary>
        /// Property names are lowercase as they stand; renaming them changes the field names that
        /// serialization writes.
        /// </summary>
        public System.Windows.HorizontalAlignment horizontal { get; set; }
        public System.Windows.VerticalAlignment vertical { get; set; }
        public double FontSize { get; set; }
    }
}

/*
 * Archived snapshot of a DataSource. The copying constructor records the source's modification
 * author, its id and the current local time, and stores the source's Data in deflate-compressed
 * form. Compress and Decompress are private helpers that run DeflateStream over memory streams.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.IO;
using System.IO.Compression;

namespace Weldemex.BI.Data.Model
{
    public class DataSourceArchive
    {
        public DataSourceArchive()
        { }

        public DataSourceArchive(DataSource dataSource)
        {
            this.AuthorId = dataSource.ModificationAuthorId;
            // dataSource.Data must not be null, because Compress reads data.Length.
            this.Data = Compress(dataSource.Data);
            this.DataSourceId = dataSource.Id;
            this.Date = DateTime.Now;
        }

        private byte[] Compress(byte[] data)
        {
            using (var output = new MemoryStream())
            {
                using(var dstream = new DeflateStream(output, CompressionLevel.Optimal))
                {
                    dstream.Write(data, 0, data.Length);
                }
                // The DeflateStream is disposed before ToArray, which flushes its final block into
                // output; reading earlier would give truncated bytes.
                return output.ToArray();
            }
        }

        private byte[] Decompress(byte[] data)
        {
            using (var input = new MemoryStream(data))
            {
                using (var output = new MemoryStream())
                {
                    using (DeflateStream dstream = new DeflateStream(input, CompressionMode.Decompress))
                    {
                        // Inflates every byte of the input. The input must be raw deflate data, as
                        // Compress produces, with no zlib or gzip header.
                        dstream.CopyTo(output);
                    }
                    return output.ToArray();
                }
            }
        }

        [Key]
        public int Id { get; set; }
        public int DataSourceId { get; set; }
        public DataSource DataSource { get; set; }
        public byte[] Data { get; set; }
        public string AuthorId { get; set; }
        public DateTime Date { get; set; }
    }
}

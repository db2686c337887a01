using System.IO;
using System.IO.Compression;

namespace GalraNo.iFX.Core
{
    public static class Compression
    {
        /// <summary>
        /// Returns the deflate-compressed bytes of the file at the given path.
        /// </summary>
        public static byte[] Deflate(string path)
        {
            using (var output = new MemoryStream())
            {
                using (var input = File.OpenRead(path))
                using (var deflate = new DeflateStream(output, CompressionMode.Compress))
                {
                    input.CopyTo(deflate);
                }

                return output.ToArray();
            }
        }
    }
}

using System;
using System.Drawing;
using System.IO;

namespace RevitUtils
{
    /// <summary>
    /// 缩略图生成器，从族文件内嵌的 PNG 预览图生成指定大小的缩略图。
    /// </summary>
    public class ThumbnailCreator : IDisposable
    {
        /// <summary>
        /// The eight bytes every PNG image starts with.
        /// </summary>
        private static readonly byte[] PngSignature = { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A };

        private readonly int width;
        private readonly int height;

        /// <summary>
        /// The last thumbnail returned; it is kept and disposed with this creator.
        /// </summary>
        private Bitmap thumbnail;

        public ThumbnailCreator(int width, int height)
        {
            this.width = width;
            this.height = height;
        }

        /// <summary>
        /// 获取族文件的缩略图
        /// </summary>
        /// <param name="file">族文件。</param>
        /// <returns>缩放到指定大小的预览图；文件中没有 PNG 预览图时抛出异常。</returns>
        public Image GetThumbNail(string file)
        {
            byte[] bytes = File.ReadAllBytes(file);
            int start = IndexOf(bytes, PngSignature);
            if (start < 0)
            {
                throw new InvalidDataException("No PNG preview in " + file);
            }
            // The decoder reads up to the image's end chunk, so the bytes after it do no harm.
            using (MemoryStream stream = new MemoryStream(bytes, start, bytes.Length - start))
            using (Image preview = Image.FromStream(stream))
            {
                Dispose();
                thumbnail = new Bitmap(preview, width, height);
            }
            return thumbnail;
        }

        private static int IndexOf(byte[] bytes, byte[] pattern)
        {
            for (int i = 0; i + pattern.Length <= bytes.Length; i++)
            {
                int n = 0;
                while (n < pattern.Length && bytes[i + n] == pattern[n])
                {
                    n++;
                }
                if (n == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Dispose()
        {
            if (thumbnail != null)
            {
                thumbnail.Dispose();
                thumbnail = null;
            }
        }
    }
}

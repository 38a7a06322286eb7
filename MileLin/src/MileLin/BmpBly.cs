/*
 * Holds one image, taken from a file path, a Bitmap or a memory stream, and uploads it to OpenGL
 * as a 2D texture whose id is kept in address. The isEqual overloads let callers find an image
 * already held, by file name or by identical stream bytes, before loading another.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using OpenTK.Graphics.OpenGL;

namespace MileLin
{
    public class BmpBly
    {
        internal System.Drawing.Bitmap thumb;
        internal System.IO.MemoryStream streamData;
        /// <summary>
        /// OpenGL texture id, set by LoadTexture; it is 0 before any upload.
        /// </summary>
        public uint address;
        public String filename = "";

        public BmpBly(String nomefile)
        {
            filename = nomefile;
            thumb = new System.Drawing.Bitmap(nomefile);
        }
        public BmpBly(Bitmap thumb_)
        {
            thumb = thumb_;
        }
        public BmpBly(MemoryStream streamData_)
        {
            streamData = streamData_;
            thumb = new System.Drawing.Bitmap(streamData);
        }
        /// <summary>
        /// Case-insensitive name match; an empty argument never matches, and instances made from a
        /// Bitmap or a stream have an empty filename.
        /// </summary>
        internal bool isEqual(String nomefile)
        {
            return (nomefile.Length > 0 && filename.ToLower() == nomefile.ToLower());
        }
        /// <summary>
        /// Compares the whole streams byte for byte; false when this image was not made from a
        /// stream.
        /// </summary>
        internal bool isEqual(MemoryStream streamData_) {
            return (streamData !=null && streamData.ToArray().SequenceEqual(streamData_.ToArray()));
        }
        /// <summary>
        /// File name without folder or extension, in upper case; empty for images not loaded from a
        /// file.
        /// </summary>
        public string TextureName { get { return Path.GetFileNameWithoutExtension(filename).ToUpper(); } }

        /// <summary>
        /// Uploads the image as an OpenGL texture and returns its width/height ratio.
        /// </summary>
        /// <returns></returns>
        public double LoadTexture(bool forcenotcompression)
        {                                                             
            // Prefers the held bitmap, then a new one from the stream, then the file; the later
            // branches run only when thumb is null.
            Bitmap bitmap;
            if (thumb != null)
                bitmap = thumb;
            else if (streamData != null)
                bitmap = new System.Drawing.Bitmap(streamData);
            else
            {
                bitmap = new System.Drawing.Bitmap(filename);
                Macro.g_f_f(bitmap.Width + "     " + bitmap.Height);
            }
            address = 0;
            double ratio=1;

            GL.GenTextures(1, out address);
            GL.BindTexture(TextureTarget.Texture2D, address);
            
            System.Drawing.Imaging.BitmapData data;            // Load the image
            Rectangle rect = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
            // Locked as 32-bit ARGB, whose bytes lie in memory as B, G, R, A; that is why the
            // source format below is Bgra.
            data = bitmap.LockBits(rect, System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            // Asks for a compressed internal format only when the driver lists
            // GL_ARB_texture_compression and the caller did not force compression off.
            if (Array.IndexOf(RenderC.GLSupportedExtensions, "GL_ARB_texture_compression") >= 0 && !forcenotcompression)
                GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.CompressedRgba, data.Width, data.Height, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);
            else
                GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, data.Width, data.Height, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, data.Scan0);
            int[] i = new int[1];
            GL.GetTexParameter(TextureTarget.Texture2D, GetTextureParameter.TextureMaxLevel, i);
            // Linear filters with no mipmaps; the texture is still bound when the method returns.
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)TextureMagFilter.Linear);
            GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)TextureMinFilter.Linear);
            // Width over height; 800 by 600 gives 1.333.
            ratio = (double)bitmap.Width / bitmap.Height;   // Return value
            bitmap.UnlockBits(data);
            data = null;
            bitmap = null;
            i = null;
            return ratio;
        }
    }
}

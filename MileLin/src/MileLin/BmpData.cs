/*
 * Loads an image from a file path or from an in-memory stream into a new OpenGL 2D texture and
 * stores the texture name in address. The isEqual overloads let a caller match a source against an
 * existing instance, either by case-insensitive file name or by stream bytes. LoadTexture needs a
 * current GL context, and it reports the image's width-to-height ratio through its out parameter.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;


using OpenTK;
using OpenTK.Graphics.OpenGL;

namespace MileLin
{
        internal class BmpData
        {
            internal MemoryStream streamData = null;
            internal string filename = "";
            public uint address;

            

            internal BmpData(string nomefile)
            {
                filename = nomefile;
            }

            internal BmpData(MemoryStream streamData_)
            {
                streamData = streamData_;
            }

            internal bool isEqual(string nomefile)
            {
                // An empty argument never matches, so an instance built from a stream, whose
                // filename is empty, cannot match by name.
                return ((nomefile.Length > 0) && (filename.ToLower() == nomefile.ToLower()));
            }

            internal bool isEqual(MemoryStream streamData_)
            {
                // Compares the full byte contents, so two distinct streams that hold identical
                // bytes count as equal.
                return ((streamData != null) && streamData.ToArray().SequenceEqual(streamData_.ToArray()));            
            }

            internal bool LoadTexture(out float correzione, bool forcenotcompression)
            {

                Bitmap bitmap;
                if (streamData != null)
                {
                    bitmap = new Bitmap(streamData);
                }
                else
                {
                    bitmap = new Bitmap(filename);
                }

                address = 0;
                correzione = 1;
                GL.GenTextures(1, out address);
                GL.BindTexture(TextureTarget.Texture2D, address);

                BitmapData bmpData;
                Rectangle bmpRectangle = new Rectangle(0, 0, bitmap.Width, bitmap.Height);
                // Locking as Format32bppArgb gives 4 bytes per pixel, laid out B,G,R,A in memory,
                // which matches the Bgra/UnsignedByte upload below.
                bmpData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), System.Drawing.Imaging.ImageLockMode.ReadOnly, System.Drawing.Imaging.PixelFormat.Format32bppArgb);

                // A compressed internal format is requested only when the extension appears in the
                // supported list and the caller has not forced compression off.
                if (Array.IndexOf(RenderC.GLSupportedExtensions, "GL_ARB_texture_compression") >= 0 && (!forcenotcompression))
                {
                    GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.CompressedRgba, bmpData.Width, bmpData.Height, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, bmpData.Scan0);
                }
                else
                {
                    GL.TexImage2D(TextureTarget.Texture2D, 0, PixelInternalFormat.Rgba, bmpData.Width, bmpData.Height, 0, OpenTK.Graphics.OpenGL.PixelFormat.Bgra, PixelType.UnsignedByte, bmpData.Scan0);
                }
                int[] size = new int[1];
                GL.GetTexParameter(TextureTarget.Texture2D, GetTextureParameter.TextureMaxLevel, size);
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMagFilter, (int)(TextureMagFilter.Linear));
                GL.TexParameter(TextureTarget.Texture2D, TextureParameterName.TextureMinFilter, (int)(TextureMinFilter.Linear));

                // For example, a 512x256 image gives 2.0.
                correzione = (float)bitmap.Width / bitmap.Height;

                // Unlocking must come after the upload, because TexImage2D reads the pixels
                // through bmpData.Scan0.
                bitmap.UnlockBits(bmpData);
                bitmap.Dispose();

                bmpData = null;
                bitmap = null;



                size = null;
                return true;
            }

        
        }
}

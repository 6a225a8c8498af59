/*
 * Encodes a Texture2D into an in-memory TGA file, either raw or run-length encoded. EncodeToTGA
 * picks 3 or 4 bytes per pixel from the texture format and writes the 18-byte header. It then
 * streams the GetPixels32 pixels in array order and ends with two zero offsets and the fixed
 * footer bytes. The private Equals compares all four channels, so in RLE mode two pixels join a
 * run only when alpha also matches, even when alpha is not written.
 */
using System;
using System.IO;
using UnityEngine;

namespace AmplifyImpostors
{
	public static class Texture2DEx
	{
		private static readonly byte[] Footer =
{
0x54, 0x52, 0x55, 0x45, 0x56, 0x49, 0x53, 0x49, 0x4F,
0x4E, 0x2D, 0x58, 0x46, 0x49, 0x4C, 0x45, 0x2E, 0x0
};
		/// <summary>
		/// Return the pixels of a texture encoded in the TGA format
		/// </summary>
		public static byte[] EncodeToTGA(this Texture2D tex,Compression compression = Compression.RLE)
		{
			// Only ARGB32 and RGBA32 keep alpha; every other format, including compressed ones, is
			// written as 3-byte RGB taken from the Color32 values.
			var pixelSize = tex.format == TextureFormat.ARGB32 || tex.format == TextureFormat.RGBA32 ? 4 : 3;

			// The capacity is only a starting size; the stream grows if RLE packet headers or the
			// footer push past it.
			using (var buf = new MemoryStream( 18 
				+ tex.width * tex.height * pixelSize)) // maximum size: 18-byte header plus uncompressed pixel data
			{
				using (var tgaFile = new BinaryWriter(buf))
				{
					// write the header data
					tgaFile.Write((byte)0); // IDLength
					tgaFile.Write((byte)0); // ColorMapType

					// Type ( 2 
					// (uncompressed true-color image)  or 
					// 10 (Run-length encoded true-color image) ) 
					tgaFile.Write((byte)(compression == Compression.None ? 2 : 10));

					tgaFile.Write((short)0); // FirstEntryIndex
					tgaFile.Write((short)0); // ColorMapLength
					tgaFile.Write((byte)0); // ColorMapEntrySize
					tgaFile.Write((short)0); // OriginX
					tgaFile.Write((short)0); // OriginY
					tgaFile.Write((short)tex.width);// Width
					tgaFile.Write((short)tex.height); // Height
					tgaFile.Write((byte)(pixelSize * 8)); // bits per pixel bits per channel * pixel size
					tgaFile.Write((byte)8); // legacy ImageDescriptor, TARGA 2's attributes type field
											// bits  8 = targa 2
					var pixels = tex.GetPixels32();

					if (compression == Compression.None)
					{
						for (var i = 0; i < pixels.Length; ++i)
						{
							var data = pixels[i];
							tgaFile.Write(data.b);
							tgaFile.Write(data.g);
							tgaFile.Write(data.r);

							if (pixelSize == 4)
								tgaFile.Write(data.a);
						}
					}
					else
					{
						var count = 0;
                        
						// max 128 pixels; from a different line can't join the batch
						// Loop over every pixel of the image
						for (var i = 0; i < pixels.Length; i = count)
						{
							var firstPixel = pixels[i];

							// A packet is a run when the next pixel equals this one; the last
							// pixel of the image always starts a one-pixel raw packet.
							var isRLE = i != pixels.Length - 1 && Equals(pixels[i], pixels[i+1]);              


							// This prevents the case where the packet 
							// count might go beyond 128, due to us not bounding the packet size to the end of the row.
							// Single-packet image data cannot be spread across rows.
							var linemax = (i / tex.width + 1) * tex.width;

							// linemax is the index just past the current row: with width 100 and i
							// = 250, linemax = 300, so chunkSize = min(378, length, 300) = 300 and
							// no packet crosses the row end; the 128 cap keeps packetSize - 1
							// inside the 7-bit count field.
							var chunkSize = Mathf.Min(i + 128, pixels.Length, linemax);


							count = i + 1;

							// Search until a different packet compression type is found
							while (count < chunkSize)
							{
								// The loop stops at the first neighbouring pair whose equality
								// differs from the packet's kind. For C C C D a run starts, the
								// C/D pair breaks it, and count = 3 gives a run of three; for A B
								// C C C a raw packet A B C is written, then a run of two C.
								var equal = Equals(pixels[count - 1], pixels[count]);

								if ((!isRLE && equal) || (isRLE && !equal))
									break;

								++count;
								// Max of 128 packet size
								}

							var packetSize = count - i;

							if (isRLE)
							{
								// Writing Packet as RLE (Run-length encoding)
								tgaFile.Write((byte) (packetSize - 1 | 0x80)); // [ 0x80 = 128

								tgaFile.Write(firstPixel.b);
								tgaFile.Write(firstPixel.g);
								tgaFile.Write(firstPixel.r);

								if (pixelSize == 4)
									tgaFile.Write(firstPixel.a);
							}
							else
							{
								// Writing packet as RAW
								tgaFile.Write((byte) (packetSize - 1));

								// A raw packet's header byte (0 to 127) is followed by every one
								// of its pixels, written literally.
								for (var p = i; p < count; ++p)
								{
									var data = pixels[p];
									tgaFile.Write(data.b);
									tgaFile.Write(data.g);
									tgaFile.Write(data.r);

									if (pixelSize == 4)
										tgaFile.Write(data.a);
								}  
							}
						}
					}
					//Write the footer
					tgaFile.Write(0); // extension area offset, TARGA 2's extension area
					// Each Write(0) passes an int and so writes four zero bytes, giving the two
					// 32-bit offsets, where zero means there is no extension area or developer
					// directory.
					tgaFile.Write(0); // developer directory offset
					tgaFile.Write(Footer);
				}
				// ToArray copies only the bytes actually written, not the unused part of the
				// preallocated capacity.
				return buf.ToArray();
			}
		}
        /// <summary>
        /// For two Color32 arguments this static overload is chosen over object.Equals, so every
        /// comparison in the class is channel by channel.
        /// </summary>
        private static bool Equals(UnityEngine.Color32 first ,UnityEngine.Color32 second)
        {
            return first.r == second.r 
                && first.g == second.g
                && first.b == second.b
                && first.a == second.a;
        }
		/// <summary>
		/// TGAEncoder to use RLE compression to reduce the file size.
		/// </summary>
		public enum Compression
		{
			/// <summary>
			/// None writes TGA image type 2 and RLE writes type 10.
			/// </summary>
			None,
			RLE
		}
	}
}

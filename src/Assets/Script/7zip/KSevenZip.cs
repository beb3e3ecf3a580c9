/*
 * Converts byte arrays to and from a single LZMA buffer. sCompress writes the encoder's property
 * bytes, then an 8-byte little-endian uncompressed size, then the compressed stream. sDecompress
 * reads that header in the same order and decodes the rest. The static settings below are read on
 * every sCompress call. Decompression does not use them; it takes its settings from the header.
 */
using System;
using System.IO;

using SevenZip.Compression.LZMA;
using SevenZip;
using UnityEngine;


namespace SevenZip
{
    class KSevenZip
    {
        /// <summary>
        /// These encoder settings are process-wide statics, so a change affects every later
        /// sCompress call. The propIDs and properties arrays in sCompress must stay in matching
        /// order.
        /// </summary>
        public static int		algorithm = 2;
        public static int		dictionarysize = 1 << 20;
		public static int		fb = 5;
        public static string	mf = "bt4";
        public static int		lc = 3;
		public static int		lp = 0;
        public static int		pb = 2;
        public static bool      eos = false;

        /// <summary>
        /// 压缩 
        /// </summary>
        /// <param name="data">要压缩的数据流</param>
        /// <returns>返回压缩过的数据</returns>
        public static byte[] sCompress( byte[] data ) {
			CoderPropID[] propIDs =  {
				CoderPropID.DictionarySize,
				CoderPropID.PosStateBits,
				CoderPropID.LitContextBits,
				CoderPropID.LitPosBits,
				CoderPropID.Algorithm,
				CoderPropID.NumFastBytes,
				CoderPropID.MatchFinder,
				CoderPropID.EndMarker
				};

			object[] properties = {
				dictionarysize,
				pb,
				lc,
				lp,
				algorithm,
				fb,
				mf,
				eos
			};

            Encoder encoder = new Encoder();
			encoder.SetCoderProperties(propIDs, properties);
            
            MemoryStream memStream = new MemoryStream( data.Length );
            encoder.WriteCoderProperties(memStream);

            // When eos is set, the size is written as -1 (every byte 0xFF) and the decoder relies
            // on an end marker. Otherwise the exact input length is stored, low byte first.
            long fileSize = eos ? -1 : data.Length;
            for (int i = 0; i < 8; i++) {
                memStream.WriteByte( (Byte)( (fileSize) >> (8 * i)) );
            }

			MemoryStream inStream = new MemoryStream( data );
			encoder.Code( inStream, memStream, -1, -1, null );

            byte[] outBytes = new byte[memStream.Length];
            // GetBuffer returns the whole backing array, which can be longer than the data
            // written, so only Length bytes are copied out.
            System.Array.Copy(memStream.GetBuffer(), outBytes, memStream.Length);
            return outBytes;
		}
		
		/// <summary>
		/// 解压缩
		/// </summary>
        public static byte[] sDecompress( byte[] data ) {
			MemoryStream newInStream = new MemoryStream( data );

			byte[] properties2 = new byte[5];
			// The decoder's property block is 5 bytes, matching what WriteCoderProperties emitted
			// in sCompress.
			if (newInStream.Read(properties2, 0, 5) != 5)
				throw (new System.Exception("input .lzma is too short"));
			Decoder decoder = new Decoder();
			decoder.SetDecoderProperties(properties2);

			long outSize = 0;
            for (int i = 0; i < 8; i++)
			{
				int v = newInStream.ReadByte();
				if (v < 0)
					throw (new System.Exception("Can't Read 1"));
                // Rebuilds the size low byte first. Since 8 * i is at most 56, the mask leaves the
                // shift amount unchanged.
                outSize |= ((long)(byte)v) << (8 * i & 0x3f);
			}

			// -1 means the length is unknown and an end marker ends the stream. Any lower value is
			// rejected.
			if (outSize < -1)
				throw (new System.Exception("input .lzma has invalid size"));

			// This only sets the starting capacity, clamped to between 0 and the input length; the
			// stream still grows as output is written.
			MemoryStream newOutStream = new MemoryStream( (int)Math.Min( Math.Max( outSize, 0 ), data.Length ) );

			// Everything after the 13 header bytes is passed to the decoder as compressed data.
			long compressedSize = newInStream.Length - newInStream.Position;
            decoder.Code(newInStream, newOutStream, compressedSize, outSize, null);

            byte[] outBytes = new byte[newOutStream.Length];
            System.Array.Copy(newOutStream.GetBuffer(), outBytes, newOutStream.Length);
            return outBytes;
		}
    }
};

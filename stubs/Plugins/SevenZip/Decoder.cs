// Stands in for the LZMA SDK's SevenZip.Compression.LZMA.Decoder; the LZMA work is SharpCompress's.
using System.IO;

namespace SevenZip.Compression.LZMA
{
    public class Decoder
    {
        readonly SharpCompress.Compressors.LZMA.Decoder mDecoder = new SharpCompress.Compressors.LZMA.Decoder();

        public void SetDecoderProperties(byte[] properties)
        {
            mDecoder.SetDecoderProperties(properties);
        }

        // outSize -1: the stream ends with its end marker.
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            if (outSize == 0) return;
            mDecoder.Code(inStream, outStream, inSize, outSize, null);
        }
    }
}

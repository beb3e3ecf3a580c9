// Stands in for the LZMA SDK's SevenZip.Compression.LZMA.Encoder; the LZMA work is SharpCompress's.
using System;
using System.IO;
using SharpCompress.Compressors.LZMA;

namespace SevenZip.Compression.LZMA
{
    public class Encoder
    {
        int mDictionarySize = 1 << 22;
        int mNumFastBytes = 32;
        bool mEndMarker;

        // SharpCompress fixes lc=3, lp=0, pb=2 and the bt4 match finder; other values are refused.
        public void SetCoderProperties(CoderPropID[] propIDs, object[] properties)
        {
            for (int i = 0; i < propIDs.Length; i++)
            {
                object value = properties[i];
                // An ID with no case here is skipped, where the LZMA SDK throws
                // InvalidParamException; a refused value throws ArgumentException instead of that
                // exception.
                switch (propIDs[i])
                {
                    case CoderPropID.DictionarySize: mDictionarySize = (int)value; break;
                    case CoderPropID.NumFastBytes: mNumFastBytes = (int)value; break;
                    case CoderPropID.EndMarker: mEndMarker = (bool)value; break;
                    case CoderPropID.PosStateBits: Require(propIDs[i], (int)value == 2); break;
                    case CoderPropID.LitContextBits: Require(propIDs[i], (int)value == 3); break;
                    case CoderPropID.LitPosBits: Require(propIDs[i], (int)value == 0); break;
                    case CoderPropID.MatchFinder: Require(propIDs[i], string.Equals((string)value, "bt4", StringComparison.OrdinalIgnoreCase)); break;
                    case CoderPropID.Algorithm: break;
                }
            }
        }

        static void Require(CoderPropID id, bool supported)
        {
            if (!supported) throw new ArgumentException("LZMA: unsupported value for " + id);
        }

        LzmaEncoderProperties Properties()
        {
            return new LzmaEncoderProperties(mEndMarker, mDictionarySize, mNumFastBytes);
        }

        // The 5 property bytes (lc/lp/pb, dictionary size) that the decoder reads first.
        public void WriteCoderProperties(Stream outStream)
        {
            using (LzmaStream probe = LzmaStream.Create(Properties(), false, new MemoryStream()))
            {
                byte[] props = probe.Properties;
                outStream.Write(props, 0, props.Length);
            }
        }

        /// <summary>
        /// inSize, outSize and progress go unused here; the LZMA SDK reports progress through
        /// progress.SetProgress while it codes.
        /// </summary>
        public void Code(Stream inStream, Stream outStream, long inSize, long outSize, ICodeProgress progress)
        {
            using (LzmaStream lzma = LzmaStream.Create(Properties(), false, new KeepOpenStream(outStream)))
            {
                inStream.CopyTo(lzma);
            }
        }

        // Lets the LZMA stream finish without closing the caller's stream.
        sealed class KeepOpenStream : Stream
        {
            readonly Stream mInner;

            public KeepOpenStream(Stream inner) { mInner = inner; }

            public override bool CanRead { get { return false; } }
            public override bool CanSeek { get { return false; } }
            public override bool CanWrite { get { return true; } }
            public override long Length { get { return mInner.Length; } }
            public override long Position { get { return mInner.Position; } set { throw new NotSupportedException(); } }
            public override void Flush() { mInner.Flush(); }
            public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
            public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
            public override void SetLength(long value) { throw new NotSupportedException(); }
            public override void Write(byte[] buffer, int offset, int count) { mInner.Write(buffer, offset, count); }
        }
    }
}

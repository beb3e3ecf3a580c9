// The packed form of the action data when the client's KDebug.USE_ZIP_COMPRESS is on (XSDataUtil / KSevenZip):
// request `d` = MD5 hex digits 0-15 + base64(LZMA) + MD5 hex digits 16-31 (MD5 of the LZMA bytes); answer = base64(LZMA).
// LZMA bytes = 5 property bytes, the unpacked size in 8 bytes (little-endian), the coded data. The coder is SharpCompress's.
using System;
using System.IO;
using System.Text;
using SharpCompress.Compressors.LZMA;

namespace GameServer
{
    public static class ZipData
    {
        public static string Unpack(string d)
        {
            d = d.Trim();
            if (d.Length < 32) throw new ActionFailed(ErrCode.FAILED, "请求数据格式错误");
            byte[] lzma;
            try { lzma = Convert.FromBase64String(d.Substring(16, d.Length - 32)); }
            catch (FormatException) { throw new ActionFailed(ErrCode.FAILED, "请求数据格式错误"); }
            string md5 = ResourceStore.Md5(lzma);
            if (!string.Equals(d.Substring(0, 16) + d.Substring(d.Length - 16), md5, StringComparison.OrdinalIgnoreCase))
                throw new ActionFailed(ErrCode.FAILED, "请求数据校验错误");
            if (lzma.Length < 13) throw new ActionFailed(ErrCode.FAILED, "请求数据格式错误");
            long size = BitConverter.ToInt64(lzma, 5);
            var props = new byte[5];
            Array.Copy(lzma, props, 5);
            var decoder = new SharpCompress.Compressors.LZMA.Decoder();
            decoder.SetDecoderProperties(props);
            using var coded = new MemoryStream(lzma, 13, lzma.Length - 13);
            using var plain = new MemoryStream();
            if (size > 0) decoder.Code(coded, plain, lzma.Length - 13, size, null);
            return Encoding.UTF8.GetString(plain.ToArray());
        }

        public static string Pack(string json)
        {
            byte[] data = Encoding.UTF8.GetBytes(json);
            using var outStream = new MemoryStream();
            using (var lz = LzmaStream.Create(new LzmaEncoderProperties(false, 1 << 20, 5), false, new KeepOpen(outStream)))
            {
                outStream.Write(lz.Properties, 0, lz.Properties.Length);
                outStream.Write(BitConverter.GetBytes((long)data.Length), 0, 8);
                lz.Write(data, 0, data.Length);
            }
            return Convert.ToBase64String(outStream.ToArray());
        }

        sealed class KeepOpen : Stream
        {
            readonly Stream mInner;
            public KeepOpen(Stream inner) { mInner = inner; }
            public override bool CanRead => false;
            public override bool CanSeek => false;
            public override bool CanWrite => true;
            public override long Length => mInner.Length;
            public override long Position { get => mInner.Position; set => throw new NotSupportedException(); }
            public override void Flush() => mInner.Flush();
            public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();
            public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
            public override void SetLength(long value) => throw new NotSupportedException();
            public override void Write(byte[] buffer, int offset, int count) => mInner.Write(buffer, offset, count);
        }
    }
}

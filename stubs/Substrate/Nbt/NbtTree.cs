// Stand-in for the Substrate Minecraft map library: only the members this launcher uses.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Substrate.Nbt
{
    /// <summary>An NBT document: one named root compound.</summary>
    public class NbtTree
    {
        // Nesting deeper than this is rejected, so a crafted file cannot overflow the stack.
        private const int MaxDepth = 512;

        private Stream _stream;

        public NbtTree()
        {
            Root = new TagNodeCompound();
        }

        public TagNodeCompound Root { get; private set; }

        /// <summary>
        /// Reads an uncompressed, big-endian NBT document. The stream is not closed. Throws
        /// InvalidDataException or EndOfStreamException on malformed data.
        /// </summary>
        public void ReadFrom(Stream stream)
        {
            _stream = stream;
            try
            {
                if ((TagType)ReadByte() != TagType.Compound)
                {
                    throw new InvalidDataException("The root tag is not a compound.");
                }
                ReadString(); // The root name is usually empty and is not kept.
                Root = (TagNodeCompound)ReadPayload(TagType.Compound, 0);
            }
            finally
            {
                _stream = null;
            }
        }

        private TagNode ReadPayload(TagType type, int depth)
        {
            if (depth > MaxDepth)
            {
                throw new InvalidDataException("NBT nesting is too deep.");
            }

            switch (type)
            {
                case TagType.Byte:
                    return new TagNodeOther(type, (sbyte)ReadByte());
                case TagType.Short:
                    return new TagNodeOther(type, (short)ReadBigEndian(2));
                case TagType.Int:
                    return new TagNodeInt((int)ReadBigEndian(4));
                case TagType.Long:
                    return new TagNodeLong(ReadBigEndian(8));
                case TagType.Float:
                    return new TagNodeOther(type, BitConverter.ToSingle(BitConverter.GetBytes((int)ReadBigEndian(4)), 0));
                case TagType.Double:
                    return new TagNodeOther(type, BitConverter.Int64BitsToDouble(ReadBigEndian(8)));
                case TagType.ByteArray:
                    return new TagNodeOther(type, ReadBytes(ReadLength(1)));
                case TagType.String:
                    return new TagNodeString(ReadString());
                case TagType.List:
                    return new TagNodeOther(type, ReadList(depth));
                case TagType.Compound:
                    return ReadCompound(depth);
                case TagType.IntArray:
                    int[] ints = new int[ReadLength(4)];
                    for (int i = 0; i < ints.Length; i++)
                    {
                        ints[i] = (int)ReadBigEndian(4);
                    }
                    return new TagNodeOther(type, ints);
                case TagType.LongArray:
                    long[] longs = new long[ReadLength(8)];
                    for (int i = 0; i < longs.Length; i++)
                    {
                        longs[i] = ReadBigEndian(8);
                    }
                    return new TagNodeOther(type, longs);
                default:
                    throw new InvalidDataException("Unknown tag type " + (int)type + ".");
            }
        }

        private TagNodeCompound ReadCompound(int depth)
        {
            TagNodeCompound compound = new TagNodeCompound();
            while (true)
            {
                TagType type = (TagType)ReadByte();
                if (type == TagType.End)
                {
                    return compound;
                }
                string name = ReadString();
                compound.Add(name, ReadPayload(type, depth + 1));
            }
        }

        private List<TagNode> ReadList(int depth)
        {
            TagType type = (TagType)ReadByte();
            // Every element but End takes at least one byte.
            int count = ReadLength(1);
            if (type == TagType.End && count > 0)
            {
                throw new InvalidDataException("A list of End tags must be empty.");
            }

            List<TagNode> items = new List<TagNode>();
            for (int i = 0; i < count; i++)
            {
                items.Add(ReadPayload(type, depth + 1));
            }
            return items;
        }

        /// <summary>
        /// Reads a signed 32-bit element count. On a seekable stream a count that cannot fit in
        /// the remaining bytes is rejected before anything is allocated.
        /// </summary>
        private int ReadLength(int minElementSize)
        {
            int count = (int)ReadBigEndian(4);
            if (count < 0
                || (_stream.CanSeek && (long)count * minElementSize > _stream.Length - _stream.Position))
            {
                throw new InvalidDataException("Bad NBT length " + count + ".");
            }
            return count;
        }

        private int ReadByte()
        {
            int value = _stream.ReadByte();
            if (value < 0)
            {
                throw new EndOfStreamException();
            }
            return value;
        }

        private long ReadBigEndian(int size)
        {
            long value = 0;
            for (int i = 0; i < size; i++)
            {
                value = (value << 8) | (uint)ReadByte();
            }
            return value;
        }

        private byte[] ReadBytes(int count)
        {
            byte[] buffer = new byte[count];
            int done = 0;
            while (done < count)
            {
                int read = _stream.Read(buffer, done, count - done);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                done += read;
            }
            return buffer;
        }

        /// <summary>
        /// Reads an unsigned 16-bit byte count and then that many bytes of modified UTF-8: NUL is
        /// written as C0 80 and characters outside the BMP as two 3-byte surrogates. Plain 4-byte
        /// UTF-8 sequences are accepted too. Malformed bytes become U+FFFD.
        /// </summary>
        private string ReadString()
        {
            byte[] bytes = ReadBytes((int)ReadBigEndian(2));
            StringBuilder text = new StringBuilder(bytes.Length);
            int i = 0;
            while (i < bytes.Length)
            {
                int b = bytes[i];
                int extra;
                int code;
                if (b < 0x80)
                {
                    extra = 0;
                    code = b;
                }
                else if ((b & 0xE0) == 0xC0)
                {
                    extra = 1;
                    code = b & 0x1F;
                }
                else if ((b & 0xF0) == 0xE0)
                {
                    extra = 2;
                    code = b & 0x0F;
                }
                else if ((b & 0xF8) == 0xF0)
                {
                    extra = 3;
                    code = b & 0x07;
                }
                else
                {
                    text.Append('\uFFFD');
                    i++;
                    continue;
                }

                int j = 1;
                while (j <= extra && i + j < bytes.Length && (bytes[i + j] & 0xC0) == 0x80)
                {
                    code = (code << 6) | (bytes[i + j] & 0x3F);
                    j++;
                }
                i += j;
                if (j <= extra || code > 0x10FFFF)
                {
                    text.Append('\uFFFD');
                }
                else if (code > 0xFFFF)
                {
                    text.Append(char.ConvertFromUtf32(code));
                }
                else
                {
                    text.Append((char)code);
                }
            }
            return text.ToString();
        }
    }
}

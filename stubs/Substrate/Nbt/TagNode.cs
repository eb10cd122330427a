// Stand-in for the Substrate Minecraft map library: only the members this launcher uses.

using System;
using System.Collections;
using System.Collections.Generic;

namespace Substrate.Nbt
{
    /// <summary>NBT tag ids, numbered as in the file format.</summary>
    public enum TagType
    {
        End = 0,
        Byte = 1,
        Short = 2,
        Int = 3,
        Long = 4,
        Float = 5,
        Double = 6,
        ByteArray = 7,
        String = 8,
        List = 9,
        Compound = 10,
        IntArray = 11,
        LongArray = 12,
    }

    /// <summary>
    /// A parsed tag. The ToTag methods return the node as the asked type and throw
    /// InvalidCastException when the tag holds another type.
    /// </summary>
    public abstract class TagNode
    {
        public virtual TagNodeInt ToTagInt()
        {
            throw new InvalidCastException();
        }

        public virtual TagNodeLong ToTagLong()
        {
            throw new InvalidCastException();
        }

        public virtual TagNodeString ToTagString()
        {
            throw new InvalidCastException();
        }
    }

    public sealed class TagNodeInt : TagNode
    {
        private readonly int _value;

        internal TagNodeInt(int value)
        {
            _value = value;
        }

        public override TagNodeInt ToTagInt()
        {
            return this;
        }

        public static implicit operator int(TagNodeInt node)
        {
            return node._value;
        }
    }

    public sealed class TagNodeLong : TagNode
    {
        private readonly long _value;

        internal TagNodeLong(long value)
        {
            _value = value;
        }

        public override TagNodeLong ToTagLong()
        {
            return this;
        }

        public static implicit operator long(TagNodeLong node)
        {
            return node._value;
        }
    }

    public sealed class TagNodeString : TagNode
    {
        private readonly string _value;

        internal TagNodeString(string value)
        {
            _value = value;
        }

        public override TagNodeString ToTagString()
        {
            return this;
        }

        public static implicit operator string(TagNodeString node)
        {
            return node._value;
        }
    }

    /// <summary>Named child tags, enumerated in file order.</summary>
    public sealed class TagNodeCompound : TagNode, IEnumerable<KeyValuePair<string, TagNode>>
    {
        private readonly List<KeyValuePair<string, TagNode>> _items = new List<KeyValuePair<string, TagNode>>();

        internal void Add(string name, TagNode node)
        {
            _items.Add(new KeyValuePair<string, TagNode>(name, node));
        }

        public IEnumerator<KeyValuePair<string, TagNode>> GetEnumerator()
        {
            return _items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    /// <summary>
    /// Any other tag (Byte, Short, Float, Double, List and the arrays). The value is kept as
    /// read but the launcher never looks at it.
    /// </summary>
    internal sealed class TagNodeOther : TagNode
    {
        internal readonly TagType Type;
        internal readonly object Value;

        internal TagNodeOther(TagType type, object value)
        {
            Type = type;
            Value = value;
        }
    }
}

/*
 * Locates named elements in a raw string by scanning angle brackets rather than parsing XML, and
 * describes each match as offsets into that string. Find takes the first start or empty tag of the
 * name inside a window, then counts nested tags of the same name up to the matching end tag;
 * FindNext and Tags repeat that search after a previous match, bounded by this tag's content.
 * Attributes are parsed from the start tag on first request.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Soltenor.Utilities.Xml
{
	[DebuggerDisplay("<{_name}>")]
	public struct XmlTag
	{
		private enum TagKind
		{
			Start,
			End,
			Empty
		}

		[DebuggerDisplay("Kind = {Kind}, Length = {Length}")]
		private struct TagRange
		{
			public int Index;
			public int Length;
			public TagKind Kind;
		}

		private readonly string _name;
		private readonly string _origin;
		private readonly IndexRange _range;
		private readonly IndexRange _value;
		/// <summary>
		/// Null until EnsureAttributes fills it; since XmlTag is a struct, the cache lives only in
		/// the copy on which that ran.
		/// </summary>
		private IDictionary<string, string> _attributes;

		public string Name => _name;
		public string Origin => _origin;
		public int Offset => _range.Offset;
		public int EndOffset => _range.EndOffset;
		public int Length => _range.Length;
		public IndexRange Range => _range;
		public IndexRange Value => _value;
		public string Content => _origin.Substring(Value.Offset, Value.Length);

		/// <summary>
		/// An empty-element tag is built with its value at the range end and zero length;
		/// `&lt;a&gt;&lt;/a&gt;` also has empty content, but its value starts before the end tag,
		/// so it reports false.
		/// </summary>
		public bool IsSelfClosed
		{
			get
			{
				if (Value.Length == 0)
				{
					return Range.EndOffset == Value.Offset;
				}

				return false;
			}
		}

		public override string ToString()
		{
			return _origin.Substring(Range.Offset, Range.Length);
		}

		public XmlTag(
			string origin,
			string name,
			int index,
			int length,
			int valueIndex,
			int valueLength
		)
		{
			_origin = origin;
			_name = name;
			_range = new IndexRange(index, length);
			_value = new IndexRange(valueIndex, valueLength);
			_attributes = null;
		}

		public string GetAttribute(string name)
		{
			EnsureAttributes();
			return _attributes[name];
		}

		private void EnsureAttributes()
		{
			if (_attributes != null)
			{
				return;
			}
			// Skips '<' and the name; the span runs to the content start, so for `<a x="1">` at 0
			// it covers indexes 2 to 8, including the closing '>'.
			var attrpos = Offset + _name.Length + 1;
			_attributes = XmlUtils.ParseAttributes(_origin, attrpos, Value.Offset - attrpos).WithDefaultValue();
		}

		public IEnumerable<XmlTag> Tags(string name)
		{
			if (Find(_origin, name, Value.Offset, Value.Length, out var tag))
			{
				yield return tag;
				while (FindNext(tag, out tag))
				{
					yield return tag;
				}
			}
		}

		public bool Find(string name, out XmlTag tag)
		{
			return Find(_origin, name, Value.Offset, Value.Length, out tag);
		}

		public bool FindNext(XmlTag after, out XmlTag tag)
		{
			return Find(_origin, after._name, after.EndOffset, Value.EndOffset - after.EndOffset, out tag);
		}

		public static bool Find(
			string content,
			string name,
			out XmlTag tag
		)
		{
			return Find(content, name, 0, content.Length, out tag);
		}

		public static bool Find(
			string content,
			string name,
			int pos,
			int length,
			out XmlTag tag
		)
		{
			tag = default;
			var start = FindTags(content, pos, length, name).FirstOrDefault(t => t.Kind != TagKind.End);
			// A default TagRange has length 0 and the shortest real tag, such as `<a>`, has 3
			// characters, so this means no start tag was found.
			if (start.Length < 3)
			{
				return false;
			}
			if (start.Kind == TagKind.Empty)
			{
				tag = new XmlTag(content, name, start.Index, start.Length, start.Index + start.Length, 0);
				return true;
			}
			var balance = 0;
			length -= (start.Index + start.Length - pos);
			pos = start.Index + start.Length;
			foreach	(var end in FindTags(content, pos, length, name))
			{
				if	(end.Kind != TagKind.Empty)
				{
					// Empty tags leave the balance alone; in `<a><a></a></a>` the inner pair
					// returns it to 0 and the last end tag makes it -1, giving range length 14 and
					// content at 3 with length 7.
					balance += end.Kind == TagKind.Start ? 1 : -1;
				}
				if	(balance < 0)
				{
					tag = new XmlTag(
						content,
						name,
						start.Index,
						end.Index + end.Length - start.Index,
						start.Index + start.Length,
						end.Index - start.Index - start.Length
					);
					return true;
				}
			}
			return false;
		}

		public static XmlTag CreateFake(string content)
		{
			// The whole string is both range and content with no name, so Find and Tags on the
			// result search all of it.
			return new XmlTag(content, string.Empty, 0, content.Length, 0, content.Length);
		}

		private static IEnumerable<TagRange> FindTags(string content, int start, int length, string name)
		{
			var endpos = start + length;
			while (true)
			{
				TagRange item = default;

				// try read open tag
				while (true)
				{
					if	(start+name.Length+2 > endpos)
					{
						yield break;
					}

					start = content.IndexOf('<', start, endpos - start);
					if	(start < 0)
					{
						yield break;
					}

					if	(start+name.Length+2 > endpos)
					{
						yield break;
					}

					item.Index = start;
					if	(content[++start] == '/')
					{
						item.Kind = TagKind.End;
						++start;
					}
					else
					{
						item.Kind = TagKind.Start;
					}

					if	(start+name.Length+1 > endpos)
					{
						yield break;
					}

					if	(string.Compare(content, start, name, 0, name.Length, StringComparison.Ordinal) == 0)
					{
						start += name.Length;
						// The character after the name must not continue a name, so a search for a
						// skips `<ab>`; on a mismatch the loop resumes from the current position.
						if	(!XmlUtils.IsNameChar(content[start]))
						{
							break;
						}
					}
				}

				// try close tag
				start = content.IndexOf('>', start, endpos - start);
				if	(start < 0)
				{
					yield break;
				}

				if	(item.Kind != TagKind.End && content[start-1] == '/')
				{
					item.Kind = TagKind.Empty;
				}

				item.Length = ++start - item.Index;
				yield return item;
			}
		}
	}
}

/*
 * Represents a group under a Section that owns an ordered, code-addressable list of Items, each
 * built with this group's column groups. Items are created only through AddChild or SetItem, so
 * every child points back here. Two groups are equal when they share the same ColumnGroupList
 * instance and have equal codes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace RenveFen.Logic.Reporting
{
	public class Group : Item, ICodedObjectParent<Item>, IEquatable<Group>
	{
		#region Fields

		private readonly ItemList _Items = new ItemList();
		private readonly Section _Parent;

		#endregion Fields

		#region Constructors

		public Group(Section parent, string code, string name, ColumnGroupList columnGroups, params object[] metaData)
			: base(null, code, name, columnGroups, metaData)
		{
			// A group cannot exist without a section; null throws here.
			_Parent = parent ?? throw new ArgumentNullException(nameof(parent));
			// The base received a null parent, so the data list is rebound to this group once
			// construction reaches this point.
			_Data.SetParent(this);
		}

		#endregion Constructors

		#region Properties

		public Section Parent => _Parent;

		#endregion Properties

		#region "ICodedObjectParent<Item>"

		public IEnumerable<Item> Children => _Items;

		public int IndexOf(Item child) => _Items.IndexOf(child);
		public int IndexOf(string code) => _Items.IndexOf(code);

		public Item GetChild(string code) => _Items[code];

		public Item GetChild(int index) => _Items[index];

		public Item GetChildByName(string name)
		{
			// Returns null when no name matches and throws if several items share the name.
			return _Items.SingleOrDefault(x => x.Name == name);
		}

		/// <summary>
		/// Appends by setting at index equal to the current count.
		/// </summary>
		public Item AddChild(string code, string name, params object[] metaData) => SetItem(_Items.Count, code, name, metaData);

		public Item SetItem(int index, string code, string name, params object[] metaData)
		{
			Item item = new Item(this, code, name, ColumnGroups, metaData);
			_Items.Set(index, item);
			return item;
		}

		#endregion "ICodedObjectParent<Item>"

		#region Equality methods and operations

		public bool Equals(Group other)
		{
			if (other == null)
				return false;

			// Column groups compare by reference, so lists with equal contents but distinct
			// instances make groups unequal.
			return (ReferenceEquals(ColumnGroups, other.ColumnGroups)
				&& Code.Equals(other.Code));
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as Group);
		}

		public override int GetHashCode()
		{
			// Hashes the same two values Equals compares, so equal groups hash alike.
			return new Tuple<ColumnGroupList, string>(ColumnGroups, Code).GetHashCode();
		}

		#endregion Equality methods and operations
	}
}

using System;
using System.ComponentModel;

namespace Foundation
{
	/// <summary>
	/// The values a field may take, as given by the field's PickListAttribute.
	/// </summary>
	public class PickList<W>
	{
		public BindingList<W> Elements { get; set; }

		public static BindingList<W> GetPickList<C>(Field<C, W> field) where C : Concept<C>
		{
			return GetPickListExplicit<C, W>(field).Elements;
		}

		/// <summary>
		/// For fields whose value type is not the element type, such as containers of W.
		/// </summary>
		public static PickList<W> GetPickListExplicit<C, V>(Field<C, V> field) where C : Concept<C>
		{
			return field.GetComplexAttribute<PickListAttribute>().CreatePickList<C, V, W>(field);
		}
	}

	public abstract class PickListAttribute : Attribute
	{
		public abstract PickList<W> CreatePickList<C, V, W>(Field<C, V> field) where C : Concept<C>;
	}

	/// <summary>
	/// Picks from the container that the Ref leads to from the field's concept.
	/// </summary>
	public class FieldByRefPickList : PickListAttribute
	{
		private readonly Ref listRef;

		public FieldByRefPickList(Ref listRef)
		{
			this.listRef = listRef;
		}

		public override PickList<W> CreatePickList<C, V, W>(Field<C, V> field)
		{
			PickList<W> pickList = new PickList<W>();
			pickList.Elements = (BindingList<W>)listRef.GetValue(field.Concept);
			return pickList;
		}
	}
}

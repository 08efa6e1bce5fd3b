using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Foundation
{
	public class ConceptContainer<V> : BindingList<V>
	{
		/// <summary>
		/// Told of each element before it is added (true) or removed (false).
		/// </summary>
		internal Action<V, bool> ElementAttached;

		/// <summary>
		/// The element being removed, while its ItemDeleted change is raised.
		/// </summary>
		public V Removed { get; private set; }

		public ConceptContainer()
		{
		}

		public ConceptContainer(IEnumerable<V> elements) : base(new List<V>(elements))
		{
		}

		public ConceptContainer<V> Clone()
		{
			return new ConceptContainer<V>(this);
		}

		/// <summary>
		/// Sorts by each element's value of the field, keeping the order of equal values.
		/// </summary>
		public void Sort<K>(FieldBase field)
		{
			List<V> sorted = this.OrderBy(element => (K)((ConceptBase)(object)element).GetField(field).ObjectValue).ToList();
			for (int i = 0; i < sorted.Count; i++)
				Items[i] = sorted[i];
			ResetBindings();
		}

		protected override void InsertItem(int index, V item)
		{
			if (ElementAttached != null)
				ElementAttached(item, true);
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			if (ElementAttached != null)
				ElementAttached(this[index], false);
			Removed = this[index];
			base.RemoveItem(index);
			Removed = default(V);
		}
	}
}

using System;
using System.Collections.Generic;
using System.Linq;

namespace Foundation
{
	public delegate void FieldEvent(object sender, FieldEventArgs e);

	public class FieldEventArgs : EventArgs
	{
	}

	public abstract class FieldBase
	{
		private readonly List<Attribute> complexAttributes = new List<Attribute>();

		/// <summary>
		/// The property's name, which is also the key the field is saved under.
		/// </summary>
		public string Name { get; internal set; }

		public ConceptBase Concept { get; internal set; }

		/// <summary>
		/// The field of the same name on the concept's prototype.
		/// </summary>
		public FieldBase Prototype { get; internal set; }

		/// <summary>
		/// Advisory only: a field that is not editable can still be set.
		/// </summary>
		public bool Editable { get; set; } = true;

		public abstract Type Type { get; }

		public abstract object ObjectValue { get; set; }

		/// <summary>
		/// Raised only when the value really changes.
		/// </summary>
		public event FieldEvent Changed;

		public virtual W ValueAs<W>()
		{
			return (W)Convert.ChangeType(ObjectValue, typeof(W));
		}

		/// <summary>
		/// The attributes live on the prototype's field, so every instance shares them.
		/// </summary>
		public void AddComplexAttribute(Attribute attribute)
		{
			Prototype.complexAttributes.Add(attribute);
		}

		public T GetComplexAttribute<T>() where T : Attribute
		{
			return Prototype.complexAttributes.OfType<T>().FirstOrDefault();
		}

		protected void OnChanged()
		{
			if (Changed != null)
				Changed(this, new FieldEventArgs());
		}
	}

	public class Field<C, V> : FieldBase where C : Concept<C>
	{
		private V value;

		public override Type Type
		{
			get { return typeof(V); }
		}

		public virtual V Value
		{
			get { return value; }
			set
			{
				if (EqualityComparer<V>.Default.Equals(this.value, value))
					return;
				this.value = value;
				OnChanged();
			}
		}

		public override object ObjectValue
		{
			get { return Value; }
			set { Value = (V)value; }
		}

		public void Assign(object value)
		{
			ObjectValue = value;
		}
	}

	/// <summary>
	/// A field whose value is computed by its Getter each time it is read.
	/// </summary>
	public class DelegateField<C, V> : Field<C, V> where C : Concept<C>
	{
		public Func<Field<C, V>, V> Getter { get; set; }

		public override V Value
		{
			get { return Getter(this); }
		}

		public void NotifyChanged()
		{
			OnChanged();
		}
	}

	/// <summary>
	/// Holds one container per instance. Each element added to it gets its ReferenceBack field set
	/// to the owner, and cleared again on removal.
	/// </summary>
	public class ContainerField<C, V> : Field<C, ConceptContainer<V>> where C : Concept<C> where V : Concept<V>
	{
		private Field<V, C> referenceBack;

		public ContainerField()
		{
			Value = new ConceptContainer<V>();
			Value.ElementAttached = delegate(V element, bool attached)
			{
				if (ReferenceBack != null)
					element.GetField(ReferenceBack).Value = attached ? (C)Concept : null;
			};
		}

		/// <summary>
		/// The instance's own setting wins over the prototype's.
		/// </summary>
		public Field<V, C> ReferenceBack
		{
			get { return referenceBack ?? ((ContainerField<C, V>)Prototype).referenceBack; }
			set { referenceBack = value; }
		}
	}

	/// <summary>
	/// A field that holds one concept, whose ReferenceBack field points at the owner.
	/// </summary>
	public class ConceptField<C, V> : Field<C, V> where C : Concept<C> where V : Concept<V>
	{
		private Field<V, C> referenceBack;

		public Field<V, C> ReferenceBack
		{
			get { return referenceBack ?? ((ConceptField<C, V>)Prototype).referenceBack; }
			set { referenceBack = value; }
		}

		public override V Value
		{
			get { return base.Value; }
			set
			{
				if (base.Value != null && ReferenceBack != null)
					base.Value.GetField(ReferenceBack).Value = null;
				base.Value = value;
				if (value != null && ReferenceBack != null)
					value.GetField(ReferenceBack).Value = (C)Concept;
			}
		}
	}

	/// <summary>
	/// Reads and writes the field at the end of FieldRef's path.
	/// </summary>
	public class RefField<C, V> : Field<C, V> where C : Concept<C>
	{
		public Ref FieldRef { get; set; }

		public override V Value
		{
			get { return (V)FieldRef.GetValue(Concept); }
			set { FieldRef.SetValue(Concept, value); }
		}
	}

	/// <summary>
	/// The container at the end of ContainerRef's path, or a copy of it without the owner when
	/// ExcludeContainingConcept is set.
	/// </summary>
	public class RefContainerField<C, V> : Field<C, ConceptContainer<V>> where C : Concept<C>
	{
		public Ref ContainerRef { get; set; }

		public bool ExcludeContainingConcept { get; set; }

		public override ConceptContainer<V> Value
		{
			get
			{
				ConceptContainer<V> container = (ConceptContainer<V>)ContainerRef.GetValue(Concept);
				if (container == null || !ExcludeContainingConcept)
					return container;
				ConceptContainer<V> others = container.Clone();
				others.Remove((V)(object)Concept);
				return others;
			}
		}
	}
}

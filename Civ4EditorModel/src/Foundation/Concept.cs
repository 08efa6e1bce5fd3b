using System.Collections.Generic;

namespace Foundation
{
	/// <summary>
	/// A concept is an abstract class whose abstract properties are its fields; the class that
	/// holds them is made at run time, with one field object per property.
	/// </summary>
	public abstract class ConceptBase
	{
		internal readonly Dictionary<string, FieldBase> fields = new Dictionary<string, FieldBase>();

		public FieldBase GetField(FieldBase field)
		{
			return fields[field.Name];
		}

		/// <summary>
		/// Runs once, on the shared prototype only.
		/// </summary>
		protected virtual void InitializePrototype()
		{
		}

		/// <summary>
		/// Runs on every new instance, loaded or created, once all of its fields exist.
		/// </summary>
		protected virtual void Initialize()
		{
		}

		/// <summary>
		/// Runs after Initialize on instances made by DefaultConcept.Create, not on loaded ones.
		/// </summary>
		protected virtual void Created()
		{
		}

		internal void RunInitializePrototype()
		{
			InitializePrototype();
		}

		internal void RunInitialize()
		{
			Initialize();
		}

		internal void RunCreated()
		{
			Created();
		}
	}

	public abstract class Concept<C> : ConceptBase where C : Concept<C>
	{
		public Field<C, V> GetField<V>(Field<C, V> field)
		{
			return (Field<C, V>)base.GetField(field);
		}
	}

	public static class Prototype<T> where T : Concept<T>
	{
		private static T instance;

		public static T Instance
		{
			get
			{
				if (instance == null)
				{
					// The concept's static type field asks for this prototype too; running the
					// concept's type initializer first keeps that request from building a second one.
					System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(T).TypeHandle);
					if (instance == null)
					{
						instance = ConceptProxy.Build<T>(null);
						instance.RunInitializePrototype();
					}
				}
				return instance;
			}
		}
	}

	public static class DefaultConcept<T> where T : Concept<T>
	{
		public static T NewInstance()
		{
			T concept = ConceptProxy.Build(Prototype<T>.Instance);
			concept.RunInitialize();
			return concept;
		}

		public static T Create()
		{
			T concept = NewInstance();
			concept.RunCreated();
			return concept;
		}
	}
}

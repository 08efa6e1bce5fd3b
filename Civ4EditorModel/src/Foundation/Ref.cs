using System;

namespace Foundation
{
	/// <summary>
	/// A path of fields, followed from a concept through the value of each field in turn.
	/// </summary>
	public class Ref
	{
		private readonly FieldBase[] path;

		public Ref(params FieldBase[] path)
		{
			this.path = path;
		}

		/// <summary>
		/// Null when a concept on the way is missing.
		/// </summary>
		public object GetValue(ConceptBase concept)
		{
			return Follow(concept, path.Length);
		}

		public void SetValue(ConceptBase concept, object value)
		{
			ConceptBase owner = (ConceptBase)Follow(concept, path.Length - 1);
			owner.GetField(path[path.Length - 1]).ObjectValue = value;
		}

		private object Follow(ConceptBase concept, int length)
		{
			object value = concept;
			for (int i = 0; i < length && value != null; i++)
				value = ((ConceptBase)value).GetField(path[i]).ObjectValue;
			return value;
		}
	}
}

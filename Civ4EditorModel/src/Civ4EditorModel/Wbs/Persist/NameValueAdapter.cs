/*
 * Persists a single field as one "name=value" line, using the context's converter to turn the
 * value into text and back.
 */
using System;
using Civ4EditorModel.Persist;
using Civ4EditorModel.Wbs;
using Foundation;

namespace Civ4EditorModel.Wbs.Persist
{
	public class NameValueAdapter : Civ4PersistenceAdapter
	{
		private FieldBase fieldBase;
		private string storedName;
		/// <summary>
		/// When false, a field whose value reads as the integer 0 is omitted on save.
		/// </summary>
		private bool allowZero = true;

		public NameValueAdapter()
		{
		}

		public NameValueAdapter(FieldBase fieldBase)
		{
			this.fieldBase = fieldBase;
			this.storedName = fieldBase.Name;
		}

		public NameValueAdapter(FieldBase fieldBase, bool allowZero) : this(fieldBase)
		{
			this.allowZero = allowZero;
		}

		public NameValueAdapter(FieldBase fieldBase, string storedName)
		{
			this.fieldBase = fieldBase;
			this.storedName = storedName;
		}

		public override void Save(Civ4PersistenceSaveContext saveContext, ConceptBase concept)
		{
			FieldBase field = concept.GetField(fieldBase);

			if (!allowZero && field.ValueAs<int>() == 0)
				return;

			if (field.ObjectValue == null) 
				return;

			saveContext.WriteValue(storedName, saveContext.Converter.ConvertToString(field.ObjectValue));
		}

		public override LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept)
		{
			FieldBase field = concept.GetField(fieldBase);

			// Matching is by prefix, so this adapter also claims any line whose name merely begins
			// with storedName; the order of adapters decides which one wins.
			if (loadContext.Line.StartsWith(storedName))
			{
				field.ObjectValue = LoadValue(loadContext, field, field.Type);
				// Remove drops this adapter for the rest of the load, and the loop then advances
				// past the line.
				return LoadReturnCode.remove;
			}

			return LoadReturnCode.unfound;
		}

		protected object LoadValue(Civ4PersistenceLoadContext loadContext, FieldBase field, Type destType)
		{
			// The value is everything after the first '=': "CityPopulation=5" yields "5", and a
			// line with no '=' gives IndexOf -1, so the whole line.
			var valueString = loadContext.Line.Substring(loadContext.Line.IndexOf('=') + 1);
			return loadContext.Converter.ConvertFromString(field, valueString, destType);
		}

		public FieldBase Field
		{
			get
			{
				return fieldBase;
			}
			set
			{
				fieldBase = value;
			}
		}

		public string StoredName
		{
			get
			{
				return storedName;
			}
			set
			{
				storedName = value;
			}
		}

		public bool AllowZero
		{
			get
			{
				return allowZero;
			}
			set
			{
				allowZero = value;
			}
		}
	}
}

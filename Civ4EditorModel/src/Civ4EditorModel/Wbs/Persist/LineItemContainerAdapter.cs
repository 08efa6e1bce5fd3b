/*
 * Writes each item of a concept's container field as its own storedName=value line, using the
 * context's converter to turn the item into text. Load reads a run of consecutive such lines back
 * and appends them to whatever the container already holds.
 */
using System;

using Foundation;

namespace Civ4EditorModel.Wbs.Persist
{
	/// <summary>
	/// Saves and loads a unsorted list of game infos (promotions) as one name=value line per item.
	/// </summary>
	public class LineItemContainerAdapter<C, V> : Civ4PersistenceAdapter
		where C : Concept<C>
		where V : Concept<V>
	{
		private Field<C, ConceptContainer<V>> field;
		private string storedName;

		public LineItemContainerAdapter(Field<C, ConceptContainer<V>> field, string storedName)
		{
			this.field = field;
			this.storedName = storedName;
		}

		public override void Save(Civ4PersistenceSaveContext saveContext, ConceptBase concept)
		{
			Field<C, ConceptContainer<V>> fieldValue = (Field<C, ConceptContainer<V>>)concept.GetField(field);
			foreach (V val in fieldValue.Value)
			{
				string entry = saveContext.Converter.ConvertToString(val);
				saveContext.WriteValue(storedName, entry);
			}
		}

		public override LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept)
		{
			Field<C, ConceptContainer<V>> fieldValue = (Field<C, ConceptContainer<V>>)concept.GetField(field);
			LoadReturnCode loadReturnCode = LoadReturnCode.unfound;
			// Lines are consumed while they start with storedName, so two lines
			// PromotionType=PROMOTION_A and PromotionType=PROMOTION_B add two items. The first
			// line with another start ends the loop and is not consumed.
			while (loadContext.Line.StartsWith(storedName))
			{
				loadReturnCode = LoadReturnCode.found;
				// The value is everything after the first '='; a line without '=' yields the whole
				// line, because IndexOf returns -1.
				string value = loadContext.Line.Substring(loadContext.Line.IndexOf('=') + 1);
				V val = (V)loadContext.Converter.ConvertFromString(fieldValue, value, typeof(V));
				fieldValue.Value.Add(val);
				loadContext.NextLine();
			}

			// Returns found if at least one line was read, otherwise unfound.
			return loadReturnCode;
		}
	}
}

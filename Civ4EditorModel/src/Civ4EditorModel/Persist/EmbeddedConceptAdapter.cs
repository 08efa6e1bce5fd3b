/*
 * Saves and loads a concept that sits in a field of another concept as a nested block. The block
 * is framed by "Begin" and "End" lines built from the stored name. Its inner lines are written one
 * indent level deeper by the persistence for the value type. Loading fills a fresh instance and
 * then assigns it to the field.
 */
using Foundation;
using Civ4EditorModel.Wbs.Persist;

namespace Civ4EditorModel.Persist
{
	public class EmbeddedConceptAdapter<C, V> : Civ4PersistenceAdapter
		where C : Concept<C> where V : Concept<V>
	{
		private Foundation.Field<C, V> field;
		private string storedName;

		public EmbeddedConceptAdapter(Foundation.Field<C, V> field, string storedName)
		{
			this.field = field;
			this.storedName = storedName;
		}

		public override void Save(Civ4PersistenceSaveContext saveContext, ConceptBase concept)
		{
			Foundation.Field<C, V> field = (Foundation.Field<C, V>)concept.GetField(this.field);

			// A null value writes nothing, so an absent nested concept leaves no empty Begin/End
			// pair behind.
			if (field.Value != null)
			{
				saveContext.Write("Begin" + storedName);

				saveContext.Indent++;
				var persistence = Civ4Persistence<V>.Instance;
				persistence.Save(saveContext, field.Value);
				saveContext.Indent--;

				saveContext.Write("End" + storedName);
			}
		}

		public override LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept)
		{
			Foundation.Field<C, V> field = (Foundation.Field<C, V>) concept.GetField(this.field);

			if (loadContext.Line == "Begin" + storedName)
			{
				loadContext.NextLine();

				var persistence = Civ4Persistence<V>.Instance;
				var value = DefaultConcept<V>.NewInstance();
				// The inner load stops on the line starting with "End" without consuming it, so
				// the next call steps past that closing line; returning found keeps the caller
				// from advancing a second time.
				persistence.Load(loadContext, value);
				field.Value = value;
				loadContext.NextLine();

				return LoadReturnCode.found;
			}

			return LoadReturnCode.unfound;
		}
	}
}

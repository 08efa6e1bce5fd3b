/*
 * Base for objects that write one part of a concept and recognise that part's lines when loading.
 */
using Foundation;

namespace Civ4EditorModel.Wbs.Persist
{
	public abstract class Civ4PersistenceAdapter
	{
		public abstract void Save(Civ4PersistenceSaveContext saveContext, ConceptBase concept);
		public abstract LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept);
	}
}

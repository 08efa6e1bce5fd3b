using System;

using Civ4EditorModel.Wbs.Persist;

using Foundation;

namespace Civ4EditorModel.Persist
{
	public class StringAsContainerAdapter<C> : Civ4PersistenceAdapter
		where C : Concept<C>
	{
		private Field<C, string> field;
		private string storedName;

		public StringAsContainerAdapter(Field<C, string> field, string storedName)
		{
			this.field = field;
			this.storedName = storedName;
		}

		public override void Save(Civ4PersistenceSaveContext saveContext, ConceptBase concept)
		{
			string stringValue = field.Value;
			if (stringValue != null)
			{
				// Splitting on both characters turns "\r\n" into an extra empty entry, so each
				// CRLF break writes an empty line too.
				string[] splitValue = stringValue.Split('\n', '\r');
				foreach (string value in splitValue)
				{
					saveContext.WriteValue(storedName, value);
				}
			}
		}

		public override LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept)
		{
			// Lines are joined without separators, so the line breaks split off on save are not
			// restored.
			while (loadContext.Line.StartsWith(storedName))
			{
				string value = loadContext.Line.Substring(loadContext.Line.IndexOf('=') + 1);
				field.Value += value;
				loadContext.NextLine();
			}

			return LoadReturnCode.found;
		}
	}
}

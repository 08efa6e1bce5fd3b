/*
 * Saves a multi-line string field as one stored line per text line, all under the same name. Load
 * joins the consecutive lines that start with that name back together with CRLF.
 */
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
			string stringValue = ((Field<C, string>)concept.GetField(field)).Value;
			if (stringValue != null)
			{
				// Splitting on both CRLF and LF means "a\nb" saves as two lines, which reload as
				// "a\r\nb".
				string[] splitValue = stringValue.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
				foreach (string value in splitValue)
				{
					saveContext.WriteValue(storedName, value);
				}
			}
		}

		public override LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept)
		{
			Field<C, string> field = (Field<C, string>)concept.GetField(this.field);
			LoadReturnCode loadReturnCode = LoadReturnCode.unfound;
			while (loadContext.Line.StartsWith(storedName))
			{
				loadReturnCode = LoadReturnCode.found;
				// Takes the text after the first '='; with no '=' IndexOf returns -1, so the whole
				// line is kept.
				string value = loadContext.Line.Substring(loadContext.Line.IndexOf('=') + 1);
				// Appends to any value already in the field; lines "x" then "y" give "x\r\ny".
				field.Value = field.Value == null ? value : field.Value + "\r\n" + value;
				loadContext.NextLine();
			}

			return loadReturnCode;
		}
	}
}

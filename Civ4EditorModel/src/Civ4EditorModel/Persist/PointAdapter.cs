/*
 * Stores a concept's Point field as a single text line and reads it back, so Point(3,7) is saved
 * as x=3,y=7 and parsed from that line again.
 */
using System;
using System.Drawing;

using Civ4EditorModel.Wbs.Persist;

using Foundation;

namespace Civ4EditorModel.Persist
{
	public class PointAdapter<C> : Civ4PersistenceAdapter
		where C : Concept<C>
	{
		private Field<C, Point> field;

		public PointAdapter(Field<C, Point> field)
		{
			this.field = field;
		}

		public override void Save(Civ4PersistenceSaveContext saveContext, ConceptBase concept)
		{
			// Looks up this concept's field that matches the field the adapter was built with.
			Field<C, Point> pointField = (Field<C, Point>)concept.GetField(field);
			saveContext.Write("x=" + pointField.Value.X + ",y=" + pointField.Value.Y);
		}

		public override LoadReturnCode Load(Civ4PersistenceLoadContext loadContext, ConceptBase concept)
		{
			// Only a line that starts with x= and contains y= is taken; any other line leaves the
			// field as it was and reports unfound.
			if (loadContext.Line.StartsWith("x=") && loadContext.Line.Contains("y="))
			{
				Field<C, Point> pointField = (Field<C, Point>)concept.GetField(field);
				string[] tokens = loadContext.Line.Split(',');
				// For x=3,y=7 the comma split gives x=3 and y=7, so x is 3 and y is 7; a
				// non-numeric part makes int.Parse throw.
				int x = int.Parse(tokens[0].Split('=')[1]);
				int y = int.Parse(tokens[1].Split('=')[1]);
				pointField.Value = new Point(x, y);
				return LoadReturnCode.remove;
			}

			return LoadReturnCode.unfound;
		}
	}
}

/*
 * Saves and loads a plot's river state as two lines: a flag naming the side of the river the plot
 * lies on, then a direction line holding a Compass value as an integer. Save maps each of four
 * River values to a flag and a direction. Load accepts either flag, moves to the next line and
 * maps the direction back to a River value.
 */
using Foundation;
using Civ4EditorModel.Wbs.Persist;

namespace Civ4EditorModel.Wbs
{
	public class RiverAdapter : NameValueAdapter
	{
		/// <summary>
		/// Prototype field given at construction; Load uses it to find the same field on the
		/// concept being loaded.
		/// </summary>
		private Field<Plot, River> field;

		public RiverAdapter( Field<Plot, River> field )
		{
			this.field = field;
		}

		public override void Save( Civ4PersistenceSaveContext saveContext, ConceptBase concept )
		{
			Plot plot = (Plot)concept;
			River value = plot.River.Value;
			// A plot with River.none writes no lines at all.
			if( value != River.none )
			{
				if( value == River.northOfEastboundRiver || value == River.northOfWestboundRiver )
				{
					saveContext.Write( "isNOfRiver" );
					// The direction is written as the number of its Compass value, which Load
					// casts back to Compass.
					saveContext.Write( "RiverWEDirection=" +(int)( value == River.northOfEastboundRiver ?Compass.east:Compass.west ) );
				}
				else if( value == River.westOfNorthboundRiver || value == River.westOfSouthboundRiver )
				{
					saveContext.Write( "isWOfRiver" );
					saveContext.Write( "RiverNSDirection=" +(int)( value == River.westOfNorthboundRiver ?Compass.north:Compass.south ) );
				}
			}
		}

		public override LoadReturnCode Load( Civ4PersistenceLoadContext loadContext, ConceptBase concept )
		{
			// Resolves the concept's own instance of the field rather than writing to the
			// prototype field.
			Field<Plot, River> myField = (Field<Plot, River>)concept.GetField( field );

			if( loadContext.Line == "isNOfRiver" || loadContext.Line == "isWOfRiver" )
			{
				// Steps past the flag line so LoadValue reads the direction line that follows it.
				loadContext.NextLine();
				// The direction alone picks the result: east or west gives a north-of value, north
				// or south gives a west-of value, whichever flag came first.
				switch( (Compass)(int)LoadValue( loadContext, myField, typeof(int) ) )
				{
					case Compass.east:
						myField.Value = River.northOfEastboundRiver;
						break;
					case Compass.west:
						myField.Value = River.northOfWestboundRiver;
						break;
					case Compass.north:
						myField.Value = River.westOfNorthboundRiver;
						break;
					case Compass.south:
						myField.Value = River.westOfSouthboundRiver;
						break;
				}
				// A direction outside the four cases leaves the field unchanged but still returns
				// remove.
				return LoadReturnCode.remove;
			}
			return LoadReturnCode.unfound; // The current NameValue was not found
		}
	}
}

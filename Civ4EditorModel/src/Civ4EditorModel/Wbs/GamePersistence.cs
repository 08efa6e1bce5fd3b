/*
 * Maps Game fields to lines of the save format by registering one adapter per field in the
 * constructor. Scalar settings become name/value lines, and the four option containers become
 * repeated line items under the given keys.
 */
using Foundation;
using Civ4EditorModel.Wbs.Persist;

namespace Civ4EditorModel.Wbs
{
	public class GamePersistence : Civ4Persistence<Game>
	{
		public GamePersistence()
		{
			// The extra argument sets the key written for GameSpeed; the other scalar calls leave
			// naming to the factory.
			Adapters.Add( AdapterFactory.NewNameValueAdapter( Game.type.GameSpeed, "Speed" ) );
			Adapters.Add( AdapterFactory.NewNameValueAdapter( Game.type.Calendar ) );
			Adapters.Add( AdapterFactory.NewNameValueAdapter( Game.type.Era ) );
			Adapters.Add( AdapterFactory.NewNameValueAdapter( Game.type.GameTurn ) );
			Adapters.Add( AdapterFactory.NewNameValueAdapter( Game.type.MaxTurns ) );
			Adapters.Add( AdapterFactory.NewNameValueAdapter( Game.type.MaxCityElimination, false ) );
			Adapters.Add( AdapterFactory.NewNameValueAdapter( Game.type.TargetScore, false ) );
			Adapters.Add( AdapterFactory.NewNameValueAdapter( Game.type.StartYear ) );
			Adapters.Add( AdapterFactory.NewNameValueAdapter( Game.type.Description ) );
			// Each selected option is written as its own line under the key given; Teams, Players
			// and Map get no adapter in this list.
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Game, Civ4Info>( Game.type.Options, "Option" ) );
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Game, Civ4Info>( Game.type.MultiplayerOptions, "MPOption" ) );
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Game, Civ4Info>( Game.type.ForceControlOptions, "ForceControl" ) );
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Game, Civ4Info>( Game.type.VictoryOptions, "Victory" ) );
		}
	}
}

/*
 * Defines the abstract game concept of the editor: scalar settings, the map, option lists, and the
 * teams and players, all held as typed fields. Initialize links the Teams and Players containers
 * to the Game field of each element type. InitializePrototype attaches pick lists drawn from game
 * info categories, and Created indexes those lists for its defaults. Created fills in a new game's
 * values, including one team and one player for each civilization type between the first entry and
 * the last two. Saving and loading go through GamePersistence, named in the attribute.
 */
using System;
using System.IO;
using Foundation;
using Civ4EditorModel.Wbs.Persist;
using Civ4MapGenerator.GameInfo;

namespace Civ4EditorModel.Wbs
{
	[Civ4PersistenceAttribute( typeof( GamePersistence ) )]
	public abstract class Game : Concept<Game>
	{
		public static readonly Game type = Prototype<Game>.Instance;

		public abstract Field<Game, Civ4Info> GameSpeed { get; set; }
		public abstract Field<Game, Civ4Info> Calendar { get; set; }
		public abstract Field<Game, Civ4Info> Era { get; set; }
		public abstract Field<Game, int> GameTurn { get; set; }
		public abstract Field<Game, int> MaxTurns { get; set; }
		public abstract Field<Game, int> MaxCityElimination { get; set; }
		public abstract Field<Game, int> TargetScore { get; set; }
		public abstract Field<Game, int> StartYear { get; set; }
		public abstract Field<Game, string> Description { get; set; }

		public abstract ContainerField<Game, Team> Teams { get; }
		public abstract ContainerField<Game, Player> Players { get; }

		public abstract Field<Game, Civ4Map> Map { get; }

		public abstract ContainerField<Game, Civ4Info> Options { get; }
		public abstract ContainerField<Game, Civ4Info> MultiplayerOptions { get; }
		public abstract ContainerField<Game, Civ4Info> ForceControlOptions { get; }
		public abstract ContainerField<Game, Civ4Info> VictoryOptions { get; }

		protected override void Initialize()
		{
			base.Initialize();

			// Each container is tied to the field on its element that points back to the game;
			// Team.GetIndex and GetDescription reach the owning Teams list through Team.Game.
			Teams.ReferenceBack = Team.type.Game;
			Players.ReferenceBack = Player.type.Game;
		}

		protected override void InitializePrototype()
		{
			// Each pick list is keyed by a game info category; Created below picks defaults by
			// position from these lists.
			GameSpeed.AddComplexAttribute( new XmlPickListAttribute( GameInfoProvider.SPEED ) );
			Calendar.AddComplexAttribute( new XmlPickListAttribute( GameInfoProvider.CALENDAR ) );
			Era.AddComplexAttribute( new XmlPickListAttribute( GameInfoProvider.ERA ) );
			Options.AddComplexAttribute( new XmlPickListAttribute( GameInfoProvider.OPTION ) );
			MultiplayerOptions.AddComplexAttribute( new XmlPickListAttribute( GameInfoProvider.MPOPTION ) );
			ForceControlOptions.AddComplexAttribute( new XmlPickListAttribute( GameInfoProvider.FORCECONTROL ) );
			VictoryOptions.AddComplexAttribute( new XmlPickListAttribute( GameInfoProvider.VICTORY ) );
		}

		protected override void Created()
		{
			base.Created();

			Map.Value = DefaultConcept<Civ4Map>.Create();

			Era.Value = PickList<Civ4Info>.GetPickList<Game>( Era )[0];
			// Speed takes the second entry (index 1), while era and calendar take the first.
			GameSpeed.Value = PickList<Civ4Info>.GetPickList<Game>( GameSpeed )[1];
			Calendar.Value = PickList<Civ4Info>.GetPickList<Game>( Calendar )[0];
			GameTurn.Value = 0;
			MaxTurns.Value = 1000;
			MaxCityElimination.Value = 0;
			TargetScore.Value = 0;
			StartYear.Value = -4000;

			// Enable score victory condition by default
			foreach( Civ4Info victoryOption in PickList<Civ4Info>.GetPickListExplicit<Game, ConceptContainer<Civ4Info>>( VictoryOptions ).Elements )
			{
				// Only the entry whose Type is VICTORY_SCORE is selected; every other victory
				// option starts off.
				if( victoryOption.Type.Value == "VICTORY_SCORE" )
					VictoryOptions.Value.Add( victoryOption );
			}

			// Create default number of teams, one for each civilization type except Barbarian and Minor civs.
			ConceptContainer<Civ4Info> teams = GameInfoProvider.Instance.GetGameInfos( GameInfoProvider.CIVTYPE );
			// The removals below work on the clone, leaving the container returned by the provider
			// as it was.
			ConceptContainer<Civ4Info> defaultTeams = teams.Clone();
			defaultTeams.RemoveAt( 0 ); // Remove "None"
			// With N civilization types this leaves N-3 teams; for example, 10 entries give 7
			// default teams.
			defaultTeams.RemoveAt( defaultTeams.Count - 1 ); // Remove Barbarians
			defaultTeams.RemoveAt( defaultTeams.Count - 1 ); // Remove Minor Civilizations (KEEP THIS LINE LAST)

			// Get all the colours:
			ConceptContainer<Civ4Info> playerColors = GameInfoProvider.Instance.GetGameInfos( GameInfoProvider.PLAYERCOLOR );

			// Counts teams created so far, so team i gets colour entry i+1.
			int i = 0;
			foreach( Civ4Info defaultTeam in defaultTeams )
			{
				// Create default team units
				Team team = DefaultConcept<Team>.Create();
				Teams.Value.Add( team );

				// Create default player unit, one civ/player is associated with exactly one team, but they might be split later
				Player player = DefaultConcept<Player>.Create();
				// Each player starts on its own team, so players and teams match one to one.
				player.Team.Value = team;

				// The colours follow the "None" entry at index 0.
				player.Color.Value = playerColors[i + 1];
				Players.Value.Add( player );
				i++;
			}
		}
	}
}

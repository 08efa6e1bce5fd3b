/*
 * Abstract team concept: its owning game, its technologies and projects, five lists of relations
 * with other teams, and a derived index and description. Initialize points OtherTeams at the
 * game's Teams container through Team.Game and installs the getters for Index and Description.
 * InitializePrototype gives all five relation lists one shared pick list built on OtherTeams, so
 * their choices come from that container. Created marks a new team as having contacted itself.
 */
using System;
using Foundation;
using Civ4EditorModel.Wbs.Persist;
using Civ4MapGenerator.GameInfo;

namespace Civ4EditorModel.Wbs
{
	[Civ4PersistenceAttribute( typeof( TeamPersistence ) )]
	public abstract class Team : Concept<Team>
	{
		public static readonly Team type = Prototype<Team>.Instance;

		public abstract Field<Team, Game> Game { get; }

		public abstract RefContainerField<Team, Team> OtherTeams { get; }
		/// <summary>
		/// Index and Description store no value; the getters set in Initialize compute them on each
		/// read.
		/// </summary>
		public abstract DelegateField<Team, int> Index { get; }
		public abstract DelegateField<Team, string> Description { get; }
		public abstract Field<Team, bool> RevealMap { get; }
		public abstract ContainerField<Team, Civ4Info> Technologies { get; }
		public abstract ContainerField<Team, Civ4Info> Projects { get; }
		public abstract ContainerField<Team, Team> ContactedTeams { get; }
		public abstract ContainerField<Team, Team> AtWarWith { get; }
		public abstract ContainerField<Team, Team> PermanentWarPeaceWith { get; }
		public abstract ContainerField<Team, Team> OpenBordersWith { get; }
		public abstract ContainerField<Team, Team> DefensivePactsWith { get; }

		protected override void Created()
		{
			base.Created();

			// A new team always lists itself among its contacted teams.
			ContactedTeams.Value.Add( this );
		}

		protected override void Initialize()
		{
			base.Initialize();

			// Path from a team through its Game field to that game's Teams container.
			OtherTeams.ContainerRef = new Ref( Team.type.Game, Civ4EditorModel.Wbs.Game.type.Teams );
			Description.Getter = GetDescription;
			Index.Getter = GetIndex;
		}

		protected override void InitializePrototype()
		{
			// This single pick list instance is shared by all five relation fields below.
			FieldByRefPickList teamPickList = new FieldByRefPickList( new Ref( OtherTeams ) );

			Technologies.AddComplexAttribute( new XmlPickListAttribute( GameInfoProvider.TECHNOLOGY ) );
			Projects.AddComplexAttribute( new XmlPickListAttribute( GameInfoProvider.PROJECT ) );
			ContactedTeams.AddComplexAttribute( teamPickList );
			AtWarWith.AddComplexAttribute( teamPickList );
			PermanentWarPeaceWith.AddComplexAttribute( teamPickList );
			OpenBordersWith.AddComplexAttribute( teamPickList );
			DefensivePactsWith.AddComplexAttribute( teamPickList );
		}

		public int GetIndex( Field<Team, int> field )
		{
			// Unlike GetDescription, this reads Game.Value without a null check.
			return Game.Value.Teams.Value.IndexOf( this );
		}

		public string GetDescription( Field<Team, string> field )
		{
			// Sometimes team descriptions are requested after the team has been removed from the game,
			// so check for this condition and return appropriately.

			if( Game.Value == null )
				return "(Deleted)";

			int index = Game.Value.Teams.Value.IndexOf( this );
			// For example, a team at position 2 in the game's Teams list is described as "[2] -
			// Team 2".
			return "["+index+"] - Team "+index;
		}
	}
}

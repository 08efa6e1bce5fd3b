/*
 * Registers the adapters that save and load a team's reveal-map flag, its technologies and
 * projects, and its five relation lists, each container written as repeated line items under the
 * key given. Index, Description, OtherTeams and Game get no adapter in this list.
 */
using Foundation;
using Civ4EditorModel.Wbs.Persist;

namespace Civ4EditorModel.Wbs
{
	public class TeamPersistence : Civ4Persistence<Team>
	{
		public TeamPersistence()
		{
			Adapters.Add( AdapterFactory.NewNameValueAdapter( Team.type.RevealMap ) );
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Team, Civ4Info>( Team.type.Technologies, "Tech" ) );
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Team, Civ4Info>( Team.type.Projects, "ProjectType" ) );
			// Relation lists hold Team references rather than game info entries, hence the Team
			// element type.
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Team, Team>( Team.type.ContactedTeams, "ContactedWithTeam" ) );
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Team, Team>( Team.type.AtWarWith, "AtWar" ) );
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Team, Team>( Team.type.PermanentWarPeaceWith, "PermanentWarPeace" ) );
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Team, Team>( Team.type.OpenBordersWith, "OpenBordersWithTeam" ) );
			Adapters.Add( AdapterFactory.NewLineItemContainerAdapter<Team, Team>( Team.type.DefensivePactsWith, "DefensivePactWithTeam" ) );
		}
	}
}

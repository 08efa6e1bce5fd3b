/*
 * Each test gets a fresh scenario from DefaultConcept Create and checks one group of model rules.
 * These cover map resizing and MapChanged, the latitudes that follow WrapX, civics and attitudes,
 * positional index and description, and which lists the pick lists return.
 */
using System.Collections.Generic;
using System.Linq;
using Civ4EditorModel.Wbs;
using Civ4MapGenerator.GameInfo;
using Civ4MapGenerator.Wbs;
using Foundation;
using Xunit;

namespace Civ4Editor.Tests
{
	public class ModelRulesTest
	{
		/// <summary>
		/// Field initializers run in the order they are declared, so the infos are loaded before
		/// Create builds the scenario.
		/// </summary>
		private readonly GameInfoProvider provider = GameInfos.Load();
		private readonly WorldBuilderSave wbs = DefaultConcept<WorldBuilderSave>.Create();

		[Fact]
		public void ShrinkingTheMapKeepsThePlotsThatFit()
		{
			Civ4Map map = wbs.Map.Value;
			Plot inside = map[2, 3];
			Plot outside = map[8, 1];

			// Shrinking to 5 keeps plots with x below 5 as the same objects. Growing back to 10
			// must return the very plot that was at [8,1], so the dropped plots are kept rather
			// than rebuilt.
			map.Width.Value = 5;

			Assert.Same(inside, map[2, 3]);
			Assert.NotSame(outside, map[4, 1]);
			map.Width.Value = 10;
			Assert.Same(outside, map[8, 1]);
		}

		[Fact]
		public void MapRaisesMapChangedAndFollowsWrapX()
		{
			Civ4Map map = wbs.Map.Value;
			Plot plot = map[1, 1];
			List<Plot> changes = new List<Plot>();
			// MapChanged passes the changed plot, or null for a change to the whole map; the
			// height change gives null and the terrain change gives the plot.
			map.MapChanged += (changed, changedPlot) => changes.Add(changedPlot);

			map.Height.Value = 6;
			plot.TerrainType.Value = provider.Find(GameInfoProvider.TERRAINTYPE, "TERRAIN_DESERT");
			Assert.Equal(new[] { null, plot }, changes);

			Plot next = map[2, 1];
			// Once a plot is removed from Plots, its changes no longer raise MapChanged, while a
			// plot still in the list does.
			map.Plots.Value.Remove(plot);
			map.Plots.Value.ResetBindings();
			changes.Clear();
			plot.TerrainType.Value = provider.Find(GameInfoProvider.TERRAINTYPE, "TERRAIN_SNOW");
			next.TerrainType.Value = provider.Find(GameInfoProvider.TERRAINTYPE, "TERRAIN_SNOW");
			Assert.Equal(new[] { next }, changes);

			// Turning WrapX off sets both latitudes to 0, and turning it on sets 90 and -90. After
			// the top latitude is edited to 40, turning WrapX on leaves 40 and 0 as they are.
			map.WrapX.Value = false;
			Assert.Equal(0, map.TopLatitude.Value);
			Assert.Equal(0, map.BottomLatitude.Value);
			map.WrapX.Value = true;
			Assert.Equal(90, map.TopLatitude.Value);
			Assert.Equal(-90, map.BottomLatitude.Value);

			map.WrapX.Value = false;
			map.TopLatitude.Value = 40;
			map.WrapX.Value = true;
			Assert.Equal(40, map.TopLatitude.Value);
			Assert.Equal(0, map.BottomLatitude.Value);
		}

		[Fact]
		public void PlayerKeepsOneCivicPerOptionAndOneAttitudePerPlayer()
		{
			Player player = wbs.Players.Value[0];
			// Despotism and Monarchy fill the same civic option, so adding Monarchy drops
			// Despotism while Decentralization stays and keeps its place.
			player.Civics.Value.Add(provider.Find(GameInfoProvider.CIVIC, "CIVIC_DESPOTISM"));
			player.Civics.Value.Add(provider.Find(GameInfoProvider.CIVIC, "CIVIC_DECENTRALIZATION"));
			player.Civics.Value.Add(provider.Find(GameInfoProvider.CIVIC, "CIVIC_MONARCHY"));
			Assert.Equal(new[] { "CIVIC_DECENTRALIZATION", "CIVIC_MONARCHY" }, player.Civics.Value.Select(civic => civic.Type.Value));

			Player other = wbs.Players.Value[1];
			// The first call makes an attitude with amount 0, owned by the asking player; later
			// calls return that same object, so only one entry exists.
			PlayerValue attitude = player.GetPlayerAttitude(other);
			Assert.Equal(0, attitude.Amount.Value);
			Assert.Same(player, attitude.Player.Value);
			attitude.Amount.Value = 3;
			Assert.Same(attitude, player.GetPlayerAttitude(other));
			Assert.Single(player.PlayerAttitudes.Value);

			// The asking player is left out of OtherPlayers, and the game still has three players,
			// so leaving it out does not remove it from the game.
			Assert.Equal(new[] { other, wbs.Players.Value[2] }, player.OtherPlayers.Value);
			Assert.Equal(3, wbs.Players.Value.Count);
		}

		[Fact]
		public void IndexAndDescriptionFollowThePositionInTheGame()
		{
			Player player = wbs.Players.Value[2];
			Assert.Equal(2, player.Index.Value);
			// The description is "[index] - name"; the default name "Player 2" gives way to
			// CivShortDescription once that is set.
			Assert.Equal("[2] - Player 2", player.Description.Value);
			player.CivShortDescription.Value = "Mali";
			Assert.Equal("[2] - Mali", player.Description.Value);

			Team removed = wbs.Teams.Value[0];
			Team team = wbs.Teams.Value[2];
			Assert.Equal("[2] - Team 2", team.Description.Value);
			// Removing the first team moves team 2 to index 1 and renames its default to "Team 1";
			// the removed team reads "(Deleted)".
			wbs.Teams.Value.Remove(removed);
			Assert.Equal(1, team.Index.Value);
			Assert.Equal("[1] - Team 1", team.Description.Value);
			Assert.Equal("(Deleted)", removed.Description.Value);
		}

		[Fact]
		public void PickListsGiveTheGameInfosAndTheGamesTeamsAndPlayers()
		{
			Civ4Map map = wbs.Map.Value;
			// Same checks identity, so each pick list must be the source list itself and not a
			// copy.
			Assert.Same(provider.GetGameInfos(GameInfoProvider.SEALEVEL), PickList<Civ4Info>.GetPickList(map.SeaLevel));

			Team team = wbs.Teams.Value[0];
			// AtWarWith holds a container of teams, so the element type is given explicitly
			// through GetPickListExplicit.
			Assert.Same(wbs.Game.Value.Teams.Value, PickList<Team>.GetPickListExplicit(team.AtWarWith).Elements);

			City city = DefaultConcept<City>.Create();
			city.CityOwner.Value = wbs.Players.Value[0];
			// The owner is set first, and the test then expects the game's own player list.
			Assert.Same(wbs.Game.Value.Players.Value, PickList<Player>.GetPickList(city.CityOwner));
		}
	}
}

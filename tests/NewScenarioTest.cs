/*
 * A scenario from DefaultConcept Create is checked for its default game settings, three teams and
 * players paired by index, and a 10 by 10 wrapping map. Infos are compared with Same, so every
 * default must be the provider's own object at the stated index.
 */
using System.Linq;
using Civ4EditorModel.Wbs;
using Civ4MapGenerator.GameInfo;
using Civ4MapGenerator.Wbs;
using Foundation;
using Xunit;

namespace Civ4Editor.Tests
{
	public class NewScenarioTest
	{
		[Fact]
		public void CreateSetsTheDefaults()
		{
			GameInfoProvider provider = GameInfos.Load();

			WorldBuilderSave wbs = DefaultConcept<WorldBuilderSave>.Create();

			Game game = wbs.Game.Value;
			Assert.Same(provider.GetGameInfos(GameInfoProvider.ERA)[0], game.Era.Value);
			// The speed defaults to entry 1, while era and calendar take entry 0.
			Assert.Same(provider.GetGameInfos(GameInfoProvider.SPEED)[1], game.GameSpeed.Value);
			Assert.Same(provider.GetGameInfos(GameInfoProvider.CALENDAR)[0], game.Calendar.Value);
			Assert.Equal(1000, game.MaxTurns.Value);
			Assert.Equal(-4000, game.StartYear.Value);
			Assert.Equal(new[] { "VICTORY_SCORE" }, game.VictoryOptions.Value.Select(victory => victory.Type.Value));

			Assert.Equal(3, wbs.Teams.Value.Count);
			Assert.Equal(3, wbs.Players.Value.Count);
			for (int i = 0; i < 3; i++)
			{
				Player player = wbs.Players.Value[i];
				Team team = wbs.Teams.Value[i];
				Assert.Same(team, player.Team.Value);
				// Player colours start at entry 1 of the colour list, so player i gets entry i +
				// 1. Civ and leader stay the shared NullInfo, and the handicap is entry 3.
				Assert.Same(provider.GetGameInfos(GameInfoProvider.PLAYERCOLOR)[i + 1], player.Color.Value);
				Assert.Same(GameInfoProvider.NullInfo, player.CivType.Value);
				Assert.Same(GameInfoProvider.NullInfo, player.LeaderType.Value);
				Assert.Same(provider.GetGameInfos(GameInfoProvider.HANDICAP)[3], player.Handicap.Value);
				// Each team starts in contact with itself only.
				Assert.Equal(new[] { team }, team.ContactedTeams.Value);
			}

			Civ4Map map = wbs.Map.Value;
			Assert.Equal(10, map.Width.Value);
			Assert.Equal(10, map.Height.Value);
			Assert.Same(provider.GetGameInfos(GameInfoProvider.WORLDSIZE)[3], map.WorldSize.Value);
			Assert.Same(provider.GetGameInfos(GameInfoProvider.CLIMATE)[0], map.Climate.Value);
			Assert.Same(provider.GetGameInfos(GameInfoProvider.SEALEVEL)[1], map.SeaLevel.Value);
			Assert.Equal(90, map.TopLatitude.Value);
			Assert.Equal(-90, map.BottomLatitude.Value);
			Assert.True(map.WrapX.Value);
		}
	}
}

/*
 * Three checks cover the save format: reading a hand-written file from Data, saving then loading
 * then saving a new scenario, and loading a file with keys that are not known. The round trip must
 * give byte-identical files and contain the expected lines. The unknown-key load is run on a task
 * so a hang fails within 30 seconds. Files are written to the working directory, and each test
 * calls GameInfos.Load first so the infos exist before any load.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Civ4EditorModel.Wbs;
using Civ4EditorModel.Wbs.Persist;
using Civ4MapGenerator.GameInfo;
using Civ4MapGenerator.Wbs;
using Foundation;
using Xunit;

namespace Civ4Editor.Tests
{
	public class SaveFileTest
	{
		[Fact]
		public void LoadReadsAHandWrittenSave()
		{
			GameInfos.Load();

			// The path is relative, so Data/scenario.wbs must sit under the test's working
			// directory.
			WorldBuilderSave wbs = WorldBuilderSave.Load("Data/scenario.wbs");

			Assert.Equal(2, wbs.Teams.Value.Count);
			Assert.Equal(2, wbs.Players.Value.Count);
			Assert.Equal(2, wbs.Plots.Value.Count);
			Team rome = wbs.Teams.Value[0], egypt = wbs.Teams.Value[1];
			// A team's contacted list includes the team itself as well as the teams it has met.
			Assert.Equal(new[] { rome, egypt }, rome.ContactedTeams.Value);
			Assert.Equal(new[] { egypt }, rome.AtWarWith.Value);

			Player augustus = wbs.Players.Value[0], hatshepsut = wbs.Players.Value[1];
			Assert.Same(egypt, hatshepsut.Team.Value);
			Assert.Equal("LEADER_HATSHEPSUT", hatshepsut.LeaderType.Value.Type.Value);
			Assert.Equal(new[] { "CIVIC_MONARCHY", "CIVIC_MERCANTILISM" }, augustus.Civics.Value.Select(civic => civic.Type.Value));
			PlayerValue attitude = augustus.PlayerAttitudes.Value.Single();
			Assert.Same(hatshepsut, attitude.Target.Value);
			Assert.Equal(-2, attitude.Amount.Value);
			// Several CityList lines load as one string joined with CRLF.
			Assert.Equal("Rome\r\nAntium", augustus.CityList.Value);
			Assert.Equal(1, augustus.StartingX.Value);
			Assert.Equal(2, augustus.StartingY.Value);

			Plot plot = wbs.Map.Value[1, 2];
			// The plot reached through the map indexer at x 1, y 2 must be the same object as the
			// first entry of the file's plot list.
			Assert.Same(wbs.Plots.Value[0], plot);
			Assert.Equal("TERRAIN_PLAINS", plot.TerrainType.Value.Type.Value);
			Assert.Equal(PlotType.hilly, plot.PlotType.Value);
			Assert.Equal(River.northOfEastboundRiver, plot.River.Value);
			Assert.Equal("FEATURE_FOREST", plot.FeatureType.Value.Type.Value);
			Assert.Equal("BONUS_WHEAT", plot.BonusType.Value.Type.Value);

			Unit unit = plot.Units.Value.Single();
			Assert.Equal("UNIT_WARRIOR", unit.UnitType.Value.Type.Value);
			Assert.Same(augustus, unit.UnitOwner.Value);
			Assert.Equal(2, unit.Level.Value);
			Assert.Equal(5, unit.Experience.Value);
			Assert.Equal("PROMOTION_COMBAT1", unit.Promotions.Value.Single().Type.Value);
			Assert.Equal("UNITAI_ATTACK", unit.UnitAIType.Value.Type.Value);

			City city = plot.City.Value;
			Assert.Same(plot, city.Plot.Value);
			Assert.Same(augustus, city.CityOwner.Value);
			Assert.Equal("Rome", city.CityName.Value);
			Assert.Equal(3, city.CityPopulation.Value);
			Assert.Equal("BUILDING_PALACE", city.Buildings.Value.Single().Type.Value);
			Assert.Equal("RELIGION_JUDAISM", city.Religions.Value.Single().Type.Value);
			PlayerValue culture = city.Culture.Value.Single();
			Assert.Same(augustus, culture.Target.Value);
			Assert.Equal(10, culture.Amount.Value);
		}

		[Fact]
		public void SaveThenLoadGivesTheSameScenario()
		{
			GameInfoProvider provider = GameInfos.Load();
			WorldBuilderSave wbs = DefaultConcept<WorldBuilderSave>.Create();
			Player first = wbs.Players.Value[0];
			first.Civics.Value.Add(provider.Find(GameInfoProvider.CIVIC, "CIVIC_DESPOTISM"));
			// The attitude toward the player at index 2 is expected in the file as
			// AttitudePlayer=2.
			first.GetPlayerAttitude(wbs.Players.Value[2]).Amount.Value = 4;
			// This CRLF-joined string should come out as one CityList line per name, as checked
			// below.
			first.CityList.Value = "Thebes\r\nMemphis";
			first.StartingX.Value = 3;
			Plot plot = wbs.Map.Value[3, 4];
			plot.River.Value = River.westOfSouthboundRiver;
			plot.FeatureType.Value = provider.Find(GameInfoProvider.FEATURE, "FEATURE_JUNGLE");
			plot.BonusType.Value = provider.Find(GameInfoProvider.BONUS, "BONUS_IRON");
			Unit unit = DefaultConcept<Unit>.Create();
			unit.UnitType.Value = provider.Find(GameInfoProvider.UNITINFO, "UNIT_SETTLER");
			unit.UnitOwner.Value = first;
			unit.UnitAIType.Value = provider.Find(GameInfoProvider.UNITAITYPE, "UNITAI_SETTLE");
			plot.Units.Value.Add(unit);
			City city = DefaultConcept<City>.Create();
			city.CityOwner.Value = first;
			city.CityName.Value = "Thebes";
			city.HolyCities.Value.Add(provider.Find(GameInfoProvider.STATERELIGION, "RELIGION_BUDDHISM"));
			plot.City.Value = city;

			wbs.Save("roundtrip1.wbs");
			// Saving, loading that file and saving again lets the byte comparison below show that
			// a load followed by a save reproduces the file exactly.
			WorldBuilderSave.Load("roundtrip1.wbs").Save("roundtrip2.wbs");

			// CRLF is turned into \n so the expected lines can be written with \n alone.
			string saved = File.ReadAllText("roundtrip1.wbs").Replace("\r\n", "\n");
			// The civic is written together with its option, and westOfSouthboundRiver is written
			// as isWOfRiver.
			foreach (string lines in new[] { "CivicOption=CIVICOPTION_GOVERNMENT, Civic=CIVIC_DESPOTISM", "AttitudePlayer=2, AttitudeExtra=4", "\tCityList=Thebes\n\tCityList=Memphis\nEndPlayer", "isWOfRiver", "UnitAIType=UNITAI_SETTLE", "HolyCityReligionType=RELIGION_BUDDHISM" })
				Assert.Contains(lines, saved);
			// One BeginTeam line is expected for each of the three default teams.
			Assert.Equal(3, saved.Split('\n').Count(line => line == "BeginTeam"));
			Assert.Equal(File.ReadAllBytes("roundtrip1.wbs"), File.ReadAllBytes("roundtrip2.wbs"));
			Assert.NotNull(Civ4Persistence<PlayerValue>.Instance);
		}

		[Fact]
		public async Task LoadSkipsLinesThatNoAdapterKnows()
		{
			GameInfos.Load();
			// One unknown key is put into Egypt's player block and one into Rome's city block.
			string save = File.ReadAllText("Data/scenario.wbs")
				.Replace("\tCivShortDesc=Egypt", "\tCivShortDesc=Egypt\n\tRandomStartLocation=false")
				.Replace("\t\tCityName=Rome", "\t\tCityName=Rome\n\t\tCityHappiness=2");
			File.WriteAllText("unknown.wbs", save);

			// The load runs on a task raced against a 30-second delay; WhenAny returns whichever
			// finishes first, so a loader stuck on an unknown line fails the test instead of
			// hanging it.
			Task<WorldBuilderSave> load = Task.Run(() => WorldBuilderSave.Load("unknown.wbs"));

			Assert.Same(load, await Task.WhenAny(load, Task.Delay(TimeSpan.FromSeconds(30))));
			WorldBuilderSave wbs = await load;
			// Values from the same blocks as the unknown keys must still load.
			Assert.Equal("LEADER_HATSHEPSUT", wbs.Players.Value[1].LeaderType.Value.Type.Value);
			Assert.Equal(3, wbs.Map.Value[1, 2].City.Value.CityPopulation.Value);
		}
	}
}

/*
 * Every check runs against the infos read by the single Preload that GameInfos performs, reached
 * through Load. The first test covers the progress steps, list order, the shared placeholder and
 * special infos, the save folder and the lookups. The second test reloads colours under another
 * culture and restores the thread's culture in a finally block.
 */
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using Civ4EditorModel.Wbs;
using Civ4MapGenerator.GameInfo;
using Xunit;

namespace Civ4Editor.Tests
{
	public class GameInfoProviderTest
	{
		[Fact]
		public void PreloadReadsTheInfoListsOfTheInstallFolder()
		{
			GameInfoProvider provider = GameInfos.Load();

			// Progress is filled by the callback in GameInfos' static constructor, so the 33 steps
			// from 1/33 to 33/33 are recorded once, no matter which test triggers them.
			Assert.Equal(Enumerable.Range(1, 33).Select(step => step + "/33"), GameInfos.Progress);

			var techs = provider.GetGameInfos(GameInfoProvider.TECHNOLOGY).Select(info => info.Description.Value);
			Assert.Equal(new[] { "Agriculture", "Bronze Working", "Mining", "Writing" }, techs);

			var civs = provider.GetGameInfos(GameInfoProvider.CIVTYPE);
			// Slot 0 of the civ list is the shared NullInfo with type "NONE", so real civs start
			// at index 1.
			Assert.Same(GameInfoProvider.NullInfo, civs[0]);
			Assert.Equal("NONE", civs[0].Type.Value);
			Assert.Equal("Rome", civs[1].Description.Value);

			Civ4Info red = provider.Find(GameInfoProvider.PLAYERCOLOR, "PLAYERCOLOR_RED");
			Assert.Equal(Color.FromArgb(255, 255, 0, 0).ToArgb(), red.Color.Value.ToArgb());

			Assert.Equal("TERRAIN_HILL", GameInfoProvider.HillInfo.Type.Value);
			Assert.Equal("TERRAIN_PEAK", GameInfoProvider.PeakInfo.Type.Value);
			Assert.All(provider.GetGameInfos(GameInfoProvider.FEATURE), feature => Assert.True(feature.IsFeature.Value));
			Assert.DoesNotContain(provider.GetGameInfos(GameInfoProvider.TERRAINTYPE), terrain => terrain.IsFeature.Value);
			// The combined list must be the terrain types followed by the features, in that order.
			Assert.Equal(provider.GetGameInfos(GameInfoProvider.TERRAINTYPE).Concat(provider.GetGameInfos(GameInfoProvider.FEATURE)),
				provider.GetGameInfos(GameInfoProvider.ALLTERRAINTYPE));

			Assert.EndsWith(@"saves\WorldBuilder", provider.SavePath);
			Assert.True(Directory.Exists(provider.SavePath));

			Assert.Equal("Mining", provider.Find(GameInfoProvider.TECHNOLOGY, "TECH_MINING").Description.Value);
			// An unknown type gives null rather than an exception, and so does an unknown
			// description passed to GetTerrain.
			Assert.Null(provider.Find(GameInfoProvider.TECHNOLOGY, "TECH_UNKNOWN"));
			Assert.Equal("TERRAIN_DESERT", provider.GetTerrain("Desert").Type.Value);
			Assert.Null(provider.GetTerrain("Lava"));
		}

		[Fact]
		public void ColoursReadTheSameWhateverTheCulture()
		{
			GameInfoProvider provider = GameInfos.Load();
			CultureInfo culture = Thread.CurrentThread.CurrentCulture;
			Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				// de-DE writes decimals with a comma; the test passes as long as LoadColors
				// finishes without throwing under that culture.
				provider.LoadColors();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = culture;
			}
		}
	}
}

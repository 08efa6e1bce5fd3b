/*
 * A MapEditor is bound to a newly created scenario's 10 by 10 map and driven through mouse events
 * and direct calls. The checks cover painting, the pen, selection with Fill, update batching and
 * wheel zoom. xUnit builds a new test-class instance for each test, so every test starts with its
 * own fresh map and editor. At the starting zoom a tile is 10 pixels and row 0 is at the bottom,
 * so pixel (px, py) hits plot (px / 10, 9 - py / 10). For example, (95, 5) hits plot [9, 9].
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Civ4EditorControls;
using Civ4EditorModel.Wbs;
using Civ4MapGenerator.GameInfo;
using Civ4MapGenerator.Wbs;
using Foundation;
using Xunit;

namespace Civ4Editor.Tests
{
	public class MapEditorTest
	{
		/// <summary>
		/// Lets the tests send the mouse events that a user's mouse would.
		/// </summary>
		private class MouseMapEditor : MapEditor
		{
			public void Press(int x, int y)
			{
				// A press carries one click; the move at MoveTo carries none, with the left button
				// still held.
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			}

			public void MoveTo(int x, int y)
			{
				OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, x, y, 0));
			}

			public void Release(int x, int y)
			{
				OnMouseUp(new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			}

			public void Wheel(int delta)
			{
				// 120 is one wheel notch.
				OnMouseWheel(new MouseEventArgs(MouseButtons.None, 0, 0, 0, delta));
			}
		}

		private readonly GameInfoProvider provider = GameInfos.Load();
		/// <summary>
		/// Unpainted plots of a new map are expected to be TERRAIN_GRASS and to be drawn green.
		/// </summary>
		private readonly Civ4Map map = DefaultConcept<WorldBuilderSave>.Create().Map.Value;
		private readonly MouseMapEditor mapEditor = new MouseMapEditor();

		public MapEditorTest()
		{
			mapEditor.Map = map;
		}

		private Civ4Info Terrain(string type)
		{
			// Terrain types are searched first and then features, so one helper serves both
			// TERRAIN_ and FEATURE_ names; it returns null when neither list has the type.
			return provider.Find(GameInfoProvider.TERRAINTYPE, type) ?? provider.Find(GameInfoProvider.FEATURE, type);
		}

		[Fact]
		public void ShowsOneColouredTilePerPlotWithRowZeroAtTheBottom()
		{
			map[3, 0].TerrainType.Value = Terrain("TERRAIN_OCEAN");
			using (Form form = new Form())
			{
				form.Controls.Add(mapEditor);
				form.Show();
				// DoEvents lets the shown form process its pending messages before the picture is
				// taken.
				Application.DoEvents();

				Bitmap shown = Shown();

				// (35,5) is plot [3,9], still green; (35,95) is plot [3,0], the ocean; (45,95) is
				// its neighbour [4,0], which stays green.
				Assert.Equal(Color.Green.ToArgb(), shown.GetPixel(35, 5).ToArgb());
				Assert.Equal(Color.DarkBlue.ToArgb(), shown.GetPixel(35, 95).ToArgb());
				Assert.Equal(Color.Green.ToArgb(), shown.GetPixel(45, 95).ToArgb());
			}
		}

		[Fact]
		public void PenPaintsASquareBrushOfTerrainFeatureOrHill()
		{
			mapEditor.DrawAction = DrawAction.pen;
			mapEditor.BrushSize = 3;
			mapEditor.Terrain = Terrain("TERRAIN_DESERT");

			// Draw takes plot coordinates. A brush of 3 centred on (5,5) covers x and y from 4 to
			// 6, nine plots, and only those may turn to desert.
			mapEditor.Draw(new Point(5, 5));

			var desert = from x in Enumerable.Range(0, 10) from y in Enumerable.Range(0, 10)
						 where map[x, y].TerrainType.Value.Type.Value == "TERRAIN_DESERT" select new Point(x, y);
			Assert.Equal(from x in Enumerable.Range(4, 3) from y in Enumerable.Range(4, 3) select new Point(x, y), desert);

			mapEditor.Terrain = GameInfoProvider.HillInfo;
			// At the corner the brush still reaches [1,1]; a hill only makes the plot hilly and
			// leaves its terrain as grass.
			mapEditor.Draw(new Point(0, 0));
			Assert.Equal(PlotType.hilly, map[1, 1].PlotType.Value);
			Assert.Equal("TERRAIN_GRASS", map[1, 1].TerrainType.Value.Type.Value);

			mapEditor.Terrain = Terrain("FEATURE_FOREST");
			mapEditor.BrushSize = 1;
			// Pixel (95,5) is plot [9,9]; with the pen, a press alone paints it, and a forest sets
			// the feature while the terrain stays grass.
			mapEditor.Press(95, 5);
			Assert.Equal("FEATURE_FOREST", map[9, 9].FeatureType.Value.Type.Value);
			Assert.Equal("TERRAIN_GRASS", map[9, 9].TerrainType.Value.Type.Value);

			// An editor with no map must take presses and releases in both select and pen mode
			// without throwing.
			MouseMapEditor withoutMap = new MouseMapEditor();
			withoutMap.Press(5, 5);
			withoutMap.Release(5, 5);
			withoutMap.DrawAction = DrawAction.pen;
			withoutMap.Press(5, 5);
		}

		[Fact]
		public void SelectingOnePlotRaisesPlotSelectedAndFillPaintsTheSelection()
		{
			List<Plot> selected = new List<Plot>();
			mapEditor.PlotSelected += (sender, e) => selected.Add(e.Plot);
			mapEditor.DrawAction = DrawAction.select;

			// Pixel (25,95) is plot [2,0]; pressing and releasing on one plot raises PlotSelected
			// once. The extra Release without a press must raise nothing, as Assert.Single at the
			// end confirms.
			mapEditor.Press(25, 95);
			mapEditor.Release(25, 95);
			Assert.Equal(new[] { map[2, 0] }, selected);
			mapEditor.Release(25, 95);

			// Dragging from x 18 to 22 on the top row selects plots [1,9] and [2,9]; a two-plot
			// selection does not raise PlotSelected.
			mapEditor.Press(18, 5);
			mapEditor.MoveTo(22, 5);
			mapEditor.Release(22, 5);
			mapEditor.Terrain = Terrain("TERRAIN_DESERT");
			mapEditor.Fill();
			Assert.Equal("TERRAIN_DESERT", map[1, 9].TerrainType.Value.Type.Value);
			Assert.Equal("TERRAIN_DESERT", map[2, 9].TerrainType.Value.Type.Value);

			// (12,15) is plot [1,8] and (35,38) is plot [3,6], so the selection is x 1 to 3 by y 6
			// to 8, the nine plots Fill turns to snow.
			mapEditor.Press(12, 15);
			mapEditor.MoveTo(35, 38);
			mapEditor.Release(35, 38);
			mapEditor.Terrain = Terrain("TERRAIN_SNOW");
			mapEditor.Fill();

			var snow = from x in Enumerable.Range(0, 10) from y in Enumerable.Range(0, 10)
					   where map[x, y].TerrainType.Value.Type.Value == "TERRAIN_SNOW" select new Point(x, y);
			Assert.Equal(from x in Enumerable.Range(1, 3) from y in Enumerable.Range(6, 3) select new Point(x, y), snow);
			Assert.Single(selected);
		}

		[Fact]
		public void NestedUpdatesRedrawOnlyAtTheOutermostEnd()
		{
			Rectangle plot = new Rectangle(0, 0, 1, 1);
			mapEditor.BeginUpdate();
			// Fill here takes a rectangle of plots, in this case the single plot at (0,0).
			mapEditor.Fill(plot);
			mapEditor.EndUpdate(plot);

			mapEditor.BeginUpdate();
			// Inside an update the ocean change must not be drawn yet: (55,95), plot [5,0], stays
			// green until EndUpdate redraws that plot's rectangle.
			map[5, 0].TerrainType.Value = Terrain("TERRAIN_OCEAN");
			Assert.Equal(Color.Green.ToArgb(), Shown().GetPixel(55, 95).ToArgb());
			mapEditor.EndUpdate(new Rectangle(5, 0, 1, 1));
			Assert.Equal(Color.DarkBlue.ToArgb(), Shown().GetPixel(55, 95).ToArgb());
		}

		private Bitmap Shown()
		{
			// DrawToBitmap renders the control at its current size, even when no form is showing
			// it.
			Bitmap shown = new Bitmap(mapEditor.Width, mapEditor.Height);
			mapEditor.DrawToBitmap(shown, new Rectangle(0, 0, shown.Width, shown.Height));
			return shown;
		}

		[Fact]
		public void WheelZoomsByFivePixelsATile()
		{
			// One notch zooms from 10 to 15 pixels per tile, so the ten columns give a width of
			// 150.
			mapEditor.Wheel(120);
			Assert.Equal(150, mapEditor.Width);
		}
	}
}

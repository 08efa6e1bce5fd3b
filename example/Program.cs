/*
 * Steps run in a fixed order: infos are preloaded, a scenario is loaded or created, and then the
 * controls are wired to it. The file name and the WorldBuilderSave are captured by the Save
 * button's handler, so Save always writes back to the path chosen at start, even for a scenario
 * created new. The combo box, brush box and buttons only set the MapEditor's properties or call
 * its methods, and the MapEditor works on the map that was read once from wbs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Civ4EditorControls;
using Civ4EditorModel.Wbs;
using Civ4MapGenerator.GameInfo;
using Civ4MapGenerator.Wbs;
using Foundation;

namespace Example
{
	/// <summary>
	/// Plays the editor program's part: reads the game infos, opens the save file named on the
	/// command line or starts a new scenario, and shows its map in a MapEditor with a tool strip.
	/// </summary>
	static class Program
	{
		[STAThread]
		static void Main(string[] args)
		{
			// Preload is called before anything below reads game infos, such as the load, Create
			// and the terrain list. Each progress step is printed as current/total followed by the
			// message.
			GameInfoProvider.Preload((current, total, message) => Console.WriteLine(current + "/" + total + " " + message));
			// With no argument the name "scenario.wbs" is used, relative to the working directory.
			// If that file is missing, Create makes a fresh scenario (Initialize, then Created),
			// and Save later writes it under that name.
			string file = args.Length > 0 ? args[0] : "scenario.wbs";
			WorldBuilderSave wbs = File.Exists(file) ? WorldBuilderSave.Load(file) : DefaultConcept<WorldBuilderSave>.Create();

			Form form = new Form { Text = file, Width = 640, Height = 480 };
			// The map is read from the field once, here, so the editor keeps this map object.
			MapEditor mapEditor = new MapEditor { Map = wbs.Map.Value };
			// Location is turned into text by ValueAs<string>, which passes the field's value
			// through Convert.ChangeType.
			mapEditor.PlotSelected += (sender, e) => form.Text = "(" + e.Plot.Location.ValueAs<string>() + ") " + e.Plot.TerrainType.Value.Description.Value;
			// The editor sits in an auto-scrolling panel rather than on the form, so a map larger
			// than the window can be scrolled.
			Panel panel = new Panel { Dock = DockStyle.Fill, AutoScroll = true };
			panel.Controls.Add(mapEditor);

			// The list holds terrain types followed by features, and the combo box gets their
			// descriptions in that same order, so SelectedIndex indexes this list directly.
			List<Civ4Info> terrains = GameInfoProvider.Instance.GetGameInfos(GameInfoProvider.TERRAINTYPE)
				.Concat(GameInfoProvider.Instance.GetGameInfos(GameInfoProvider.FEATURE)).ToList();
			ToolStripComboBox terrain = new ToolStripComboBox { DropDownStyle = ComboBoxStyle.DropDownList };
			terrain.Items.AddRange(terrains.Select(info => info.Description.Value).ToArray());
			terrain.SelectedIndexChanged += (sender, e) => mapEditor.Terrain = terrains[terrain.SelectedIndex];
			ToolStripNumericUpDownItem brushSize = new ToolStripNumericUpDownItem();
			// NumericUpDown.Value is a decimal and is truncated to an int; the Minimum of 1 keeps
			// the brush from being zero or negative.
			brushSize.ValueChanged += (sender, e) => mapEditor.BrushSize = (int)((NumericUpDown)brushSize.Control).Value;
			((NumericUpDown)brushSize.Control).Minimum = 1;

			ToolStrip toolStrip = new ToolStrip();
			toolStrip.Items.Add(new ToolStripButton("Select", null, (sender, e) => mapEditor.DrawAction = DrawAction.select));
			toolStrip.Items.Add(new ToolStripButton("Pen", null, (sender, e) => mapEditor.DrawAction = DrawAction.pen));
			toolStrip.Items.Add(terrain);
			toolStrip.Items.Add(brushSize);
			toolStrip.Items.Add(new ToolStripButton("Fill", null, (sender, e) => mapEditor.Fill()));
			toolStrip.Items.Add(new ToolStripButton("Save", null, (sender, e) => wbs.Save(file)));

			// The Fill panel is added before the tool strip, so the strip, which docks at the top
			// by default, is laid out first and the panel fills what is left instead of sliding
			// under it.
			form.Controls.Add(panel);
			form.Controls.Add(toolStrip);
			// Run blocks until the form closes; nothing is saved on close, only through the Save
			// button.
			Application.Run(form);
		}
	}
}

/*
 * Shows a Civ4 map as a grid of colored tiles and lets the user select plots or paint terrain on
 * them with the mouse. DrawMap renders plots into an off-screen bitmap with map row 0 at the
 * bottom, and OnPaint copies that bitmap to the screen and then outlines the drag and selection
 * rectangles. Pen strokes go from Draw to Fill, which wraps its plot edits in BeginUpdate and
 * EndUpdate. The map's change event is unhooked during those edits, and afterwards only the union
 * of changed plots is redrawn. Whole-map changes and zooming resize the control and redraw every
 * plot.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Civ4MapGenerator.GameInfo;

namespace Civ4EditorControls
{
    /// <summary>
    /// Carries the plot handed to PlotSelected handlers.
    /// </summary>
    public class PlotEventArgs : EventArgs
    {
        Civ4EditorModel.Wbs.Plot plot;

        public PlotEventArgs(Civ4EditorModel.Wbs.Plot plot)
        {
            this.plot = plot;
        }

        public Civ4EditorModel.Wbs.Plot Plot
        {
            get { return plot; }
        }
    }

    public delegate void PlotEvent(object sender, PlotEventArgs e);

    public enum DrawAction
    {
        select,
        pen,
    }

    /// <summary>
    /// Two coordinate systems meet here: pixels, with Y growing downward, and plots, with Y growing
    /// upward from the bottom row; the ToMapCoordinates and ToPixelCoordinates pairs convert
    /// between them.
    /// </summary>
    public class MapEditor : UserControl
    {
        public event PlotEvent PlotSelected;
        
        private int brushSize = 1;

        //Multiply map values by a zoom factor to get pixel values
        private int tileWidth = 10;
        private int tileHeight = 10;

        /// <summary>
        /// Off-screen image of the whole map at the current tile size; DrawMap recreates it
        /// whenever its size no longer matches the map and tile size.
        /// </summary>
        Bitmap buffer;
        /// <summary>
        /// Drag rectangle in pixels, anchored at the press point; its width and height follow the
        /// cursor and may go negative. An all-zero rectangle means no drag is in progress.
        /// </summary>
        Rectangle focusBounds;
        /// <summary>
        /// Current selection in plot coordinates, with Top as its lowest map row; all-zero means
        /// nothing is selected. Fill() with no argument paints this area.
        /// </summary>
        Rectangle selectedBounds;
        Civ4EditorModel.Wbs.Civ4Map map;
        DrawAction drawAction;
        Civ4EditorModel.Wbs.Civ4Info terrain;
        bool mouseIsDown;
        Civ4EditorModel.Wbs.Plot selectedPlot;
        /// <summary>
        /// Set while DrawMap runs so that MapChanged and nested DrawMap calls return at once.
        /// </summary>
        bool drawingMap;
        /// <summary>
        /// Plots, in plot coordinates, changed inside a BeginUpdate/EndUpdate batch; DrawMap
        /// redraws only these, or every plot when the region is empty, and empties it afterwards.
        /// </summary>
        Region updateRegion = new Region();
        /// <summary>
        /// Nesting depth of BeginUpdate calls.
        /// </summary>
        int updateCount;

        private System.ComponentModel.IContainer components = null;

        public MapEditor()
        {
            // This call is required by the Windows.Forms Designer.
            InitializeComponent();
        }

        public Civ4EditorModel.Wbs.Plot SelectedPlot
        {
            get { return selectedPlot; }
        }

        public Civ4EditorModel.Wbs.Civ4Map Map
        {
            get { return map; }
            // Moves the change subscription from the old map to the new one, then calls MapChanged
            // directly so the control is sized and the bitmap drawn at once rather than at the
            // map's next change.
            set
            {
                if (map != null)
                    map.MapChanged -= new Civ4EditorModel.Wbs.MapChangedEvent(MapChanged);

                map = value;

                if (map != null)
                {
                    map.MapChanged += new Civ4EditorModel.Wbs.MapChangedEvent(MapChanged);
                    MapChanged(map, null);
                }
            }
        }

        public Civ4EditorModel.Wbs.Civ4Info Terrain
        {
            get { return terrain; }
            set { terrain = value; }
        }

        public int BrushSize
        {
            get { return brushSize; }
            set { brushSize = value; }
        }

        public DrawAction DrawAction
        {
            get { return drawAction; }
            set
            {
                if (drawAction == value)
                    return;

                // Switches on the mode being left: leaving select mode clears both the drag and
                // the selection outline, so no old selection remains for Fill() or OnPaint.
                switch (drawAction)
                {
                    case DrawAction.select:
                        selectedBounds = new Rectangle();
                        focusBounds = new Rectangle();
                        break;
                }

                this.drawAction = value;
            }
        }

        /// <summary>
        /// Ignores which plot changed and redraws the whole map, because emptying updateRegion
        /// makes DrawMap treat every plot as changed. Events raised while DrawMap itself is running
        /// are dropped.
        /// </summary>
        private void MapChanged(Civ4EditorModel.Wbs.Civ4Map map, Civ4EditorModel.Wbs.Plot plot)
        {
            if (drawingMap)
                return;

            this.Width = map.Width.Value * tileWidth;
            this.Height = map.Height.Value * tileHeight;

            updateRegion.MakeEmpty();
            DrawMap();
            this.Invalidate();
        }

        protected virtual void OnPlotSelected(Civ4EditorModel.Wbs.Plot plot)
        {
            if (PlotSelected != null)
                PlotSelected(this, new PlotEventArgs(plot));
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Left && map != null)
            {
                switch (drawAction)
                {
                    case DrawAction.select:
                        focusBounds = new Rectangle(e.X , e.Y, 0, 0);
                        break;

                    case DrawAction.pen:
                        // Paints at once so a click without movement still changes the plot under
                        // the cursor.
                        Draw(ToMapCoordinates(e.Location));
                        break;
                }

                // Only a left press with a map sets this, so pen strokes in OnMouseMove need that
                // press first.
                mouseIsDown = true;
            }

            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            mouseIsDown = false;

            switch (drawAction)
            {
                case DrawAction.select:
                    // A release with no press in select mode before it selects nothing.
                    if (focusBounds != new Rectangle())
                        SelectPlots();
                    focusBounds = new Rectangle();
                    break;

                case DrawAction.pen:
                    break;
            }

            base.OnMouseUp(e);
        }

        protected override void OnMouseEnter(EventArgs e)
        {
            // Takes keyboard focus when the cursor enters, so the control receives mouse wheel
            // events for zooming without a click.
            Select();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseMove(MouseEventArgs e) 
        {
            switch (drawAction)
            {
                case DrawAction.select:
                    if (focusBounds != new Rectangle())
                    {
                        // Sizes are measured from the anchor, so dragging up or left gives
                        // negative width or height.
                        focusBounds.Width = e.X - focusBounds.X;
                        focusBounds.Height = e.Y - focusBounds.Y;
                        this.Invalidate();
                    }
                    break;

                case DrawAction.pen:
                    if (mouseIsDown)
                    {
                        // Each move repaints the brush square under the cursor.
                        Draw(ToMapCoordinates(e.Location));
                    }
                    break;
            }

            base.OnMouseMove(e);
        }

        //Suppress background erasing while a map is shown
        protected override void WndProc(ref Message messg)
        {
            const int WM_ERASEBKGND = 0x0014;

            if (map != null && messg.Msg == WM_ERASEBKGND)
            {
                // Message number 0 is WM_NULL, which the base handler treats as a no-op, so the
                // background is not erased before OnPaint copies the bitmap over it.
                messg.Msg = 0;
            }

            base.WndProc(ref messg);
        }
        
        private void SelectPlots()
        {
            // Converts the pixel drag to plots, counting every touched plot. Only a one-plot
            // selection updates SelectedPlot and raises PlotSelected; larger ones are just
            // outlined. Example with 10 px tiles: a drag of (34,56,3,2) stays within one plot
            // column and row, giving width 1 and height 1.
            selectedBounds = ToMapCoordinates(focusBounds);
            this.Invalidate();

            if (selectedBounds.Width == 1 && selectedBounds.Height == 1)
            {
                selectedPlot = map[selectedBounds.Left, selectedBounds.Top];
                OnPlotSelected(selectedPlot);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (map == null) return;
            if (buffer == null) DrawMap();

            // Copies only the invalidated part of the bitmap; source and destination rectangles
            // are equal because the bitmap and the control share pixel coordinates.
            e.Graphics.DrawImage(buffer, e.ClipRectangle, e.ClipRectangle, GraphicsUnit.Pixel);

            if (focusBounds != new Rectangle())
            {
                ControlPaint.DrawFocusRectangle(e.Graphics, focusBounds);
            }

            if (selectedBounds != new Rectangle())
            {
                // selectedBounds is held in plots, so it is converted back to pixels before
                // outlining.
                using (Pen pen = new Pen(Brushes.Black))
                    e.Graphics.DrawRectangle(pen, ToPixelCoordinates(selectedBounds));
            }

            base.OnPaint(e);
        }

        /// <summary>
        /// Flips Y so pixel row 0 is the top map row. Example with 10 px tiles and 50 rows: pixel
        /// (25,15) becomes plot (2,48).
        /// </summary>
        public Point ToMapCoordinates(Point point)
        {
            point.X /= tileWidth;
            point.Y = map.Height.Value - 1 - point.Y / tileHeight;
            return point;
        }

        /// <summary>
        /// Each axis counts every tile from the one of the first pixel to the one of the last, so a
        /// partly covered tile counts. The location then moves down so Top is the lowest map row.
        /// Example with 10 px tiles and 50 rows: pixels (0,0,25,15) become plots X=0, Y=48, 3
        /// wide, 2 high.
        /// </summary>
        public Rectangle ToMapCoordinates(Rectangle rectangle)
        {
            rectangle.Width = rectangle.Right / tileWidth - rectangle.X / tileWidth + 1;
            rectangle.Height = rectangle.Bottom / tileHeight - rectangle.Y / tileHeight + 1;
            rectangle.Location = ToMapCoordinates(rectangle.Location);
            rectangle.Location = new Point(rectangle.Location.X, rectangle.Location.Y - (rectangle.Height - 1));
            return rectangle;
        }

        /// <summary>
        /// Returns the pixel at the plot's bottom-left corner, not its top-left: with 10 px tiles
        /// and 50 rows, plot (2,48) becomes (20,20), while that plot spans pixel rows 10 to 19.
        /// </summary>
        public Point ToPixelCoordinates(Point point)
        {
            point.X *= tileWidth;
            point.Y = (map.Height.Value - point.Y) * tileHeight;
            return point;
        }

        /// <summary>
        /// Moves up by the full height so the result covers the plots from Top upward. Example with
        /// 10 px tiles and 50 rows: plots (0,48,3,2) become pixels (0,0,30,20), the reverse of the
        /// example on ToMapCoordinates.
        /// </summary>
        public Rectangle ToPixelCoordinates(Rectangle rectangle)
        {
            rectangle.Location = ToPixelCoordinates(rectangle.Location);
            rectangle.Width *= tileWidth;
            rectangle.Height *= tileHeight;
            rectangle.Location = new Point(rectangle.X, rectangle.Location.Y - rectangle.Height);
            return rectangle;
        }

        public Rectangle ToPixelCoordinates(RectangleF rectangle)
        {
            // Truncates each float toward zero; DrawMap passes region bounds here, which are made
            // of whole plots.
            return ToPixelCoordinates(new Rectangle((int)rectangle.Left, (int)rectangle.Top, (int)rectangle.Width, (int)rectangle.Height));
        }

        private void DrawMap()
        {
            if (drawingMap)
                return;

            // Pens are created on each call only for their colors and brushes, and all are freed
            // in the finally block.
            Pen Ocean = new Pen(Brushes.DarkBlue);
            Pen Coast = new Pen(Brushes.Blue);
            Pen Grass = new Pen(Brushes.Green);
            Pen Plains = new Pen(Brushes.YellowGreen);
            Pen Desert = new Pen(Brushes.Yellow);
            Pen Tundra = new Pen(Brushes.LightBlue);
            Pen Snow = new Pen(Brushes.White);
            Pen Hill = new Pen(Brushes.LightGray);
            Pen Peak = new Pen(Brushes.Gray);
            Pen Forest = new Pen(Brushes.DarkGreen);
            Pen Jungle = new Pen(Brushes.DarkOliveGreen);
            Pen Ice = new Pen(Brushes.SkyBlue);
            Graphics g = null;

            drawingMap = true;

            try
            {
                // Reuses the bitmap while its size still matches; a zoom or a map of another size
                // forces a new, blank one, which the full redraw that follows such a change then
                // repaints.
                if (buffer == null || buffer.Width != map.Width.Value * tileWidth || buffer.Height != map.Height.Value * tileHeight)
                {
                    if (buffer != null)
                        buffer.Dispose();
                    buffer = new Bitmap(map.Width.Value * tileWidth, map.Height.Value * tileHeight);
                }

                g = Graphics.FromImage(buffer);
                Rectangle rect = new Rectangle();
                rect.Width = tileWidth;
                rect.Height = tileHeight;

                // When the update region is empty, a temporary region covering every plot is used
                // instead, giving a full redraw. It is in plot units because IsVisible below is
                // tested with plot indices.
                Region clip = updateRegion;
                if (clip.IsEmpty(g))
                    clip = new Region(new Rectangle(0, 0, map.Width.Value, map.Height.Value));

                int mapHeight = map.Height.Value;

                for (int y = 0; y < mapHeight; y++)
                {
                    for (int x = 0; x < map.Width.Value; x++)
                    {
                        if (!clip.IsVisible(x, y, g))
                            continue;

                        Civ4EditorModel.Wbs.Plot plot = map[x, y];

                        Pen drawTerrainColor = null;
                        string tType = plot.TerrainType.Value.Type.Value;
                        Civ4EditorModel.Wbs.PlotType plotType = plot.PlotType.Value;

                        if (tType == "TERRAIN_GRASS")
                            drawTerrainColor = Grass;
                        else if (tType == "TERRAIN_PLAINS")
                            drawTerrainColor = Plains;
                        else if (tType == "TERRAIN_DESERT")
                            drawTerrainColor = Desert;
                        else if (tType == "TERRAIN_TUNDRA")
                            drawTerrainColor = Tundra;
                        else if (tType == "TERRAIN_SNOW")
                            drawTerrainColor = Snow;
                        else if (tType == "TERRAIN_COAST")
                            drawTerrainColor = Coast;
                        else if (tType == "TERRAIN_OCEAN")
                            drawTerrainColor = Ocean;

                        // Plots whose terrain is none of the listed types get no fill or overlays,
                        // and their bitmap pixels keep whatever was drawn there before.
                        if (drawTerrainColor == null)
                            continue;
                        
                        rect.X = x * tileWidth;
                        // Row 0 is drawn at the bottom of the bitmap: with 50 rows and 10 px
                        // tiles, y=0 lands at pixel 490.
                        rect.Y = (mapHeight - 1 - y) * tileHeight;

                        g.FillRectangle(drawTerrainColor.Brush, rect);

                        // Fill plot layer (ice, forest, jungle)
                        if (plot.FeatureType.Value != null)
                        {
                            // An unlisted feature leaves the terrain pen selected, so the plot is
                            // hatched in its terrain's own color.
                            string fType = plot.FeatureType.Value.Type.Value;
                            if (fType == "FEATURE_ICE")
                                drawTerrainColor = Ice;
                            else if (fType == "FEATURE_FOREST")
                                drawTerrainColor = Forest;
                            else if (fType == "FEATURE_JUNGLE")
                                drawTerrainColor = Jungle;

                            // The transparent background keeps the terrain fill visible between
                            // the hatch dots.
                            HatchBrush overlayBrush = new HatchBrush(HatchStyle.Percent50, drawTerrainColor.Color, Color.Transparent); 
                            g.FillRectangle(overlayBrush, rect);                  
                            overlayBrush.Dispose();
                        }
                        
                        // Fill elevation layer (hill, mountain)
                        if (plotType == Civ4EditorModel.Wbs.PlotType.mountain || plotType == Civ4EditorModel.Wbs.PlotType.hilly)
                        {
                            if (plotType == Civ4EditorModel.Wbs.PlotType.mountain)
                                drawTerrainColor = Peak;
                            else if (plotType == Civ4EditorModel.Wbs.PlotType.hilly)
                                drawTerrainColor = Hill;

                            HatchBrush overlayBrush = new HatchBrush(HatchStyle.NarrowVertical, drawTerrainColor.Color, Color.Transparent);
                            g.FillRectangle(overlayBrush, rect);
                            overlayBrush.Dispose();
                        }

                    }
                }

                // Invalidates only the pixel bounds of the redrawn plots, then empties the region.
                // Emptying updateRegion means the next batch starts from nothing, and a temporary
                // full-map region is freed.
                Invalidate(ToPixelCoordinates(clip.GetBounds(g)));
                clip.MakeEmpty();
                if (clip != updateRegion)
                    clip.Dispose();
            }
            finally
            {
                //Free GDI resources
                drawingMap = false;
                if (g != null)
                    g.Dispose();
                Ocean.Dispose();
                Coast.Dispose();
                Grass.Dispose();
                Plains.Dispose();
                Desert.Dispose();
                Tundra.Dispose();
                Snow.Dispose();
                Hill.Dispose();
                Peak.Dispose();
                Forest.Dispose();
                Jungle.Dispose();
                Ice.Dispose();
            }
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (e.Delta != 0 && map != null)
            {
                // Each wheel step changes the tile size by 5 pixels, clamped to 1..30. Example:
                // from 10, two steps up give 20; from 5, a step down gives 1, and steps up from
                // there give 6, 11 and so on.
                int step = e.Delta > 0 ? 5 : -5;
                tileWidth = Math.Max(1, Math.Min(30, tileWidth + step));
                tileHeight = Math.Max(1, Math.Min(30, tileHeight + step));
                this.Width = map.Width.Value * tileWidth;
                this.Height = map.Height.Value * tileHeight;
                // The new tile size no longer matches the bitmap, so DrawMap builds a new one.
                DrawMap();

                this.Invalidate();
            }
        }

        public void Fill()
        {
            Fill(selectedBounds);
        }

        public void BeginUpdate()
        {
            // Only the outermost call starts the batch, so nested pairs unhook and rehook once.
            if (updateCount++ == 0)
            {
                updateRegion.MakeEmpty();
                // While unhooked, plot edits no longer set off a full redraw through MapChanged. A
                // map must be set before calling this.
                map.MapChanged -= new Civ4EditorModel.Wbs.MapChangedEvent(MapChanged);
            }
        }

        /// <summary>
        /// Every call, nested or not, adds its plot rectangle to updateRegion; only the outermost
        /// call rehooks MapChanged and redraws the union. Calls must pair with BeginUpdate, since
        /// the counter is not checked.
        /// </summary>
        public void EndUpdate(Rectangle changedPlots)
        {
            updateCount--;

            updateRegion.Union(changedPlots);

            if (updateCount == 0)
            {
                map.MapChanged += new Civ4EditorModel.Wbs.MapChangedEvent(MapChanged);
                DrawMap();
            }
        }

        /// <summary>
        /// Writes terrain into each plot of bounds, given in plot coordinates. Hill and peak
        /// entries set the elevation, features set the feature layer, and anything else replaces
        /// the base terrain. With no terrain chosen, the first terrain type from GameInfoProvider
        /// is used and kept for later calls.
        /// </summary>
        public void Fill(Rectangle bounds)
        {
            if (terrain == null)
                terrain = GameInfoProvider.Instance.GetGameInfos(GameInfoProvider.TERRAINTYPE)[0];

            BeginUpdate();

            // Clipping to the map lets a brush at the edge paint only the part that lies on the
            // map. Bounds wholly outside give an empty rectangle, so the loops run zero times,
            // updateRegion stays empty and DrawMap redraws every plot.
            bounds = Rectangle.Intersect(bounds, new Rectangle(0, 0, map.Width.Value, map.Height.Value));

            for (int x = bounds.Left; x < bounds.Right; ++x)
            {
                for (int y = bounds.Top; y < bounds.Bottom; ++y)
                {
                    if (terrain == GameInfoProvider.HillInfo)
                        map[x, y].PlotType.Value = Civ4EditorModel.Wbs.PlotType.hilly;
                    else if (terrain == GameInfoProvider.PeakInfo)
                        map[x, y].PlotType.Value = Civ4EditorModel.Wbs.PlotType.mountain;
                    else if (terrain.IsFeature.Value)
                        map[x, y].FeatureType.Value = terrain;
                    else
                        map[x, y].TerrainType.Value = terrain;
                }
            }
            EndUpdate(bounds);
        }

        public void Draw(Point location)
        {
            // Builds a square of brushSize plots around location; for even sizes the extra plot
            // goes to the right and upward. Example: size 3 covers offsets -1 to +1, size 4 covers
            // -1 to +2, and size 1 covers only the plot itself.
            int left = (brushSize - 1) / 2 ;
            int right = (brushSize -1) /2  + (brushSize -1) % 2 ;
            Rectangle bounds = new Rectangle();
            bounds.X = location.X - left;
            bounds.Y = location.Y - left;
            bounds.Width = 1 + left + right;
            bounds.Height = 1 + left + right;
            Fill(bounds);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            // The bitmap is not held in components, so it is freed here.
            if (disposing && buffer != null)
                buffer.Dispose();
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        
        private void InitializeComponent()
        {
            this.SuspendLayout();
            // 
            // MapEditor
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Name = "UserControl1";
            this.Size = new System.Drawing.Size(339, 230);
            this.ResumeLayout(false);

        }
        #endregion
    }
}

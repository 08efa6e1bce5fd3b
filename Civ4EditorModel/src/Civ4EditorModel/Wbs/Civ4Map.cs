using Foundation;
using System.ComponentModel;
using Civ4EditorModel.Wbs.Persist;
using System.Drawing;
using System.Runtime.CompilerServices;

namespace Civ4EditorModel.Wbs
{
    public enum Compass { north, east, south, west };
    public enum PlotType { mountain, hilly, flat, belowSeaLevel };
    public enum River { none, northOfEastboundRiver, northOfWestboundRiver, westOfNorthboundRiver, westOfSouthboundRiver };

    public delegate void MapChangedEvent(Civ4Map map, Plot plot);
    public delegate void PlotChangedEvent(Plot plot);

    [Civ4Persistence("Map", Impl=typeof(Civ4MapPersistence))]
    public abstract class Civ4Map : Concept<Civ4Map>
    {
        public static readonly Civ4Map type = Prototype<Civ4Map>.Instance;

        public abstract ContainerField<Civ4Map, Plot> Plots { get; }
        public abstract Field<Civ4Map, int> Width { get; }
        public abstract Field<Civ4Map, int> Height{ get; }
        public abstract Field<Civ4Map, Civ4Info> WorldSize { get; }
        public abstract Field<Civ4Map, Civ4Info> Climate { get; }
        public abstract Field<Civ4Map, int> TopLatitude { get; }
        public abstract Field<Civ4Map, int> BottomLatitude { get; }
        public abstract Field<Civ4Map, Civ4Info> SeaLevel { get; }
        public abstract Field<Civ4Map, bool> WrapX { get; }
        public abstract Field<Civ4Map, bool> WrapY { get; }
        public abstract Field<Civ4Map, int> NumPlotsWritten { get; }

        // I chose a two dimensional plot array for storage rather than a "Field" with an index so that you can get a plot at [x, y], and get it 
        // extremely quickly.  Otherwise you need the xml file to be searched for the correct index, with a list this would mean a n/2 average 
        // access time
        Plot[,] plots = null; 

        private Civ4Info defaultTerrainType = null;

        protected override void Created()
        {
            base.Created();
            Width.Value = 10;
            Height.Value = 10;
            // Index 3 of the world size pick list and the later indexes need lists at least that
            // long.
            WorldSize.Value = (PickList<Civ4Info>.GetPickList<Civ4Map>(WorldSize))[3];   

Climate.Value=(PickList<Civ4Info>.GetPickList<Civ4Map>(Climate))[0];
SeaLevel.Value=(PickList<Civ4Info>.GetPickList<Civ4Map>(SeaLevel))[1];
            
            TopLatitude.Value = 90;
            BottomLatitude.Value = -90;

            WrapX.Value = true;
        }

        protected override void InitializePrototype()
        {
            Plots.ReferenceBack = Plot.type.Map;

            WorldSize.AddComplexAttribute(new XmlPickListAttribute(Civ4MapGenerator.GameInfo.GameInfoProvider.WORLDSIZE));
            Climate.AddComplexAttribute(new XmlPickListAttribute(Civ4MapGenerator.GameInfo.GameInfoProvider.CLIMATE));
            SeaLevel.AddComplexAttribute(new XmlPickListAttribute(Civ4MapGenerator.GameInfo.GameInfoProvider.SEALEVEL));
        }

        protected override void Initialize()
        {
            base.Initialize();

            Width.Changed += this.WidthOrHeightChanged;
            Height.Changed += this.WidthOrHeightChanged;
            
            NumPlotsWritten.Editable = false;

            //we need to know when a plot is added or removed, so we add an event handler to 
            //the plots container.
            
            Plots.Value.ListChanged += new ListChangedEventHandler(PlotsChanged);
            Plots.ReferenceBack = Plot.type.Map;

            //update the top and bottom latitude fields when the x-wrap is changed.
            WrapX.Changed += new FieldEvent(WrapXChanged);

        }

        private void WrapXChanged(object sender, FieldEventArgs e)
        {
            // Turning the wrap back on restores the full range of 90 to -90 only when both
            // latitudes are still 0, so values the user set are kept.
            if (WrapX.Value && TopLatitude.Value==0 && BottomLatitude.Value==0)
            {
                TopLatitude.Value = 90;
                BottomLatitude.Value = -90;
            }
            else if (!WrapX.Value)
            {
                TopLatitude.Value = 0;
                BottomLatitude.Value = 0;
            }
        }

        private void WidthOrHeightChanged(object sender, FieldEventArgs e)
        {
            if (Width.Value > 0 && Height.Value > 0)
            {
                // Resizing builds a new empty grid, and UpdatePlots then fills it back from the
                // plots of the list that fit in it.
                plots = new Plot[Width.Value, Height.Value];
                // The count is the full grid, for example 10 by 10 gives 100, whether or not every
                // plot has been created yet.
                NumPlotsWritten.Value = Width.Value * Height.Value;

                //We update the plots array starting with the first plot.  We call this
                //method only here because we only need it when the array is probably just
                //getting created from a load, or was just extended based on a change to the
                //map's height and width.
                UpdatePlots();
            }
            // Listeners are told even when a size is zero or negative, and then the grid stays as
            // it was.
            OnMapChanged(null);
        }
        
        
        public void UpdatePlots()
        {
            //If there is no array yet, we create one for the current map size.
            if (plots == null)
                plots = new Plot[Width.Value, Height.Value];

            //Now, we place every plot of the list that fits into the array at its location.
            foreach (Plot p in Plots.Value)
                if (p.Location.Value.X < plots.GetLength(0) && p.Location.Value.Y < plots.GetLength(1))
                    plots[p.Location.Value.X, p.Location.Value.Y] = p;
        
        }

        protected virtual void OnMapChanged(Plot plot)
        {
            if (MapChanged != null)
                MapChanged(this, plot);
        }

        private void PlotsChanged(object sender, ListChangedEventArgs e)
        {
            // After a deletion NewIndex no longer points at the removed plot, so the container
            // hands that plot on while the change is raised.
            Plot plot;
            if (e.ListChangedType == ListChangedType.ItemAdded)
            {
                plot = Plots.Value[e.NewIndex];
                plot.PlotChanged += new PlotChangedEvent(PlotChanged);
            }
            else if (e.ListChangedType == ListChangedType.ItemDeleted)
            {
                plot = Plots.Value.Removed;
                plot.PlotChanged -= new PlotChangedEvent(PlotChanged);
            }
            else return;

            OnMapChanged(plot);
        }

        private void PlotChanged(Plot plot)
        {
            OnMapChanged(plot);
        }

        public Plot this[int x, int y]
        {
            get
            {
                // Plots are made lazily on first access, so reading a cell adds a plot to the list
                // and raises the list change events.
                Plot plot = plots[x, y];
                if (plot == null)
                {
                    plot = Foundation.DefaultConcept<Plot>.Create();
                    Plots.Value.Add(plot);

                    plots[x, y] = plot;

                    //The x value of the location is always the width.
                    plot.Location.Value = new Point(x, y);

                    // The first terrain type of the game info is looked up once and reused for
                    // every new plot.
                    if (defaultTerrainType == null)
                        defaultTerrainType = Civ4MapGenerator.GameInfo.GameInfoProvider.Instance.GetGameInfos(Civ4MapGenerator.GameInfo.GameInfoProvider.TERRAINTYPE)[0];
                    plot.TerrainType.Value = defaultTerrainType;
            }

                return plot;    
            }
        }

        public event MapChangedEvent MapChanged;
        
    }
}

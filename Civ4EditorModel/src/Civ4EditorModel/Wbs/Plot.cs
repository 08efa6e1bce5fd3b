/*
 * A map tile concept made of abstract fields for its location, terrain, features, ownership and
 * contents. It keeps PlotType in step with TerrainType and raises PlotChanged whenever the terrain
 * changes. PlotPersistence lists the adapters used to read and write a plot, and the prototype
 * field keys in Plot.type identify which field each adapter handles.
 */
using System;
using System.Runtime.CompilerServices;
using Civ4EditorModel.Wbs.Persist;
using Civ4MapGenerator.GameInfo;
using Civ4MapGenerator.Wbs;
using Foundation;

namespace Civ4EditorModel.Wbs
{
	/// <summary>
	/// Connects the concept to PlotPersistence, which supplies its adapters.
	/// </summary>
	[Civ4PersistenceAttribute(typeof(PlotPersistence))]
	public abstract class Plot : Concept<Plot>
	{
		public abstract Field<Plot,Civ4Map> Map { get;}
		public abstract PointField<Plot> Location { get;}
		public abstract Field<Plot,String> Landmark { get;}
		public abstract Field<Plot,String> ScriptData { get;}
		public abstract Field<Plot,River> River { get;}
		public abstract Field<Plot,bool> StartingPlot { get;}
		public abstract Field<Plot,Civ4Info> BonusType { get;}
		public abstract Field<Plot,Civ4Info> ImprovementType { get;}
		public abstract Field<Plot,Civ4Info> FeatureType { get;}
		public abstract Field<Plot,int> FeatureVariety { get;}
		public abstract Field<Plot,Civ4Info> RouteType { get;}
		public abstract Field<Plot,PlotType> PlotType { get;}
		public abstract Field<Plot,Civ4Info> TerrainType { get;}
		public abstract ContainerField<Plot,Team> RevealedToTeams { get;}
		public abstract ConceptField<Plot,City> City { get;}
		public abstract ContainerField<Plot,Unit> Units { get;}
		#region events
		private PlotChangedEvent plotChanged;
		/// <summary>
		/// The accessors are synchronized, so subscribing and unsubscribing from different threads
		/// do not lose handlers.
		/// </summary>
		public event PlotChangedEvent PlotChanged {[MethodImpl(MethodImplOptions.Synchronized)] add { plotChanged += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { plotChanged -= value; }}
		#endregion events
		
		/// <summary>
		/// Subscribes the terrain handler for each instance and sets City's back reference to
		/// City's Plot field.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			TerrainType.Changed+=new FieldEvent(TerrainChanged);
			City.ReferenceBack = Civ4EditorModel.Wbs.City.type.Plot;
		}
		/// <summary>
		/// Newly created plots begin flat, before any terrain is assigned.
		/// </summary>
		protected override void Created()
		{
			base.Created();
			PlotType.Value = Civ4EditorModel.Wbs.PlotType.flat;
		}
		
		/// <summary>
		/// TERRAIN_HILL sets hilly and TERRAIN_PEAK sets mountain. Any other terrain leaves
		/// PlotType unchanged, so switching from hill to grass keeps hilly. PlotChanged fires after
		/// this update, so listeners see the new plot type.
		/// </summary>
		private void TerrainChanged(object sender, FieldEventArgs e)
		{
			
			if (TerrainType.Value.Type.Value == "TERRAIN_HILL")
				PlotType.Value = Civ4EditorModel.Wbs.PlotType.hilly;
			else if (TerrainType.Value.Type.Value == "TERRAIN_PEAK")
				PlotType.Value = Civ4EditorModel.Wbs.PlotType.mountain;
			if (plotChanged != null) plotChanged(this);
		}
		

		/// <summary>
		/// The pick lists connect each prototype field to a game info category.
		/// WorldBuilderSave.LookupCiv4Info reads them to resolve stored type names.
		/// </summary>
		protected override void InitializePrototype()
		{
			TerrainType.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.TERRAINTYPE));
			FeatureType.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.FEATURE));
			RouteType.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.ROUTETYPE));
			ImprovementType.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.IMPROVEMENT));
			BonusType.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.BONUS));			
		}
		public static readonly Plot type = Prototype<Plot>.Instance;
	}
	public class PlotPersistence : Civ4Persistence<Plot>
	{
		/// <summary>
		/// Adapters are added in this order. FeatureType and FeatureVariety share one paired
		/// adapter, while units and the city are nested under the stored names "Unit" and "City".
		/// </summary>
		public PlotPersistence()
		{
			Adapters.Add(AdapterFactory.NewPointAdapter(Plot.type.Location));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(Plot.type.Landmark));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(Plot.type.ScriptData));
			Adapters.Add(new RiverAdapter(Plot.type.River));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(Plot.type.StartingPlot));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(Plot.type.BonusType));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(Plot.type.ImprovementType));
			Adapters.Add(AdapterFactory.NewPairedAdapter(Plot.type.FeatureType, Plot.type.FeatureVariety));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(Plot.type.RouteType));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(Plot.type.PlotType));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(Plot.type.TerrainType));
			Adapters.Add(AdapterFactory.NewLineItemContainerAdapter(Plot.type.RevealedToTeams, "TeamReveal"));				
			Adapters.Add(AdapterFactory.NewEmbeddedContainerAdapter(Plot.type.Units, "Unit"));
			Adapters.Add(AdapterFactory.NewEmbeddedConceptAdapter(Plot.type.City, "City"));
		}
	}
}

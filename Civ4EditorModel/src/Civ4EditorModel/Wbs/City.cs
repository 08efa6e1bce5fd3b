/*
 * Declares the abstract city concept of the world-builder model as typed fields, and attaches pick
 * lists once on the prototype so editors offer valid choices for owner, production, buildings and
 * religions.
 */
using Civ4EditorModel.Wbs.Persist;
using Civ4MapGenerator.GameInfo;
using Foundation;

namespace Civ4EditorModel.Wbs
{
	/// <summary>
	/// Civ4Persistence&lt;City&gt;.Instance reads this attribute to build CityPersistence, whose
	/// adapters read and write these fields; without it the base class would save nothing.
	/// </summary>
	[Civ4PersistenceAttribute(typeof(CityPersistence))]
	public abstract class City : Concept<City>
	{
		/// <summary>
		/// Shared prototype instance that other concepts use to name City fields.
		/// </summary>
		public static readonly City type = Prototype<City>.Instance;

		public abstract Field<City, Plot> Plot { get; }
		public abstract Field<City, Player> CityOwner { get; }
		public abstract Field<City, string> CityName { get; }
		public abstract Field<City, int> CityPopulation { get; }

		public abstract Field<City, Civ4Info> ProductionUnit { get; }
		public abstract Field<City, Civ4Info> ProductionBuilding { get; }
		public abstract Field<City, Civ4Info> ProductionProject { get; }
		public abstract Field<City, Civ4Info> ProudctionProcess { get; }

		public abstract ContainerField<City, Civ4Info> Buildings { get;}
		public abstract ContainerField<City, Civ4Info> Religions { get; }
		public abstract ContainerField<City, Civ4Info> HolyCities { get; }
	    public abstract Field<City, string> ScriptData { get; }
	    public abstract ContainerField<City, PlayerValue> Culture { get; }

		protected override void InitializePrototype()
		{
			// The owner pick list is built by following a reference from the owner to the game's
			// players.
			CityOwner.AddComplexAttribute(new FieldByRefPickList(new Ref(CityOwner, Player.type.Game, Game.type.Players)));
			// Each XmlPickListAttribute fetches its choices from GameInfoProvider.Instance under
			// the given key when a pick list is created.
			ProductionUnit.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.UNITINFO));
			ProductionBuilding.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.BUILDING));
			ProductionProject.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.PROJECT));
			Buildings.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.BUILDING));
			Religions.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.STATERELIGION));
			// Holy cities draw on the same state-religion list as Religions.
			HolyCities.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.STATERELIGION));
		}

	    protected override void Initialize()
	    {
	        base.Initialize();
	    }
	}
}

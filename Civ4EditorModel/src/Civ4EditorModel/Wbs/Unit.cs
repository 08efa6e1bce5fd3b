/*
 * Defines the unit concept as abstract fields on a single prototype, Unit.type. It binds its type,
 * promotion and AI fields to game info pick lists and registers the adapters that store a unit.
 * UnitPersistence names every field through that prototype, and promotions are written as one
 * PromotionType line per entry.
 */
#region Using Directives

using Foundation;

#endregion

using Civ4EditorModel.Wbs.Persist;
using Civ4MapGenerator.GameInfo;

namespace Civ4EditorModel.Wbs
{
	[Civ4Persistence(typeof(UnitPersistence))]
	public abstract class Unit : Concept<Unit>
	{
		public static readonly Unit type = Prototype<Unit>.Instance;

		public abstract Field<Unit, Civ4Info> UnitType
		{
			get;
		}

		public abstract Field<Unit, Player> UnitOwner
		{
			get;
		}

		public abstract Field<Unit, int> Level
		{
			get;
		}

		public abstract Field<Unit, int> Experience
		{
			get;
		}

		public abstract ContainerField<Unit, Civ4Info> Promotions
		{
			get;
		}

		public abstract Field<Unit, Civ4Info> UnitAIType
		{
			get;
		}

		protected override void InitializePrototype()
		{
			// The pick lists come from GameInfoProvider keys, so the choices offered are whatever
			// GetGameInfos loads from those XML files.
			UnitType.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.UNITINFO));
			Promotions.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.PROMOTION));
			UnitAIType.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.UNITAITYPE));
		}
	}

	public class UnitPersistence : Civ4Persistence<Unit>
	{
		public UnitPersistence()
		{
			// One paired adapter handles type together with owner, and another handles level
			// together with experience.
			Adapters.Add(AdapterFactory.NewPairedAdapter(Unit.type.UnitType, Unit.type.UnitOwner));
			Adapters.Add(AdapterFactory.NewPairedAdapter(Unit.type.Level, Unit.type.Experience));
			Adapters.Add(AdapterFactory.NewLineItemContainerAdapter<Unit, Civ4Info>(Unit.type.Promotions, "PromotionType"));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(Unit.type.UnitAIType));
		}
	}
}

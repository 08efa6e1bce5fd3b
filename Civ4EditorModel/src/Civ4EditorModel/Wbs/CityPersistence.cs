/*
 * Registers the adapters for a city; their order is the order fields are written, and on load each
 * line is offered to the remaining adapters in this order.
 */
using Civ4EditorModel.Wbs.Persist;

namespace Civ4EditorModel.Wbs
{
	public class CityPersistence : Civ4Persistence<City>
	{
		public CityPersistence()
		{
			Adapters.Add(AdapterFactory.NewNameValueAdapter(City.type.CityOwner));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(City.type.CityName));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(City.type.CityPopulation));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(City.type.ProductionUnit));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(City.type.ProductionBuilding));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(City.type.ProductionProject));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(City.type.ProudctionProcess));
			// Container adapters take the per-item name used for each entry line, here one line
			// per building, religion or holy-city religion.
			Adapters.Add(AdapterFactory.NewLineItemContainerAdapter(City.type.Buildings, "BuildingType"));
			Adapters.Add(AdapterFactory.NewLineItemContainerAdapter(City.type.Religions, "ReligionType"));
			Adapters.Add(AdapterFactory.NewLineItemContainerAdapter(City.type.HolyCities, "HolyCityReligionType"));
			Adapters.Add(AdapterFactory.NewNameValueAdapter(City.type.ScriptData));
			// Culture is stored as player and amount pairs, with the pairing chosen by
			// PairStyle.embedInName.
			Adapters.Add(AdapterFactory.NewSmallDetailContainerAdapter(City.type.Culture, PlayerValue.type.Target, PlayerValue.type.Amount, "Player", "Culture", PairStyle.embedInName));
		}
	}
}

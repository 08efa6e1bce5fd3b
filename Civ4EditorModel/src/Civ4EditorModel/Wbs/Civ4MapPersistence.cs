/*
 * Registers one name-value adapter for each persisted field of the map concept, pairing it with
 * the text name it is stored under. NumPlotsWritten is set to Width times Height each time the
 * grid is resized to a positive size, so a 10 by 10 map saves a plot count of 100.
 */
using Civ4EditorModel.Wbs.Persist;
using Foundation;

namespace Civ4EditorModel.Wbs
{
    public class Civ4MapPersistence : Civ4Persistence<Civ4Map>
    {
        public Civ4MapPersistence()
        {
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Civ4Map.type.Width, "grid width"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Civ4Map.type.Height, "grid height"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Civ4Map.type.WorldSize, "world size"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Civ4Map.type.Climate, "climate"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Civ4Map.type.TopLatitude, "top latitude"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Civ4Map.type.BottomLatitude, "bottom latitude"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Civ4Map.type.SeaLevel, "sealevel"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Civ4Map.type.WrapX, "wrap X"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Civ4Map.type.WrapY, "wrap Y"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Civ4Map.type.NumPlotsWritten, "num plots written"));
        }
        
    
    }

}

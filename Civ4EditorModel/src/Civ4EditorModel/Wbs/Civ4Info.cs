using System;
using Foundation;
using System.Drawing;
using Civ4EditorModel.Wbs.Persist;

namespace Civ4EditorModel.Wbs
{
    [Civ4Persistence(typeof(Civ4InfoPersistence))]
    public abstract class Civ4Info : Concept<Civ4Info>
    {
        public 
        static readonly Civ4Info type = Prototype<Civ4Info>.Instance;

        //All Info's must have a plain text type
        public abstract Field<Civ4Info, string> Type { get; set; }

        //All datum has a plain text comment
        public abstract Field<Civ4Info, string> Description { get; set; }

        public abstract Field<Civ4Info, string> CivicOption { get; set; }

        public abstract Field<Civ4Info, Color> Color { get; set; }

        //Infos that are Civ4 "Features" will have this value set to true
        public abstract Field<Civ4Info, bool> IsFeature { get; }

    }

    public class Civ4InfoPersistence : Civ4Persistence<Civ4Info>
    {
        public Civ4InfoPersistence()
        {
            // Only the type, description and civic option are saved, so the color and feature flag
            // are not written.
            Adapters.Add( AdapterFactory.NewNameValueAdapter(Civ4Info.type.Type));
            Adapters.Add( AdapterFactory.NewNameValueAdapter(Civ4Info.type.Description));
            Adapters.Add( AdapterFactory.NewNameValueAdapter(Civ4Info.type.CivicOption));
        }
    }

}

/*
 * The root concept of a save file, which also acts as the converter between field values and text.
 * Load and Save pass the instance to Civ4Persistence as both the concept and the converter. The
 * Teams, Players, Map and Plots fields are references into Game, so the top-level Team, Player,
 * Map and Plot sections read and write the game's own containers. The converter stores game info
 * as its type name, teams and players as their index, booleans as 1 or 0, and enums as their
 * integer value.
 */
using System;
using Civ4EditorModel.Wbs;
using Civ4EditorModel.Wbs.Persist;
using Foundation;
using Civ4MapGenerator.GameInfo;
using Civ4EditorModel.Persist;

namespace Civ4MapGenerator.Wbs
{
	[Civ4PersistenceAttribute(typeof(WorldBuilderSavePersistence))]
	public abstract class WorldBuilderSave : Concept<WorldBuilderSave>, PersistenceTypeConverter
	{
		
		public abstract Field<WorldBuilderSave,Game> Game {get;}
		public abstract RefContainerField<WorldBuilderSave,Team> Teams { get; }
		public abstract RefContainerField<WorldBuilderSave,Player> Players { get;}
		public abstract RefField<WorldBuilderSave, Civ4Map> Map { get;}
		public abstract RefContainerField<WorldBuilderSave,Plot> Plots { get;}
		
		
		protected override void Created()
		{
			base.Created();
			Game.Value = DefaultConcept<Civ4EditorModel.Wbs.Game>.Create();
		}
		
		/// <summary>
		/// After parsing, UpdatePlots runs on the loaded map.
		/// </summary>
		public static WorldBuilderSave Load(String file)
		{
		    WorldBuilderSave wbs = DefaultConcept<WorldBuilderSave>.NewInstance();
			Civ4Persistence<WorldBuilderSave>.Instance.Load(file, wbs, wbs);
			wbs.Game.Value.Map.Value.UpdatePlots();
			return wbs;
		}
		public void Save(String file)
		{
			Civ4Persistence<WorldBuilderSave>.Instance.Save(file, this, this);
		}
		/// <summary>
		/// Each Ref is a path of fields starting at this save. For example, Plots resolves through
		/// Game, then Map, then Civ4Map.Plots.
		/// </summary>
		protected override void Initialize()
		{
			base.Initialize();
			Teams.ContainerRef = new Ref(new FieldBase[] { type.Game, Civ4EditorModel.Wbs.Game.type.Teams });
			Players.ContainerRef = new Ref(new FieldBase[] { type.Game, Civ4EditorModel.Wbs.Game.type.Players });
			Plots.ContainerRef = new Ref(new FieldBase[] { type.Game, Civ4EditorModel.Wbs.Game.type.Map, Civ4Map.type.Plots });
			Map.FieldRef = new Ref(new FieldBase[] { type.Game, Civ4EditorModel.Wbs.Game.type.Map });
		}
		
		/// <summary>
		/// Checks run in this order, and any type not listed falls back to ToString.
		/// </summary>
		public string ConvertToString(Object o)
		{
			Type t = o.GetType();
			if (GenericsUtil.IsType(t,typeof(Civ4Info)))
				return ((Civ4Info)o).Type.Value;
			if (GenericsUtil.IsType(t,typeof(Team)))
				return ((Team)o).Index.Value.ToString();
			if (GenericsUtil.IsType(t,typeof(Player)))
				return ((Player)o).Index.Value.ToString();
			if (t == typeof(Boolean))
				return ((Boolean)o) ? "1" : "0";			
			if (GenericsUtil.IsType(t,typeof(Enum)))
				return ((int)o).ToString();
			return o.ToString();
		}
		/// <summary>
		/// For a team or player index, the list grows with new instances until the index exists.
		/// With one team and "3", three teams are added and Teams.Value[3] is returned. An enum
		/// string that matches no value throws. Failures in Convert.ChangeType other than
		/// InvalidCastException, such as FormatException, are not rewrapped here.
		/// </summary>
		public object ConvertFromString(FieldBase field, string s, System.Type destType)
		{
			if (destType == typeof (Civ4Info)) 
			   return LookupCiv4Info(field, s);
	    	if (destType == typeof (Team)) 
	    	{
    			int n = int.Parse(s);
    			while (n >= Teams.Value.Count)
    			   Teams.Value.Add(DefaultConcept<Team>.NewInstance());
    			return Teams.Value[n];
	    	}
	    	if (destType == typeof (Player)) 
	    	{
    			int n = int.Parse(s);
    			while (n >= Players.Value.Count)
    			   Players.Value.Add(DefaultConcept<Player>.NewInstance());
    			return Players.Value[n];
	    	}
			if (destType == typeof (Boolean))
				return (s == "1");
			if (GenericsUtil.IsType(destType,typeof(Enum)))
			{
				int val = int.Parse(s);
				foreach (Enum e in Enum.GetValues(destType))
				   if ((int)(object)e == val)
				       return e;
				throw new Exception("Could not decode enum '"+s+"'");
			}
			try
			{
				return Convert.ChangeType(s, destType);
			}
			catch (InvalidCastException)
			{
				throw new Exception("Could not convert '"+s+"' into a "+destType.Name);
			}
		}
		
		/// <summary>
		/// Requires the field's prototype to carry an XmlPickListAttribute, like the ones
		/// Plot.InitializePrototype adds, whose key selects the game info category to search.
		/// </summary>
		protected Civ4Info LookupCiv4Info(FieldBase field, string fieldValue)
		{
			XmlPickListAttribute pickList = field.Prototype.GetComplexAttribute<XmlPickListAttribute>();
			
			return GameInfoProvider.Instance.Find(pickList.GameInfoKey, fieldValue);
		}
		public static readonly WorldBuilderSave type = Prototype<WorldBuilderSave>.Instance;
	}

	/// <summary>
	/// Adapters are added in this order: game, teams, players, map, then plots.
	/// </summary>
	public class WorldBuilderSavePersistence : Civ4Persistence<WorldBuilderSave>
	{
		public WorldBuilderSavePersistence()
		{
			Adapters.Add(AdapterFactory.NewEmbeddedConceptAdapter(WorldBuilderSave.type.Game, "Game"));
			Adapters.Add(AdapterFactory.NewEmbeddedContainerAdapter(WorldBuilderSave.type.Teams, "Team"));				
			Adapters.Add(AdapterFactory.NewEmbeddedContainerAdapter(WorldBuilderSave.type.Players, "Player"));
			Adapters.Add(AdapterFactory.NewEmbeddedConceptAdapter(WorldBuilderSave.type.Map, "Map"));
			Adapters.Add(AdapterFactory.NewEmbeddedContainerAdapter(WorldBuilderSave.type.Plots, "Plot"));
		}
	}
}

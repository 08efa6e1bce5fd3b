/*
 * Reads the game's XML data from the install folder named in the Windows registry and turns each
 * list into a container of Civ4Info entries. The single instance keeps three caches: English text
 * by text key, colors by color type, and one container per GameInfoKey. Preload, or PreloadLite,
 * which stops after descriptions and colors, must run first. GetGameInfos looks up descriptions,
 * and for player colors it looks up colors, that those steps build. Preload then loads every key
 * in the static list, puts a NONE entry at the head of nullable lists, records the hill and peak
 * terrains and builds a combined list of terrains and features.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.IO;
using Foundation;
using Civ4EditorModel.Wbs;

#endregion

using Civ4MapGenerator.Wbs;

namespace Civ4MapGenerator.GameInfo
{
	/// <summary>
	/// Provides the game's info lists (eras, units, terrain, colours...) read from the install
	/// folder's XML files, each list loaded once and then cached by its key.
	/// </summary>
	public class GameInfoProvider
	{
		/// <summary>
		/// Holds the keys that Preload loads and is filled by the static constructor.
		/// ALLTERRAINTYPE is not in it, because Preload builds that list itself.
		/// </summary>
		static List<GameInfoKey> infos = new List<GameInfoKey>();

		public static readonly GameInfoKey ERA = new GameInfoKey("GameInfo\\CIV4EraInfos.xml", "Loading game eras");
		public static readonly GameInfoKey SPEED = new GameInfoKey("GameInfo\\CIV4GameSpeedInfo.xml", "Loading game speeds");
		/// <summary>
		/// This three-string constructor takes the container element second, so CALENDAR reads only
		/// the CalendarInfos element of the shared basic infos file.
		/// </summary>
		public static readonly GameInfoKey CALENDAR = new GameInfoKey("BasicInfos\\CIV4BasicInfos.xml", "CalendarInfos", "Loading game calendars");
		public static readonly GameInfoKey OPTION = new GameInfoKey("GameInfo\\CIV4GameOptionInfos.xml", "Loading game options");
		public static readonly GameInfoKey FORCECONTROL = new GameInfoKey("GameInfo\\CIV4ForceControlInfos.xml", "Loading force control options");
		public static readonly GameInfoKey VICTORY = new GameInfoKey("GameInfo\\CIV4VictoryInfo.xml", "Loading victory conditions");
		public static readonly GameInfoKey MPOPTION = new GameInfoKey("GameInfo\\CIV4MPOptionInfos.xml", "Loading multiplayer options");
		public static readonly GameInfoKey TECHNOLOGY = new GameInfoKey("Technologies\\CIV4TechInfos.xml", "Loading technologies", true);
		public static readonly GameInfoKey PROJECT = new GameInfoKey("GameInfo\\CIV4ProjectInfo.xml", "Loading projects", true);
		/// <summary>
		/// The fourth argument marks the list as nullable, so Preload puts the NONE entry at its
		/// index 0.
		/// </summary>
		public static readonly GameInfoKey LEADERHEAD = new GameInfoKey("Civilizations\\CIV4LeaderHeadInfos.xml", "Loading leaderheads", false, true);
		public static readonly GameInfoKey CIVTYPE = new GameInfoKey("Civilizations\\CIV4CivilizationInfos.xml", "Loading civilization types", false, true);
		public static readonly GameInfoKey HANDICAP = new GameInfoKey("GameInfo\\CIV4HandicapInfo.xml", "Loading handicaps");
		public static readonly GameInfoKey PLAYERCOLOR = new GameInfoKey("Interface\\CIV4PlayerColorInfos.xml", "Loading colors", false, true);
		public static readonly GameInfoKey ARTSTYLE = new GameInfoKey("GlobalTypes.xml", "ArtStyleTypes", "Loading art styles");
		public static readonly GameInfoKey STATERELIGION = new GameInfoKey("GameInfo\\CIV4ReligionInfo.xml", "Loading religions");
		public static readonly GameInfoKey CIVIC = new GameInfoKey("GameInfo\\CIV4CivicInfos.xml", "Loading civics");
		public static readonly GameInfoKey CIVICOPTION = new GameInfoKey("GameInfo\\CIV4CivicOptionInfos.xml", "Loading civic options");
		public static readonly GameInfoKey WORLDSIZE = new GameInfoKey("GameInfo\\CIV4WorldInfo.xml", "Loading world sizes");
		public static readonly GameInfoKey CLIMATE = new GameInfoKey("GameInfo\\CIV4ClimateInfo.xml", "Loading climates");
		public static readonly GameInfoKey SEALEVEL = new GameInfoKey("GameInfo\\CIV4SeaLevelInfo.xml", "Loading sea levels");
		public static readonly GameInfoKey IMPROVEMENT = new GameInfoKey("Terrain\\CIV4ImprovementInfos.xml", "Loading improvements");
		public static readonly GameInfoKey ROUTETYPE = new GameInfoKey("Misc\\CIV4RouteInfos.xml", "Loading route types");
		public static readonly GameInfoKey TERRAINTYPE = new GameInfoKey("Terrain\\CIV4TerrainInfos.xml", "Loading terrain types");
		/// <summary>
		/// ALLTERRAINTYPE has the same path as TERRAINTYPE; Preload caches under it the terrains
		/// followed by the features.
		/// </summary>
		public static readonly GameInfoKey ALLTERRAINTYPE = new GameInfoKey("Terrain\\CIV4TerrainInfos.xml", "Loading terrain types");
		public static readonly GameInfoKey UNITINFO = new GameInfoKey("Units\\CIV4UnitInfos.xml", "Loading unit infos");
		public static readonly GameInfoKey PROMOTION = new GameInfoKey("Units\\CIV4PromotionInfos.xml", "Loading promotions");
		public static readonly GameInfoKey UNITAITYPE = new GameInfoKey("BasicInfos\\CIV4BasicInfos.xml", "UnitAIInfos", "Loading unit ai infos");
		public static readonly GameInfoKey BUILDING = new GameInfoKey("Buildings\\CIV4BuildingInfos.xml", "Loading buildings");
		public static readonly GameInfoKey FEATURE = new GameInfoKey("Terrain\\CIV4FeatureInfos.xml", "Loading terrain features");
		public static readonly GameInfoKey BONUS = new GameInfoKey("Terrain\\CIV4BonusInfos.xml", "Loading terrain bonuses");

		/// <summary>
		/// The shared NONE entry. It is created in Preload, and like hillInfo and peakInfo it stays
		/// null until Preload has run.
		/// </summary>
		static Civ4Info nullInfo;

		static Civ4Info hillInfo;
		static Civ4Info peakInfo;


		public static Civ4Info NullInfo
		{
			get
			{
				return nullInfo;
			}
		}

		public static Civ4Info HillInfo
		{
			get
			{
				return hillInfo;
			}
		}

		public static Civ4Info PeakInfo
		{
			get
			{
				return peakInfo;
			}
		}

		/// <summary>
		/// Static field initializers run before this body, so every key and the instance already
		/// exist here. The list ends up holding 29 keys, which sets the progress total in Preload.
		/// </summary>
		static GameInfoProvider()
		{
			infos.Add(ERA);
			infos.Add(SPEED);
			infos.Add(CALENDAR);
			infos.Add(OPTION);
			infos.Add(FORCECONTROL);
			infos.Add(VICTORY);
            infos.Add(MPOPTION);
            infos.Add(TECHNOLOGY);
			infos.Add(PROJECT);
            infos.Add(LEADERHEAD);
			infos.Add(CIVTYPE);
			infos.Add(HANDICAP);
			infos.Add(PLAYERCOLOR);
			infos.Add(ARTSTYLE);
			infos.Add(STATERELIGION);
			infos.Add(CIVIC);
			infos.Add(CIVICOPTION);
			infos.Add(WORLDSIZE);
			infos.Add(CLIMATE);
			infos.Add(SEALEVEL);
			infos.Add(IMPROVEMENT);
			infos.Add(ROUTETYPE);
			infos.Add(TERRAINTYPE);
			infos.Add(UNITINFO);
			infos.Add(PROMOTION);
			infos.Add(UNITAITYPE);
			infos.Add(BUILDING);
			infos.Add(FEATURE);
			infos.Add(BONUS);
		}

		static GameInfoProvider instance = new GameInfoProvider();
		public static GameInfoProvider Instance
		{
			get
			{
				return instance;
			}
		}

		/// <summary>
		/// English text by text key, filled by LoadDescriptions; a later file overwrites an earlier
		/// entry that has the same key.
		/// </summary>
		private readonly Dictionary<string, string> descriptions = new Dictionary<string, string>();
		/// <summary>
		/// Keyed by GameInfoKey reference, since that class does not override equality. TERRAINTYPE
		/// and ALLTERRAINTYPE share a path but are still separate entries.
		/// </summary>
		private Dictionary<GameInfoKey, ConceptContainer<Civ4Info>> cache = new Dictionary<GameInfoKey, ConceptContainer<Civ4Info>>();
		/// <summary>
		/// Color entries by color type name, used to resolve player colors.
		/// </summary>
		private Dictionary<string, Civ4Info> colors = new Dictionary<string, Civ4Info>();

		string civ4InstallDir;
		string gameInfoDir;
		string savePath;

		private GameInfoProvider()
		{
			// If the registry key is absent, OpenSubKey returns null and the next line throws.
			Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Firaxis Games\Sid Meier's Civilization 4");
			civ4InstallDir = (string)key.GetValue("INSTALLDIR");
			key.Close();
			gameInfoDir = civ4InstallDir + @"\Assets\XML\";
			// The save folder is the target of a shell shortcut in the install folder, with
			// WorldBuilder appended.
			savePath = civ4InstallDir + @"\_Civ4Saves.lnk";
			RenveRel.Samples.ShellLink.ShellShortcut link = new RenveRel.Samples.ShellLink.ShellShortcut(savePath);
			savePath = link.Path;
			savePath += @"\WorldBuilder";
			link.Dispose();
		}

		public string SavePath
		{
			get
			{
				return savePath;
			}
		}

		static bool preloaded = false;

		/// <summary>
		/// Matches on Description, the display text, not on Type, and returns null when nothing
		/// matches; Find is the lookup by Type.
		/// </summary>
		public Civ4Info GetTerrain(string terrain)
		{
			ConceptContainer<Civ4Info> terrains = GetGameInfos(TERRAINTYPE);
			foreach (Civ4Info it in terrains)
			{
				if (it.Description.Value == terrain) return it;
			}

			return null;
		}

		/// <summary>
		/// Reads the text file as a stream. A Tag element's text becomes the current key, and the
		/// first text inside the next English element becomes its description: Tag TXT_KEY_X
		/// followed by English Warrior stores descriptions[TXT_KEY_X] = Warrior.
		/// </summary>
		private void LoadDescriptions(FileStream descriptionsFile)
		{
			XmlTextReader reader = new XmlTextReader(descriptionsFile);
			reader.XmlResolver = null;
			bool inTag = false;
			bool inEnglish = false;
			bool inText = false;
			string tagName = null;
			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						// Every element start resets inTag, so only text that directly follows a
						// Tag start is taken as a key. Once inEnglish is set, it stays set until
						// its text has been stored.
						inTag = reader.Name == "Tag";
						if (!inEnglish)
							inEnglish = reader.Name == "English";
						else
							inText = reader.Name == "Text";
						break;
					case XmlNodeType.Text:
						if (inTag)
						{
							tagName = reader.Value;
							inTag = false;
						}
						else if (inEnglish)
						{
							descriptions[tagName] = reader.Value;
							tagName = null;
							inEnglish = false;
						}
						break;
				}
			}
			reader.Close();
		}

		/// <summary>
		/// Builds one Civ4Info per ColorVal, with both Type and Description set to the color type
		/// name.
		/// </summary>
		public void LoadColors()
		{
			XmlDocument colorDoc = new XmlDocument();
			colorDoc.XmlResolver = null;
			using (FileStream colorFile = new FileStream(gameInfoDir + @"Interface\CIV4ColorVals.xml", FileMode.Open, FileAccess.Read))
				colorDoc.Load(colorFile);
			foreach (XmlElement element in ((XmlElement)colorDoc.DocumentElement.GetElementsByTagName("ColorVals")[0]).GetElementsByTagName("ColorVal"))
			{
				string type = element.GetElementsByTagName("Type")[0].InnerText;
				string fRed = element.GetElementsByTagName("fRed")[0].InnerText;
				string fGreen = element.GetElementsByTagName("fGreen")[0].InnerText;
				string fBlue = element.GetElementsByTagName("fBlue")[0].InnerText;
				string fAlpha = element.GetElementsByTagName("fAlpha")[0].InnerText;

				Civ4Info info = DefaultConcept<Civ4Info>.Create();
				// Each channel is a fraction scaled by 255 and truncated, so 0.5 gives 127. The
				// invariant culture makes the decimal point parse the same way under any locale.
				Color color = Color.FromArgb((int)(255 * Double.Parse(fAlpha, CultureInfo.InvariantCulture)), (int)(255 * Double.Parse(fRed, CultureInfo.InvariantCulture)), (int)(255 * Double.Parse(fGreen, CultureInfo.InvariantCulture)), (int)(255 * Double.Parse(fBlue, CultureInfo.InvariantCulture)));
				info.Color.Value = color;
				info.Type.Value = type;
				info.Description.Value = type;
				colors[type] = info;
			}
		}

		/// <summary>
		/// Returns the cached container for a key, or reads the key's file once and caches the
		/// result.
		/// </summary>
		public ConceptContainer<Civ4Info> GetGameInfos(GameInfoKey gameInfo)
		{
			ConceptContainer<Civ4Info> infos;
			if (cache.TryGetValue(gameInfo, out infos))
			{
				return infos;
			}

			infos = new ConceptContainer<Civ4Info>();
			// The container is cached before the file is read, and later calls return this same
			// instance. That is why Preload's NONE insertion and the feature flags are seen by
			// every caller.
			cache[gameInfo] = infos;
            string infoPath = gameInfoDir + gameInfo.Path;
			XmlDocument infosXml = new XmlDocument();
			infosXml.XmlResolver = null;
			using (FileStream infosFile = new FileStream(infoPath, FileMode.Open, FileAccess.Read))
				infosXml.Load(infosFile);
			// Without a container element name, "*" picks the first descendant of the root, which
			// is its first child element; each child of that element becomes one entry.
			XmlElement gameInfos = (XmlElement)infosXml.DocumentElement.GetElementsByTagName(gameInfo.InfoContainerElement != null ? gameInfo.InfoContainerElement : "*")[0];
			foreach (XmlElement element in gameInfos)
			{
				// Player colors take their color from the colors cache through ColorTypePrimary,
				// so LoadColors must have run first, and an unknown color type throws
				// KeyNotFoundException. Description holds the color type name.
				if (gameInfo == PLAYERCOLOR)
				{
					string colorTypePrimary = element.GetElementsByTagName("ColorTypePrimary")[0].InnerText;
					Civ4Info colorInfo = colors[colorTypePrimary];
					Civ4Info info = DefaultConcept<Civ4Info>.Create();
					info.Color.Value = colorInfo.Color.Value;
					info.Type.Value = element.GetElementsByTagName("Type")[0].InnerText;
					info.Description.Value = colorInfo.Type.Value;
					infos.Add(info);
					continue;
				}

				XmlNodeList typeNode = element.GetElementsByTagName("Type");
				Civ4Info newInfo = DefaultConcept<Civ4Info>.Create();
				// Entries with a Type child are full infos; the others are plain text items whose
				// text serves as both type and description.
				if (typeNode.Count > 0) // compose info
				{
					string type = typeNode[0].InnerText;
					newInfo.Type.Value = type;

					XmlNodeList descriptionNode = element.GetElementsByTagName("Description");
					if (descriptionNode.Count > 0)
					{
						string description = descriptionNode[0].InnerText;
						try
						{
							// In the XML the Description holds a text key; a key missing from
							// descriptions leaves the description unset.
							newInfo.Description.Value = descriptions[description];
						}
                        catch (KeyNotFoundException) // suppress it
						{
						}
					}

					XmlNodeList civicOptionNode = element.GetElementsByTagName("CivicOptionType");
					if (civicOptionNode.Count > 0)
					{
						string civicOption = civicOptionNode[0].InnerText;
						if (civicOption != null) newInfo.CivicOption.Value = civicOption;
					}
				}
				else // simple list
				{
					string type = element.InnerText;
					newInfo.Type.Value = type;
					newInfo.Description.Value = type;
				}
				infos.Add(newInfo);
			}

			// Sorting by description happens before Preload inserts NONE at index 0, so NONE stays
			// first.
			if (gameInfo.Sort) 
				infos.Sort<string>(Civ4Info.type.Description);
			return infos;
		}

        /// <summary>
        /// Loads only the descriptions and colors, and does so once, since the static flag is set
        /// before loading; Preload neither checks nor sets this flag.
        /// </summary>
        public static void PreloadLite()
        {
            if (preloaded) return;
            preloaded = true;
            Instance.LoadDescriptions(System.IO.File.Open(Instance.civ4InstallDir + @"\Assets\XML\Text\CIV4GameTextInfos.xml", FileMode.Open));
            Instance.LoadDescriptions(System.IO.File.Open(Instance.civ4InstallDir + @"\Assets\XML\Text\CIV4GameTextInfos_Objects.xml", FileMode.Open));
            Instance.LoadDescriptions(System.IO.File.Open(Instance.civ4InstallDir + @"\Assets\XML\Text\CIV4GameText_Misc1.xml", FileMode.Open));
            Instance.LoadColors();
        }

		public static void Preload
		(
			ProgressHost progressHost
		)
		{
			// With 29 keys in infos this gives 33 steps, numbered 1 to 33.
			int totalSteps = 4 // 3 text xmls + colors
				+ infos.Count; // game info xmls
			int step = 1;
			progressHost.Invoke(step++, totalSteps, "Loading descriptions from CIV4GameTextInfos.xml");
			Instance.LoadDescriptions(System.IO.File.Open(Instance.civ4InstallDir + @"\Assets\XML\Text\CIV4GameTextInfos.xml", FileMode.Open));
			progressHost.Invoke(step++, totalSteps, "Loading descriptions from CIV4GameTextInfos_Objects.xml");
			Instance.LoadDescriptions(System.IO.File.Open(Instance.civ4InstallDir + @"\Assets\XML\Text\CIV4GameTextInfos_Objects.xml", FileMode.Open));
			progressHost.Invoke(step++, totalSteps, "Loading descriptions from CIV4GameText_Misc1.xml");
			Instance.LoadDescriptions(System.IO.File.Open(Instance.civ4InstallDir + @"\Assets\XML\Text\CIV4GameText_Misc1.xml", FileMode.Open));
			progressHost.Invoke(step++, totalSteps, "Loading color values");
			Instance.LoadColors();

			// The calendar text keys get fixed English names before the calendar list is loaded
			// below, so its entries find their descriptions.
			Instance.descriptions["TXT_KEY_CALENDAR_DEFAULT"] = "Default";
			Instance.descriptions["TXT_KEY_CALENDAR_YEARS"] = "Years";
			Instance.descriptions["TXT_KEY_CALENDAR_TURNS"] = "Turns";
			Instance.descriptions["TXT_KEY_CALENDAR_SEASONS"] = "Seasons";
			Instance.descriptions["TXT_KEY_CALENDAR_MONTHS"] = "Months";
			Instance.descriptions["TXT_KEY_CALENDAR_WEEKS"] = "Weeks";

			// Created before the loop so that nullable lists can take it as their first entry.
			nullInfo = DefaultConcept<Civ4Info>.Create();
			nullInfo.Type.Value = "NONE";
			nullInfo.Description.Value = "None";

			foreach (GameInfoKey it in infos)
			{
				progressHost.Invoke(step++, totalSteps, it.Description);
				ConceptContainer<Civ4Info> containedInfos = Instance.GetGameInfos(it);
				if (it.Nullable)
					containedInfos.Insert(0, nullInfo);
			}

			// A new container built from the terrain list receives the features below and is
			// cached under ALLTERRAINTYPE. Hill and peak are found by Type, and if either is
			// absent its property stays null.
			ConceptContainer<Civ4Info> terrains = new ConceptContainer<Civ4Info>(Instance.GetGameInfos(TERRAINTYPE));
			foreach (Civ4Info info in terrains)
			{
				if (info.Type.Value == "TERRAIN_HILL") hillInfo = info;
				else if (info.Type.Value == "TERRAIN_PEAK") peakInfo = info;
			}

			ConceptContainer<Civ4Info> features = Instance.GetGameInfos(FEATURE);
			foreach (Civ4Info feature in features)
			{
				terrains.Add(feature);
				// The flag is set on the same objects the FEATURE list holds, so it also shows
				// there.
				feature.IsFeature.Value = true;
			}
			Instance.cache[ALLTERRAINTYPE] = terrains;
		}

		/// <summary>
		/// A linear search by Type that returns null when no entry matches; it loads the list first
		/// if it is not cached yet.
		/// </summary>
		public Civ4Info Find(GameInfoKey gameInfoKey, string name)
		{
			foreach (Civ4Info it in GetGameInfos(gameInfoKey))
			{
				if (it.Type.Value == name) return it;
			}
			return null;
		}
	}

	/// <summary>
	/// Describes one list to load: a file path under Assets\XML, an optional container element, the
	/// progress text, and whether to sort it and to add NONE. Sort and nullable default to false.
	/// </summary>
	public class GameInfoKey
	{
		public GameInfoKey
		(
			string path,
			string description
		)
		{
			this.path = path;
			this.description = description;
		}

		public GameInfoKey
		(
			string path,
			string description,
			bool sort
		)
		{
			this.path = path;
			this.description = description;
			this.sort = sort;
		}

		public GameInfoKey
		(
			string path,
			string description,
			bool sort,
			bool nullable
		):this (path, description, sort)
		{
			this.nullable = nullable;
		}

		/// <summary>
		/// In this constructor the container element comes before the description.
		/// </summary>
		public GameInfoKey
		(
			string path,
			string infoContainerElement,
			string description
		)
		{
			this.path = path;
			this.description = description;
			this.infoContainerElement = infoContainerElement;
		}

		private string path;
		public string Path
		{
			get
			{
				return path;
			}
		}

		private string infoContainerElement;
		public string InfoContainerElement
		{
			get
			{
				return infoContainerElement;
			}
		}

		private string description;
		public string Description
		{
			get
			{
				return description;
			}
		}

		private bool sort;
		public bool Sort
		{
			get
			{
				return sort;
			}
		}

		private bool nullable;
		public bool Nullable
		{
			get
			{
				return nullable;
			}
		}
	}
}

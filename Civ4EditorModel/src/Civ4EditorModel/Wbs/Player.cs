/*
 * Models one world-builder player as a set of abstract fields, adds derived fields and change
 * handling on top of them, and lists how each field is read and written. Created sets the civ and
 * leader to the null info. Initialize then wires Description and Index to the player's position in
 * the game's Players list, points OtherPlayers at that same list, keeps Civics to one entry per
 * civic option and picks a default handicap. InitializePrototype attaches pick lists once on the
 * shared prototype. PlayerValue pairs a target player with an amount, and PlayerPersistence
 * registers one adapter per saved field.
 */
namespace Civ4EditorModel.Wbs {

    using System;
    using System.ComponentModel;
    using System.Collections.Generic;

    using Foundation;
    using Civ4EditorModel.Wbs.Persist;
    using Civ4MapGenerator.GameInfo;

    [Civ4Persistence(typeof(PlayerPersistence))]
    public abstract class Player : Concept<Player> {


        public abstract Field<Player, Game> Game {
            get;
        }

        public abstract RefContainerField<Player, Player> OtherPlayers {
            get;
        }

        public abstract DelegateField<Player, string> Description {
            get;
        }

        public abstract DelegateField<Player, int> Index {
            get;
        }

        public abstract Field<Player, string> CivDescription {
            get;
        }

        public abstract Field<Player, string> CivShortDescription {
            get;
        }

        public abstract Field<Player, string> LeaderName {
            get;
        }

        public abstract Field<Player, string> CivAdjective {
            get;
        }

        public abstract Field<Player, Civ4Info> LeaderType {
            get;
        }

        public abstract Field<Player, Civ4Info> CivType {
            get;
        }

        public abstract Field<Player, Team> Team {
            get;
        }

        public abstract Field<Player, Civ4Info> Handicap {
            get;
        }

        public abstract Field<Player,Civ4Info> Color {
            get;
        }

        public abstract Field<Player, Civ4Info> ArtStyle {
            get;
        }

        public abstract Field<Player, bool> PlayableCiv {
            get;
        }

        public abstract Field<Player, bool> MinorNationStatus {
            get;
        }

        public abstract Field<Player, int> StartingGold {
            get;
        }

        public abstract Field<Player, int> StartingX {
            get;
        }

        public abstract Field<Player, int> StartingY {
            get;
        }

        public abstract Field<Player, Civ4Info> StateReligion {
            get;
        }

        public abstract Field<Player, Civ4Info> StartingEra {
            get;
        }

        public abstract ContainerField<Player, PlayerValue> PlayerAttitudes {
            get;
        }

        public abstract ContainerField<Player, Civ4Info> Civics {
            get;
        }

        public abstract Field<Player, string> CityList {
            get;
        }
        
        /// <summary>
        /// Searches the attitudes linearly by Target. If there is no match, it adds a new entry
        /// with amount 0, so a lookup can grow the container, and later calls for the same player
        /// return that entry.
        /// </summary>
        public PlayerValue GetPlayerAttitude(Player player){
            foreach (PlayerValue v in PlayerAttitudes.Value) {
                if (v.Target.Value == player) return v;
            }
            PlayerValue attitude = DefaultConcept<PlayerValue>.Create();
            attitude.Target.Value = player;
            attitude.Amount.Value = 0;
            PlayerAttitudes.Value.Add(attitude);
            return attitude; 
        }

        /// <summary>
        /// Sets the civ and leader to the null info so both fields hold a value before the user
        /// picks one. The base call runs first.
        /// </summary>
        protected override void Created() {
            base.Created();
            CivType.Value = GameInfoProvider.NullInfo;
            LeaderType.Value = GameInfoProvider.NullInfo;
        }

        protected override void Initialize() {
            base.Initialize();

            PlayerAttitudes.ReferenceBack = PlayerValue.type.Player;
            // Offers the game's Players list as the choices for OtherPlayers, and the next line
            // leaves this player out of it.
            OtherPlayers.ContainerRef = new Ref(this.Game, Civ4EditorModel.Wbs.Game.type.Players);
            OtherPlayers.ExcludeContainingConcept = true;
            Description.Getter = GetDescription;
            Index.Getter = GetIndex;
            Civics.Value.ListChanged += CivicsChanged;
            // Description is built from CivShortDescription, so it must raise its own change
            // notice here or a displayed description would keep the old name.
            CivShortDescription.Changed += delegate(object sender, FieldEventArgs e) {
                Description.NotifyChanged();
            };
            // Defaults the handicap to the fourth entry of the handicap info list.
            Handicap.Value = GameInfoProvider.Instance.GetGameInfos(GameInfoProvider.HANDICAP)[3];
        }

        /// <summary>
        /// Keeps at most one civic per civic option. When an item is added, the first other civic
        /// with the same option is removed. For example, with [A(option X)], adding B(option X)
        /// leaves [B]. The break stops the foreach after Remove has changed the list. The removal
        /// raises another ListChanged event, and this handler ignores it because it is not
        /// ItemAdded.
        /// </summary>
        private void CivicsChanged(object sender, ListChangedEventArgs e) {
            if (e.ListChangedType == ListChangedType.ItemAdded) {
                Civ4Info newOption = Civics.Value[e.NewIndex];
                foreach (Civ4Info civ4Info in Civics.Value) {
                    if (civ4Info != newOption && civ4Info.CivicOption.Value == newOption.CivicOption.Value) {
                        Civics.Value.Remove(civ4Info);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Runs on the prototype, so these pick lists are shared descriptors. The Team list is
        /// taken from the game's Teams through a Ref rather than from game info.
        /// </summary>
        protected override void InitializePrototype() {
            LeaderType.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.LEADERHEAD));
            CivType.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.CIVTYPE));
            Team.AddComplexAttribute(new FieldByRefPickList( new Ref(this.Game, Civ4EditorModel.Wbs.Game.type.Teams)));
            Handicap.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.HANDICAP));
            Color.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.PLAYERCOLOR));
            ArtStyle.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.ARTSTYLE));
            StateReligion.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.STATERELIGION));
            StartingEra.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.ERA));
            Civics.AddComplexAttribute(new XmlPickListAttribute(GameInfoProvider.CIVIC));
        }

        /// <summary>
        /// Uses the position in the game's Players list as the number. At index 2 with no short
        /// name this gives "[2] - Player 2", and with "Rome" it gives "[2] - Rome". An empty name
        /// is not null and gives "[2] - ".
        /// </summary>
        public string GetDescription(Field<Player,string> field){
            string desc = CivShortDescription.Value;
            int index = Game.Value.Players.Value.IndexOf(this);
            if (desc == null) desc = "Player " + index;
            return "[" + index + "] - " + desc;
        }

        /// <summary>
        /// Looked up on every read, so the value follows any reordering of the game's Players list.
        /// </summary>
        public int GetIndex(Field<Player, int> field) {
            return Game.Value.Players.Value.IndexOf(this);
        }

        protected Player() {
        }

        /// <summary>
        /// The prototype instance acts as the field descriptor that refs and persistence adapters
        /// name, as in Player.type.StartingX.
        /// </summary>
        public static readonly Player type = Prototype<Player>.Instance;

    }

    /// <summary>
    /// One attitude entry. Player refers back to the owning player and is set through
    /// PlayerAttitudes.ReferenceBack, Target is the player the attitude is about, and Amount is its
    /// value.
    /// </summary>
    public abstract class PlayerValue : Concept<PlayerValue> {
        public abstract Field<PlayerValue, Player> Player{
            get;
        }
        
        public abstract Field<PlayerValue, Player> Target {
            get;
        }

        public abstract Field<PlayerValue, int> Amount {
            get;
        }

        protected PlayerValue() {
        }

        public static readonly PlayerValue type = Prototype<PlayerValue>.Instance;
    }

    public class PlayerPersistence : Civ4Persistence<Player> {
        
        public  PlayerPersistence() {
            // StartingX and StartingY are handled together as one paired adapter rather than two
            // name/value entries.
            Adapters.Add(AdapterFactory.NewPairedAdapter(Player.type.StartingX, Player.type.StartingY, false));
            // These two fields are saved under the shorter names "CivDesc" and "CivShortDesc". The
            // adapters that follow are given no name argument.
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.CivDescription, "CivDesc"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.CivShortDescription, "CivShortDesc"));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.LeaderName));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.CivAdjective));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.LeaderType));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.CivType));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.Team));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.Handicap));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.Color));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.ArtStyle));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.PlayableCiv));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.MinorNationStatus));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.StartingGold));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.StateReligion));
            Adapters.Add(AdapterFactory.NewNameValueAdapter(Player.type.StartingEra));
            // Writes each attitude as a pair of entries, "AttitudePlayer" from Target and
            // "AttitudeExtra" from Amount. The owning Player field is not written.
            Adapters.Add(AdapterFactory.NewSmallDetailContainerAdapter(Player.type.PlayerAttitudes, PlayerValue.type.Target, PlayerValue.type.Amount, "AttitudePlayer", "AttitudeExtra", PairStyle.twoPairs, false));
            // Each civic is written as its CivicOption under "CivicOption" followed by its Type
            // under "Civic".
            Adapters.Add(AdapterFactory.NewExtraDetailContainerAdapter(Player.type.Civics, Civ4Info.type.CivicOption, Civ4Info.type.Type, "CivicOption", "Civic"));
            // The single CityList string is persisted through a container-style adapter under
            // "CityList".
            Adapters.Add(AdapterFactory.NewStringAsContainerAdapter(Player.type.CityList, "CityList"));
        }

    }
}

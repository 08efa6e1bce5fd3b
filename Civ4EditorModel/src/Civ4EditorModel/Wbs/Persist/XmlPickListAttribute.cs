/*
 * Attribute whose pick lists take their elements from the game info collection stored under a key.
 */
using System.ComponentModel;
using Civ4MapGenerator.GameInfo;
using Foundation;

namespace Civ4EditorModel.Wbs.Persist
{
	public class XmlPickListAttribute : PickListAttribute
	{
		private GameInfoKey gameInfoKey;
		
		public XmlPickListAttribute(GameInfoKey gameInfoKey)
		{
			this.gameInfoKey = gameInfoKey;
		}

		public GameInfoKey GameInfoKey
		{
			get
			{
				return gameInfoKey;
			}
			set
			{
				gameInfoKey = value;
			}
		}

		public override PickList<W> CreatePickList<C, V, W>(Foundation.Field<C, V> field)
		{
			var infos = GameInfoProvider.Instance.GetGameInfos(gameInfoKey);
			var pickList = new PickList<W>();
			// The double cast compiles for any W, but throws at run time unless the provider's
			// collection really is a BindingList<W>.
			pickList.Elements = (BindingList<W>)(object) infos;
			return pickList;
		}
	}
}

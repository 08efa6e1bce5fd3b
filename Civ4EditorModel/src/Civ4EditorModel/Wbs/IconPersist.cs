using Civ4EditorModel.Wbs.Persist;
using Foundation;

namespace Civ4EditorModel.Wbs
{
}

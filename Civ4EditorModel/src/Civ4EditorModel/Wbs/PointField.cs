/*
 * Field holding a Point whose string form is "X, Y"; for example, (3, 7) gives "3, 7", and any
 * other target type uses the base conversion.
 */
using System.Drawing;
using Foundation;

namespace Civ4EditorModel.Wbs
{
	public class PointField<C> : Field<C, Point> where C : Concept<C>
	{
		public override W ValueAs<W>()
		{
			if( typeof(W) == typeof(string) )
				return (W)((object)(""+Value.X+", "+Value.Y));
			else
				return base.ValueAs<W>();
		}
	}
}

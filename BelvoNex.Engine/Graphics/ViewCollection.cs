/*
 * Collection of views built on BaseUniqueElementsCollection; it adds no members of its own.
 */
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics
{
	public sealed class ViewCollection : BaseUniqueElementsCollection<View>
	{
	}
}

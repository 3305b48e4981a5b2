/*
 * Typed collection of BatchGeometryPack objects, with all behavior inherited from
 * BaseUniqueElementsCollection.
 */
using BelvoNex.Engine.Utils;

namespace BelvoNex.Engine.Graphics {
  public class BatchGeometryPackCollection : BaseUniqueElementsCollection<BatchGeometryPack> {}
}

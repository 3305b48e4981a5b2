// Stand-in for XNA 1.0's Microsoft.Xna.Framework.ContainmentType (see README.md).
namespace Microsoft.Xna.Framework
{
    public enum ContainmentType
    {
        Disjoint,
        Contains,
        Intersects
    }
}

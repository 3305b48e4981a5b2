// Stand-in for XNA 1.0's Microsoft.Xna.Framework.TargetPlatform (see README.md).
namespace Microsoft.Xna.Framework
{
    public enum TargetPlatform
    {
        Windows,
        Xbox360
    }
}

/*
 * Byte-sized pass ids: Ambient 0, Lighting 1, Custom0 to Custom7 are 100 to 107.
 */
namespace BelvoNex.Engine.Graphics
{
    public enum RenderPass : byte
    {
        Ambient = 0,
        Lighting,
        Custom0 = 100,
        Custom1,
        Custom2,
        Custom3,
        Custom4,
        Custom5,
        Custom6,
        Custom7,
    }
}

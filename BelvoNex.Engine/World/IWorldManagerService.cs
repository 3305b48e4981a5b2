/*
 * Exposes the world's view and sector collections to callers, both get-only.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics;

namespace BelvoNex.Engine.World
{
    public interface IWorldManagerService
    {
        ViewCollection Views { get; }
        SectorCollection Sectors { get; }
    }
}

/*
 * Names the two orders, back-to-front and front-to-back, for renderer sorting.
 */
namespace BelvoNex.Engine.Graphics
{
    public enum RendererSortMode
    {
        BackToFront,
        FrontToBack
    }
}

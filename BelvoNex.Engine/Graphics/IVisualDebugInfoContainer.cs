/*
 * Lets objects draw debug visuals given a renderer and viewer.
 */
namespace BelvoNex.Engine.Graphics
{
    public interface IVisualDebugInfoContainer
    {
        void RenderDebugInfo(IRendererService renderer, Viewer viewer);
    }
}

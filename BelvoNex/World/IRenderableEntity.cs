using Microsoft.Xna.Framework;

using BelvoNex.Graphics;

namespace BelvoNex.World
{
    /// <summary>
    /// Interface for renderable entity.
    /// </summary>
    public interface IRenderableEntity
    {
        /// <summary>
        /// Gets or sets casts shadow flag.
        /// </summary>
        bool CastsShadow { get; set; }

        /// <summary>
        /// Render entity.
        /// </summary>
        void Render(ViewRepresentation in_View, TechniqueDescription in_Desc);
    }

    /// <summary>
    /// Interface for updatable entities.
    /// </summary>
    public interface IUpdatableEntity
    {
        /// <summary>
        /// Update entity.
        /// </summary>
        /// <param name="in_fDeltaTime">Time scale from previous update.</param>
        void Update(float in_fDeltaTime);
    }
}

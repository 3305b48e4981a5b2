using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;

using BelvoNex.Engine.World;

namespace BelvoNex.Engine.Graphics
{
    /// <summary>
    /// Structure, containing information about rendering scene context, in which current render pass
    /// is performed.
    /// </summary>
    public struct RenderPassContext
    {
        #region Private variables

        private Viewer viewer;
        private EntityReadOnlyCollection visibleEntities;
        private VisualEffectReadOnlyCollection visibleEffects;
        private Sector processedSector;

        #endregion

        #region Properties

        /// <summary>
        /// Viewer from which current scene is looked at.
        /// </summary>
        public Viewer Viewer
        {
            get { return viewer; }
        }

        /// <summary>
        /// Collection of visible entities.
        /// </summary>
        public EntityReadOnlyCollection VisibleEntities
        {
            get { return visibleEntities; }
        }

        /// <summary>
        /// Collection of visible effects.
        /// </summary>
        public VisualEffectReadOnlyCollection VisibleEffects
        {
            get { return visibleEffects; }
        }

        /// <summary>
        /// Sector, that is processed by renderer right now.
        /// </summary>
        public Sector ProcessedSector
        {
            get { return processedSector; }
        }
        #endregion

        /// <summary>
        /// Initializes new instance of <see cref="RenderPassContext"/> structure.
        /// </summary>
        /// <param name="viewer">Active viewer for the scene.</param>
        /// <param name="visibleEntities">IList of entities that are visible by specified viewer.</param>
        /// <param name="visibleEffects">IList of effects that effects specified viewer.</param>
        /// <param name="processedSector">Sector, that is processed by renderer right now.</param>
        /// <exception cref="ArgumentNullException">
        /// <para><paramref name="viewer"/> is <c>null</c>.</para>
        /// <para>- or - </para>
        /// <para><paramref name="visibleEntities"/> is <c>null</c>.</para>
        /// <para>- or -</para>
        /// <para><paramref name="visibleEffects"/> is <c>null</c>.</para>
        /// <para>- or - </para>
        /// <para><paramref name="processedSector"/> is <c>null</c>.</para>
        /// </exception>
        public RenderPassContext(Viewer viewer, IList<Entity> visibleEntities,
            IList<VisualEffect> visibleEffects, Sector processedSector)
        {
            if (viewer == null)
                throw new ArgumentNullException("viewer");
            if (visibleEntities == null)
                throw new ArgumentNullException("visibleEntities");
            if (visibleEffects == null)
                throw new ArgumentNullException("visibleEffects");
            if (processedSector == null)
                throw new ArgumentNullException("processedSector");

            this.viewer = viewer;
            // The lists are wrapped, not copied; changes the caller makes to them later show
            // through this context.
            this.visibleEntities = new EntityReadOnlyCollection(visibleEntities);
            this.visibleEffects = new VisualEffectReadOnlyCollection(visibleEffects);
            this.processedSector = processedSector;
        }
    }
}

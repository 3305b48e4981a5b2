#region Using directives
using System;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Graphics;
using BelvoNex.Common;
#endregion

namespace BelvoNex.World
{
    /// <summary>
    /// Holds the sectors of the world and their entities,
    /// provides visibility queries and renders the sector containing the viewer.
    /// </summary>
    public sealed class WorldManager : GameComponent
    {
        /// <summary>
        /// Current view used for visibility and rendering.
        /// </summary>
        public ViewRepresentation View
        {
            // This must be set before calling GetVisibleEntities or any Render overload, because
            // they read it without a null check.
            get { return(m_View); }
            set { m_View = value;  }
        }

        /// <summary>
        /// Retrieves all visible entitites for current view.
        /// </summary>
        public Collection<Entity> GetVisibleEntities()
        {
            return(GetEntitiesVisibleFrom(m_View));
        }

        /// <summary>
        /// Retrieves all visible entitites for given view.
        /// </summary>
        public Collection<Entity> GetEntitiesVisibleFrom(ViewRepresentation in_View)
        {
            Collection<Entity> Result = new Collection<Entity>();
            // Every sector is tested, not just the one holding the viewer, and the results from
            // all of them go into one collection.
            foreach(Sector s in m_aSectors) {
                s.GetEntitiesInVolume(in_View.Frustum, Result);
            }
            return(Result);
        }

        /// <summary>
        /// Add entity to WorldManager
        /// </summary>
        public void AddEntity(Entity in_Entity)
        {
            if(in_Entity == null) {
                throw new ArgumentNullException("in_Entity is null");
            }
            foreach(Sector s in m_aSectors) {
                // The entity goes to the first sector that fully contains its bounds. An entity
                // that only partly overlaps a sector is rejected.
                if(s.Boundary.Contains(in_Entity.WorldBoundary) == ContainmentType.Contains) {
                    s.AddEntity(in_Entity);
                    in_Entity.OnAdd(this);
                    return;
                }
            }
            throw new NoSectorFoundForEntityException("There are no sectors containing given entity");
        }

        /// <summary>
        /// Remove given entity from WorldManager.
        /// </summary>
        public void RemoveEntity(Entity in_Entity)
        {
            if(in_Entity == null) {
                throw new ArgumentNullException("in_Entity is null");
            }
            foreach(Sector s in m_aSectors) {
                // This is a linear search through every entity of every sector.
                foreach(Entity e in s.Entities) {
                    if(e == in_Entity) {
                        s.RemoveEntity(in_Entity);
                        in_Entity.OnRemove();
                        return;
                    }
                }
            }
            throw new System.ArgumentException("Given entity wasn't previously added");
        }

        /// <summary>
        /// Add sector to WorldManager
        /// </summary>
        /// <exception cref="T:System.ArgumentNullException">Thrown when specified sector is null.</exception>
        /// <exception cref="T:BelvoNex.Common.SectorIntersectionException">Thrown when specified sector intersects with already added.</exception>
        public void AddSector(Sector in_Sector)
        {
            if(in_Sector == null) {
                throw new System.ArgumentNullException("in_Sector is null");
            }
            foreach(Sector s in m_aSectors) {
                // Sector bounds must never overlap, which keeps the current sector for a given
                // viewer position unambiguous.
                if(s.Boundary.Intersects(in_Sector.Boundary)) {
                    throw new SectorIntersectionException("New sector intersects with already added");
                }
            }
            m_aSectors.Add(in_Sector);
            in_Sector.Manager = this;
        }

        public void RenderDebugInfo()
        {
            foreach(Sector s in m_aSectors) {
                s.RenderDebugInfo();
            }
        }

        private Sector GetCurrentSector()
        {
            Sector res = null;
            foreach(Sector s in m_aSectors) {
                // A viewer lying exactly on a sector boundary counts as outside it.
                if(s.Boundary.Contains(m_View.ViewerPosition) == ContainmentType.Contains) {
                    res = s;
                    break;
                }
            }
            return(res);
        }

        /// <summary>
        /// Render current sector (based on camera position).
        /// </summary>
        public void Render(RenderTarget2D in_Where)
        {
            // A null target is rejected here, while the parameterless Render passes null on
            // purpose, which presumably means the current target.
            if(in_Where == null) {
                throw new ArgumentNullException("in_Where");
            }
            Sector CSector = GetCurrentSector();
            // When the viewer is outside every sector, nothing is drawn.
            if(CSector != null) {
                // The face argument is ignored for 2D targets, so PositiveX is only a placeholder.
                CSector.Render(m_View, in_Where, CubeMapFace.PositiveX);
            }
        }

        /// <summary>
        /// Render current sector (based on camera position).
        /// </summary>
        public void Render(RenderTargetCube in_Where, CubeMapFace in_CubeMapFace)
        {
            if(in_Where == null) {
                throw new ArgumentNullException("in_Where");
            }
            Sector CSector = GetCurrentSector();
            if(CSector != null) {
                CSector.Render(m_View, in_Where, in_CubeMapFace);
            }
        }

        /// <summary>
        /// Render current sector (based on camera position).
        /// </summary>
        public void Render()
        {
            Sector CSector = GetCurrentSector();
            if(CSector != null) {
                CSector.Render(m_View, null, CubeMapFace.PositiveX);
            }
        }
        internal WorldManager(Game in_Game)
            : base(in_Game)
        {
        }

        private ViewRepresentation m_View;
        private Collection<Sector> m_aSectors = new Collection<Sector>();
    }
}

#region Using directives
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Graphics;
using BelvoNex.Utils;
using BelvoNex.World.Lighting;
#endregion

namespace BelvoNex.World
{
    /// <summary>
    /// A box of the world: its entities in an octree, its lights and its environment.
    /// </summary>
    public sealed class Sector
    {
        /// <summary>
        /// One cube of the octree. An entity sits at the deepest node whose box fully contains its
        /// world boundary; children are made on first use, while depth remains.
        /// </summary>
        internal sealed class Node
        {
            public BoundingBox Boundary
            {
                get { return(m_Boundary); }
            }

            public List<Entity> Entities
            {
                get { return(m_aEntities); }
            }

            /// <summary>
            /// Null until something was looked up below this node.
            /// </summary>
            public Node[] Children
            {
                get { return(m_aChildren); }
            }

            public Node(BoundingBox in_Boundary, int in_iDepth)
            {
                m_Boundary = in_Boundary;
                m_iDepth   = in_iDepth;
            }

            /// <summary>
            /// The deepest node at or below this one that fully contains the box; this node when
            /// no child does (or when the box leaves this node).
            /// </summary>
            public Node FindNode(BoundingBox in_Box)
            {
                if(m_iDepth > 0 && m_Boundary.Contains(in_Box) == ContainmentType.Contains) {
                    if(m_aChildren == null) {
                        CreateChildren();
                    }
                    foreach(Node n in m_aChildren) {
                        if(n.Boundary.Contains(in_Box) == ContainmentType.Contains) {
                            return(n.FindNode(in_Box));
                        }
                    }
                }
                return(this);
            }

            private void CreateChildren()
            {
                // Child i takes the upper half on X, Y and Z where bit 0, 1 and 2 of i are set.
                Vector3 vHalf = (m_Boundary.Max - m_Boundary.Min) * 0.5f;
                m_aChildren = new Node[8];
                for(int i = 0; i < 8; i++) {
                    Vector3 vMin = m_Boundary.Min + vHalf * new Vector3(i & 1, (i >> 1) & 1, (i >> 2) & 1);
                    m_aChildren[i] = new Node(new BoundingBox(vMin, vMin + vHalf), m_iDepth - 1);
                }
            }

            private BoundingBox m_Boundary;
            private int m_iDepth;
            private Node[] m_aChildren;
            private List<Entity> m_aEntities = new List<Entity>();
        }

        /// <summary>
        /// The depth is the number of times the octree may halve the boundary.
        /// </summary>
        public Sector(BoundingBox in_Boundary, int in_iDepth, Color in_Ambient)
        {
            m_Root = new Node(in_Boundary, in_iDepth);
            m_Environment.Ambient = in_Ambient;
            m_aEntitiesView = new ReadOnlyCollection<Entity>(m_aEntities);
        }

        public BoundingBox Boundary
        {
            get { return(m_Root.Boundary); }
        }

        public Environment Environment
        {
            get { return(m_Environment); }
        }

        /// <summary>
        /// Set by WorldManager.AddSector.
        /// </summary>
        public WorldManager Manager
        {
            get { return(m_Manager); }
            internal set { m_Manager = value; }
        }

        public ReadOnlyCollection<Entity> Entities
        {
            get { return(m_aEntitiesView); }
        }

        public void AddLight(Light in_Light)
        {
            if(in_Light == null) {
                throw new ArgumentNullException("in_Light");
            }
            m_aLights.Add(in_Light);
        }

        /// <summary>
        /// Entities come and go through WorldManager, which checks that the sector contains them.
        /// </summary>
        internal void AddEntity(Entity in_Entity)
        {
            m_aEntities.Add(in_Entity);
            PlaceEntity(in_Entity, m_Root.FindNode(in_Entity.WorldBoundary));
        }

        internal void RemoveEntity(Entity in_Entity)
        {
            in_Entity.Node.Entities.Remove(in_Entity);
            in_Entity.OnDetachFromNode();
            m_aEntities.Remove(in_Entity);
        }

        /// <summary>
        /// Called by an attached entity whose world boundary changed: moves it to the node that
        /// now fits it.
        /// </summary>
        internal void UpdateEntity(Entity in_Entity)
        {
            Node NewNode = m_Root.FindNode(in_Entity.WorldBoundary);
            if(NewNode != in_Entity.Node) {
                in_Entity.Node.Entities.Remove(in_Entity);
                PlaceEntity(in_Entity, NewNode);
            }
        }

        private void PlaceEntity(Entity in_Entity, Node in_Node)
        {
            in_Node.Entities.Add(in_Entity);
            in_Entity.OnAttachToNode(this, in_Node);
        }

        /// <summary>
        /// Adds to in_Result every entity whose world boundary the volume intersects.
        /// </summary>
        public void GetEntitiesInVolume(BoundingFrustum in_Volume, Collection<Entity> in_Result)
        {
            GetEntitiesInVolume(m_Root, in_Volume, in_Result);
        }

        private static void GetEntitiesInVolume(Node in_Node, BoundingFrustum in_Volume, Collection<Entity> in_Result)
        {
            // The root's entities are tested even outside its box, since a moved entity may have
            // left the sector.
            foreach(Entity e in in_Node.Entities) {
                if(in_Volume.Intersects(e.WorldBoundary)) {
                    in_Result.Add(e);
                }
            }
            if(in_Node.Children != null) {
                foreach(Node n in in_Node.Children) {
                    if(in_Volume.Intersects(n.Boundary)) {
                        GetEntitiesInVolume(n, in_Volume, in_Result);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the visible entities into the target (null: the back buffer): an ambient pass,
        /// then for each light that reaches the view its shadow map and the entities it lights.
        /// </summary>
        public void Render(ViewRepresentation in_View, RenderTarget in_Target, CubeMapFace in_CubeMapFace)
        {
            GraphicsDevice Device = Engine.InternalCommunicator.GraphicsDevice;
            m_aVisible.Clear();
            GetEntitiesInVolume(in_View.Frustum, m_aVisible);

            RendererHelper.SetRenderTarget(Device, 0, in_Target, in_CubeMapFace);
            m_AmbientDesc.VectorParameters["vAmbientColor"] = m_Environment.Ambient.ToVector4();
            foreach(Entity e in m_aVisible) {
                if(e is IRenderableEntity) {
                    ((IRenderableEntity)e).Render(in_View, m_AmbientDesc);
                }
            }

            foreach(Light l in m_aLights) {
                if(!l.IsVolumeLighted(in_View.Frustum)) {
                    continue;
                }
                // Casters out of view can still throw shadows into it, so all entities are
                // candidates; the lit set also picks the visible entities drawn below.
                m_Lit.Clear();
                m_aCasters.Clear();
                foreach(Entity e in m_aEntities) {
                    IRenderableEntity RE = e as IRenderableEntity;
                    if(RE != null && l.IsVolumeLighted(e.WorldBoundary)) {
                        m_Lit.Add(RE);
                        if(RE.CastsShadow) {
                            m_aCasters.Add(RE);
                        }
                    }
                }
                l.PrepareShadowingInfo(m_aCasters);

                // The shadow pass leaves its own map as target 0.
                RendererHelper.SetRenderTarget(Device, 0, in_Target, in_CubeMapFace);
                foreach(Entity e in m_aVisible) {
                    IRenderableEntity RE = e as IRenderableEntity;
                    if(RE != null && m_Lit.Contains(RE)) {
                        l.RenderEntity(in_View, RE);
                    }
                }
            }
        }

        /// <summary>
        /// Draws the sector's box, the boxes of the octree nodes holding entities, the entities'
        /// boxes and the lights through Engine.DebugVisualizer.
        /// </summary>
        public void RenderDebugInfo()
        {
            RenderDebugInfo(m_Root);
            foreach(Light l in m_aLights) {
                l.RenderDebugInfo();
            }
        }

        private void RenderDebugInfo(Node in_Node)
        {
            if(in_Node == m_Root || in_Node.Entities.Count > 0) {
                Engine.DebugVisualizer.DrawBoundingBox(in_Node.Boundary, Matrix.Identity, Color.Green);
            }
            foreach(Entity e in in_Node.Entities) {
                Engine.DebugVisualizer.DrawBoundingBox(e.WorldBoundary, Matrix.Identity, Color.Yellow);
            }
            if(in_Node.Children != null) {
                foreach(Node n in in_Node.Children) {
                    RenderDebugInfo(n);
                }
            }
        }

        private Node m_Root;
        private Environment m_Environment = new Environment();
        private WorldManager m_Manager;
        private List<Entity> m_aEntities = new List<Entity>();
        private ReadOnlyCollection<Entity> m_aEntitiesView;
        private List<Light> m_aLights = new List<Light>();
        // Reused by Render each frame.
        private Collection<Entity> m_aVisible = new Collection<Entity>();
        private TechniqueDescription m_AmbientDesc = new TechniqueDescription("Ambient");
        private HashSet<IRenderableEntity> m_Lit = new HashSet<IRenderableEntity>();
        private List<IRenderableEntity> m_aCasters = new List<IRenderableEntity>();
    }
}

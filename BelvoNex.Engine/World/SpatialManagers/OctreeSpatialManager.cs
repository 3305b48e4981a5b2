/*
 * Indexes a sector's entities in an octree of boxes so volume queries can skip whole regions.
 * Register sinks each entity into the deepest node whose box fully contains it, creating a node's
 * eight children the first time they are needed. Entities that straddle child boxes, or lie
 * outside the root box, stay in the higher node. Queries walk from the root, pruning subtrees that
 * miss the volume and testing each stored entity. Unregistering and updating first find the
 * entity's node by a depth-first search.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoNex.Engine.Graphics;
using Microsoft.Xna.Framework;
using BelvoNex.Engine.Utils;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Engine.World.SpatialManagers {
    internal sealed class OctreeNode {
        private const int childrenCount = 8;

        private BoundingBox boundary;
        private OctreeNode[] children = new OctreeNode[childrenCount];
        private List<Entity> entities = new List<Entity>();
        private OctreeNode parent;
        /// <summary>
        /// Levels still allowed below this node: 0 makes a leaf that never splits, and each child
        /// gets one less. With a root depth of 2 over a box from 0 to 8, the children span 4 units,
        /// and the grandchildren span 2 units and stay leaves.
        /// </summary>
        private int maxAllowedDepth;
        private bool childrenCreated;

        public BoundingBox Boundary {
            get {
                return boundary;
            }
        }

        public OctreeNode Parent {
            get {
                return parent;
            }
        }

        public OctreeNode(BoundingBox boundary, OctreeNode parent, int maxAllowedDepth) {
            this.boundary = boundary;
            this.parent = parent;
            this.maxAllowedDepth = maxAllowedDepth;
        }

        private void CreateChildNodes() {
            // Each child box starts at boundary.Min shifted by zero or by the half size on each
            // axis. In the child index, the 1 bit picks the X shift, the 2 bit Y and the 4 bit Z,
            // so children[7] is the octant at the far corner.
            Vector3 halfSizeVector = (boundary.Max - boundary.Min) * 0.5f;

            children[0] = new OctreeNode(MathUtils.CreateBoundingBox(boundary.Min + new Vector3(0, 0, 0), halfSizeVector), this, maxAllowedDepth - 1);
            children[1] = new OctreeNode(MathUtils.CreateBoundingBox(boundary.Min + new Vector3(halfSizeVector.X, 0, 0), halfSizeVector), this, maxAllowedDepth - 1);

            children[2] = new OctreeNode(MathUtils.CreateBoundingBox(boundary.Min + new Vector3(0, halfSizeVector.Y, 0), halfSizeVector), this, maxAllowedDepth - 1);
            children[3] = new OctreeNode(MathUtils.CreateBoundingBox(boundary.Min + new Vector3(halfSizeVector.X, halfSizeVector.Y, 0), halfSizeVector), this, maxAllowedDepth - 1);

            children[4] = new OctreeNode(MathUtils.CreateBoundingBox(boundary.Min + new Vector3(0, 0, halfSizeVector.Z), halfSizeVector), this, maxAllowedDepth - 1);
            children[5] = new OctreeNode(MathUtils.CreateBoundingBox(boundary.Min + new Vector3(halfSizeVector.X, 0, halfSizeVector.Z), halfSizeVector), this, maxAllowedDepth - 1);

            children[6] = new OctreeNode(MathUtils.CreateBoundingBox(boundary.Min + new Vector3(0, halfSizeVector.Y, halfSizeVector.Z), halfSizeVector), this, maxAllowedDepth - 1);
            children[7] = new OctreeNode(MathUtils.CreateBoundingBox(boundary.Min + new Vector3(halfSizeVector.X, halfSizeVector.Y, halfSizeVector.Z), halfSizeVector), this, maxAllowedDepth - 1);

            childrenCreated = true;
        }

        public void Register(Entity entity) {
            // Only a node with depth left tries its children, and the first child whose box fully
            // contains the entity takes it. With the 0 to 8 root above, a box from 1 to 3 fits
            // child 0 (0 to 4). It crosses the 2 boundary between that child's own children, so it
            // is stored in child 0.
            if (maxAllowedDepth > 0) {
                if (!childrenCreated)
                    CreateChildNodes();

                for (int i = 0; i < childrenCount; ++i) {
                    if (children[i].Boundary.Contains(entity.WorldBoundary) == ContainmentType.Contains) {
                        children[i].Register(entity);
                        return;
                    }
                }
            }

            // Reached at a leaf, or when no child fully contains the entity; at the root this also
            // keeps entities that lie outside the sector box.
            entities.Add(entity);
        }

        /// <summary>
        /// Depth-first search of this subtree, checking this node's own list before its children,
        /// and returning null when no node holds the entity. Its cost grows with the size of the
        /// whole tree rather than with the entity's depth.
        /// </summary>
        public OctreeNode FindEntityNode(Entity entity) {
            if (entities.Contains(entity))
                return this;

            if (childrenCreated)
                for (int i = 0; i < childrenCount; ++i) {
                    OctreeNode node = children[i].FindEntityNode(entity);
                    if (node != null)
                        return node;
                }

            return null;
        }

        /// <summary>
        /// Removes the entity from this node's list only. Child nodes are kept even when empty, so
        /// the tree never shrinks.
        /// </summary>
        public void Unregister(Entity entity) {
            entities.Remove(entity);
        }

        public void GetEntitiesInVolume(ref BoundingFrustum volume, ICollection<Entity> outputEntities) {
            // A node outside the volume prunes its whole subtree, since every child box lies
            // inside the parent box. The root is always searched, since it also holds the entities
            // that lie outside its box.
            if (parent != null && !volume.Intersects(Boundary))
                return;

            // Stored entities are still tested one by one, because a node that meets the volume
            // can hold entities that do not.
            foreach (Entity entity in entities)
                if (volume.Intersects(entity.WorldBoundary))
                    outputEntities.Add(entity);

            if (childrenCreated)
                for (int i = 0; i < childrenCount; ++i)
                    children[i].GetEntitiesInVolume(ref volume, outputEntities);
        }

        /// <summary>
        /// Same walk and pruning as the frustum overload, with a box as the volume.
        /// </summary>
        public void GetEntitiesInVolume(ref BoundingBox volume, ICollection<Entity> outputEntities) {
            if (parent != null && !volume.Intersects(Boundary))
                return;

            foreach (Entity entity in entities)
                if (volume.Intersects(entity.WorldBoundary))
                    outputEntities.Add(entity);

            if (childrenCreated)
                for (int i = 0; i < childrenCount; ++i)
                    children[i].GetEntitiesInVolume(ref volume, outputEntities);
        }

        /// <summary>
        /// Same walk and pruning as the frustum overload, with a sphere as the volume.
        /// </summary>
        public void GetEntitiesInVolume(ref BoundingSphere volume, ICollection<Entity> outputEntities) {
            if (parent != null && !volume.Intersects(Boundary))
                return;

            foreach (Entity entity in entities)
                if (volume.Intersects(entity.WorldBoundary))
                    outputEntities.Add(entity);

            if (childrenCreated)
                for (int i = 0; i < childrenCount; ++i)
                    children[i].GetEntitiesInVolume(ref volume, outputEntities);
        }

        /// <summary>
        /// Draws every node created so far as a green wireframe, which shows how far the tree has
        /// split.
        /// </summary>
        public void RenderDebugInfo(IRendererService renderer, Viewer viewer) {
            renderer.RenderBoundingBoxWireframe(boundary, Matrix.Identity, Color.Green, viewer);

            if (childrenCreated)
                for (int i = 0; i < childrenCount; ++i)
                    children[i].RenderDebugInfo(renderer, viewer);
        }
    }

    public class OctreeSpatialManager : SpatialManager {
        private OctreeNode treeRoot;

        public OctreeSpatialManager(Sector sector, int maxOctreeDepth) : base(sector) {
            // The root box is the sector boundary, and maxOctreeDepth is how many levels may be
            // created below it.
            treeRoot = new OctreeNode(sector.Boundary, null, maxOctreeDepth);
        }

        protected override void GetEntitiesInVolumeImpl(BoundingFrustum volume, ICollection<Entity> outputEntities) {
            treeRoot.GetEntitiesInVolume(ref volume, outputEntities);
        }

        protected override void GetEntitiesInVolumeImpl(BoundingBox volume, ICollection<Entity> outputEntities) {
            treeRoot.GetEntitiesInVolume(ref volume, outputEntities);
        }

        protected override void GetEntitiesInVolumeImpl(BoundingSphere volume, ICollection<Entity> outputEntities) {
            treeRoot.GetEntitiesInVolume(ref volume, outputEntities);
        }

        protected override void RegisterEntityImpl(Entity entity) {
            treeRoot.Register(entity);
        }

        protected override void UnregisterEntityImpl(Entity entity) {
            // No node is remembered per entity, so each removal searches the tree from the root.
            treeRoot.FindEntityNode(entity).Unregister(entity);
        }

        protected override void UpdateEntityImpl(Entity entity) {
            // The node found here is the starting point for the climb below.
            OctreeNode node = treeRoot.FindEntityNode(entity);
            node.Unregister(entity);
            // Climbs toward the root until a box contains the moved entity, then registers it down
            // from there, which can place it deeper again. The walk stops at the root, which keeps
            // an entity that has left its box.
            while (node.Parent != null && node.Boundary.Contains(entity.WorldBoundary) != ContainmentType.Contains)
                node = node.Parent;
            // Registering from the reached node runs the descent again from there. An entity that
            // still fits its old node's box can therefore sink into one of that node's children.
            node.Register(entity);
        }

        protected override void RenderDebugInfoImpl(IRendererService renderer, Viewer viewer) {
            treeRoot.RenderDebugInfo(renderer, viewer);
        }
    }
}

/*
 * Wraps a loaded Model as a world entity that can report a bounding box and draw itself with a
 * named technique. The constructor stores the model and then calls RecalculateBoundary. That
 * method merges one box per mesh, placed by the mesh's absolute bone transform, and stores the
 * result in LocalBoundary. Render walks every mesh part, switches it to the technique named by the
 * TechniqueDescription, applies that description's parameters and the view matrices, binds the
 * buffers and draws each pass. Update does nothing.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using BelvoNex.Utils;
using BelvoNex.Graphics;

namespace BelvoNex.World
{
    /// <summary>
    /// Entity that holds loaded model to represent it.
    /// </summary>
    public class MeshEntity : Entity, IRenderableEntity, IUpdatableEntity
    {
        /// <summary>
        /// Cached model object.
        /// </summary>
        private Model m_Model;

        /// <summary>
        /// Casts shadows flag.
        /// </summary>
        private bool m_bCastsShadow;

        /// <summary>
        /// Gets or sets casts shadow flag.
        /// </summary>
        public bool CastsShadow
        {
            get { return m_bCastsShadow; }
            set { m_bCastsShadow = value; }
        }

        /// <summary>
        /// The base gets an empty box as a placeholder, which RecalculateBoundary replaces once the
        /// model is stored.
        /// </summary>
        public MeshEntity(Model in_Model, Vector3 in_vPosition, Vector3 in_vAngles, Vector3 in_vScale, bool in_bCastsShadow)
            : base(in_vPosition, in_vAngles, in_vScale, new BoundingBox())
        {
            // Check incoming parameters
            if (in_Model == null)
                throw new System.ArgumentNullException("in_Model");

            m_Model = in_Model;
            m_bCastsShadow = in_bCastsShadow;
            // This must follow the assignment of m_Model, because RecalculateBoundary reads the
            // model's bones and meshes.
            RecalculateBoundary();
        }

        /// <summary>
        /// Recalculate local bounding box of entity.
        /// </summary>
        public void RecalculateBoundary()
        {
            // The flag lets the first mesh box replace the default box instead of merging with it.
            // The default box spans only the origin, so merging a mesh box of (5,5,5)-(6,6,6) into
            // it would give (0,0,0)-(6,6,6). A model with no meshes leaves LocalBoundary as that
            // zero-size box at the origin.
            bool bFirstMesh = true;
            BoundingBox bbModel = new BoundingBox();
            BoundingBox bbMesh = new BoundingBox();
            Matrix[] mBoneTransforms = new Matrix[m_Model.Bones.Count];
            // Absolute transforms combine each bone with all of its parents, so a mesh under
            // nested bones is placed correctly in model space.
            m_Model.CopyAbsoluteBoneTransformsTo(mBoneTransforms);
            for (int iMeshIdx = 0; iMeshIdx < m_Model.Meshes.Count; iMeshIdx++)
            {
                // A mesh that carries a ModelMeshTag uses the tag's box. Any other mesh falls back
                // to its bounding sphere.
                if (m_Model.Meshes[iMeshIdx].Tag is ModelMeshTag)
                {
                    bbMesh = CalculateBoxBoundary(
                        m_Model.Meshes[iMeshIdx],
                        mBoneTransforms[m_Model.Meshes[iMeshIdx].ParentBone.Index]
                    );
                }
                else
                {
                    // The box built from the sphere is a cube with side 2r around the sphere
                    // centre, which is usually looser than a tag box.
                    bbMesh = CalculateSphereBoundary(
                        m_Model.Meshes[iMeshIdx],
                        mBoneTransforms[m_Model.Meshes[iMeshIdx].ParentBone.Index]
                    );
                }

                if (bFirstMesh)
                {
                    bbModel = bbMesh;
                    bFirstMesh = false;
                }
                else
                {
                    bbModel = BoundingBox.CreateMerged(bbModel, bbMesh);
                }
            }

            LocalBoundary = bbModel;
        }

        /// <summary>
        /// Calculate bounding box of mesh using bounding sphere.
        /// </summary>
        private BoundingBox CalculateSphereBoundary(ModelMesh in_Mesh, Matrix in_mWorldTransform)
        {
            // Create boundary
            return BoundingBox.CreateFromSphere(in_Mesh.BoundingSphere).ToWorldSpace(in_mWorldTransform);
        }

        /// <summary>
        /// Calculate bounding box of mesh using tag.
        /// </summary>
        private BoundingBox CalculateBoxBoundary(ModelMesh in_Mesh, Matrix in_mWorldTransform)
        {
            return ((ModelMeshTag)in_Mesh.Tag).Boundary.ToWorldSpace(in_mWorldTransform);
        }

        /// <summary>
        /// Render entity.
        /// </summary>
        /// <param name="in_View">Current view.</param>
        /// <param name="in_Desc">Technique to render with.</param>
        public void Render(ViewRepresentation in_View, TechniqueDescription in_Desc)
        {
            Matrix[] mBoneTransforms = new Matrix[m_Model.Bones.Count];
            m_Model.CopyAbsoluteBoneTransformsTo(mBoneTransforms);
            // The graphics device is fetched once for the whole call and reused for every part.
            GraphicsDevice device = Engine.InternalCommunicator.GraphicsDevice;

            foreach (ModelMesh mesh in m_Model.Meshes)
            {
                foreach (ModelMeshPart part in mesh.MeshParts)
                {
                    // Skip parts whose effect lacks the requested technique
                    if (part.Effect.Techniques[in_Desc.Name] == null)
                        continue;

                    part.Effect.CurrentTechnique = part.Effect.Techniques[in_Desc.Name];
                    in_Desc.SetupEffect(part.Effect);
                    RendererHelper.SetupMatricesForEffect(
                        part.Effect,
                        mBoneTransforms[mesh.ParentBone.Index] * Transformation,
                        in_View.ViewTransform,
                        in_View.ProjectionTransform
                    );

                    // The vertex declaration, vertex stream and index buffer are bound again for
                    // each part, because parts can differ in layout, offset and stride.
                    device.VertexDeclaration = part.VertexDeclaration;
                    device.Vertices[0].SetSource(mesh.VertexBuffer, part.StreamOffset, part.VertexStride);
                    device.Indices = mesh.IndexBuffer;

                    // SaveState makes the effect restore the device state when End is called.
                    part.Effect.Begin(SaveStateMode.SaveState);
                    foreach (EffectPass pass in part.Effect.CurrentTechnique.Passes)
                    {
                        pass.Begin();
                        // Draws PrimitiveCount triangles, reading indices from StartIndex and
                        // offsetting each index by BaseVertex.
                        device.DrawIndexedPrimitives(
                            PrimitiveType.TriangleList,
                            part.BaseVertex,
                            0,
                            part.NumVertices,
                            part.StartIndex,
                            part.PrimitiveCount
                        );
                        pass.End();
                    }
                    // Ends the Begin above; each Begin must be paired with an End before the next
                    // part's effect is started.
                    part.Effect.End();
                }
            }
        }

        /// <summary>
        /// Update entity.
        /// </summary>
        /// <param name="in_fDeltaTime">Time scale from previous update.</param>
        public void Update(float in_fDeltaTime)
        {
        }
    }
}

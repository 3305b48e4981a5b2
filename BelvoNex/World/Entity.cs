using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Utils;
using BelvoNex.Graphics;

namespace BelvoNex.World
{
    /// <summary>
    /// World manager entity
    /// </summary>
    public abstract class Entity
    {
        #region Private fields

        /// <summary>
        /// Reference to Manager
        /// </summary>
        private WorldManager m_Manager;

        /// <summary>
        /// Reference to Sector
        /// </summary>
        private Sector m_Sector;

        /// <summary>
        /// Node in which entity is
        /// </summary>
        private Sector.Node m_Node;

        /// <summary>
        /// Transformation for the entity
        /// </summary>
        private Matrix m_mTransformation;

        /// <summary>
        /// Local boundary
        /// </summary>
        private BoundingBox m_LocalBoundary;

        /// <summary>
        /// World space boundary
        /// </summary>
        private BoundingBox m_WorldBoundary;

        /// <summary>
        /// Position (if regular entity type)
        /// </summary>
        private Vector3 m_vPosition;

        /// <summary>
        /// Rotation (if regular entity type)
        /// </summary>
        private Vector3 m_vRotation;

        /// <summary>
        /// Scale (if regular entity type)
        /// </summary>
        private Vector3 m_vScale;

        #endregion

        #region Construction

        /// <summary>
        /// Constructor
        /// </summary>
        public Entity(Vector3 in_vPosition, Vector3 in_vRotation, Vector3 in_vScale, BoundingBox in_LocalBoundary)
        {
            // Fields are set before the transform is computed. Right after construction the entity
            // has no sector yet, so no sector update happens.
            m_vPosition = in_vPosition;
            m_vRotation = in_vRotation;
            m_vScale = in_vScale;
            m_LocalBoundary = in_LocalBoundary;

            // Initialize transform
            CalculateTransformation();
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Manager
        /// </summary>
        public WorldManager Manager { get { return m_Manager; } }

        /// <summary>
        /// Sector
        /// </summary>
        public Sector Sector { get { return m_Sector; } }

        // Internal use only (serialization)
        internal Sector.Node Node { get { return m_Node; } }
        
        // Internal use only (serialization)
        internal void OnAdd(WorldManager in_Manager)
        {
            // Only the manager reference is tracked here. Sector attachment goes through
            // OnAttachToNode.
            m_Manager = in_Manager;
        }
        
        // Internal use only (serialization)
        internal void OnRemove()
        {
            m_Manager = null;
        }

        #endregion

        #region Maintenance

        /// <summary>
        /// Calculate transformation
        /// </summary>
        private void CalculateTransformation()
        {
            // Calculate transformation matrix
            m_mTransformation =
                Matrix.CreateScale(m_vScale) *
                Matrix.CreateRotationX(m_vRotation.X) *
                Matrix.CreateRotationY(m_vRotation.Y) *
                Matrix.CreateRotationZ(m_vRotation.Z) *
                Matrix.CreateTranslation(m_vPosition);

            // Update world boundary
            UpdateWorldBoundary();
        }

        /// <summary>
        /// The world box is always rebuilt from the local box and the current matrix, so either one
        /// changing needs this call.
        /// </summary>
        private void UpdateWorldBoundary()
        {
            // Calculate bounding box in the world space
            m_WorldBoundary = BoundingBoxHelper.ToWorldSpace(m_LocalBoundary, m_mTransformation);

            // A sector is only notified while the entity is attached to a node, because its
            // boundary may now belong elsewhere.
            if (m_Sector != null)
                m_Sector.UpdateEntity(this);
        }

        #endregion

        #region Public properties

        /// <summary>
        /// Transformation
        /// </summary>
        public Matrix Transformation { get { return m_mTransformation; } }

        /// <summary>
        /// Local boundary
        /// </summary>
        public BoundingBox LocalBoundary
        {
            get { return m_LocalBoundary; }
            set
            {
                // Set field
                m_LocalBoundary = value;

                // Reupdate world boundary
                UpdateWorldBoundary();
            }
        }

        /// <summary>
        /// World boundary
        /// </summary>
        public BoundingBox WorldBoundary { get { return m_WorldBoundary; } }

        /// <summary>
        /// Position (if regular entity type)
        /// </summary>
        public Vector3 Position
        {
            // Setting the position rebuilds the whole matrix and the world boundary.
            get { return m_vPosition; }
            set
            {
                m_vPosition = value;
                CalculateTransformation();
            }
        }

        /// <summary>
        /// Rotation (if regular entity type)
        /// </summary>
        public Vector3 Rotation
        {
            get { return m_vRotation; }
            set
            {
                // Rotation is in radians and applied X, then Y, then Z, after scale and before
                // translation.
                m_vRotation = value;
                CalculateTransformation();
            }
        }

        /// <summary>
        /// Scale (if regular entity type)
        /// </summary>
        public Vector3 Scale
        {
            get { return m_vScale; }
            set
            {
                m_vScale = value;
                CalculateTransformation();
            }
        }

        #endregion

        #region Internal methods

        /// <summary>
        /// Called from Sector. There is no need in it in the client code
        /// </summary>
        /// <param name="in_Sector"></param>
        /// <param name="in_Node"></param>
        internal void OnAttachToNode(Sector in_Sector, Sector.Node in_Node)
        {
            // Only Sector sets this. Afterwards every boundary change is reported back to it.
            m_Sector = in_Sector;
            m_Node = in_Node;
        }

        /// <summary>
        /// Called from Sector. There is no need in it in the client code.
        /// </summary>
        internal void OnDetachFromNode()
        {
            // After detaching, boundary changes are no longer reported to any sector.
            m_Sector = null;
            m_Node = null;
        }

        #endregion
    }
}

/*
 * Holds a mesh's bounding box so it can be attached as the mesh's tag.
 */
using System;

using Microsoft.Xna.Framework;

[Serializable]
public class ModelMeshTag
{
    public BoundingBox Boundary
    {
        get { return m_Boundary; }
    }
    BoundingBox m_Boundary;

    public ModelMeshTag(BoundingBox in_Boundary)
    {
        m_Boundary = in_Boundary;
    }
}

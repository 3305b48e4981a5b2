/*
 * Extends the standard model processor so that each mesh carries a bounding box. Before the base
 * conversion runs, one recursive pass adds normals and, where possible, tangent frames, and a
 * second pass collects one box per mesh into a list. After the base builds the model, each mesh's
 * tag is made from the box at the same index.
 */
using System;
using System.Collections.Generic;

using System.ComponentModel;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Content.Pipeline.Serialization.Compiler;

namespace BelvoNex.ContentPipeline
{
    [ContentProcessor(DisplayName = "BelvoNex XNA model processor")]
    class XNAModelProcessor : ModelProcessor
    {
        public override ModelContent Process(NodeContent input, ContentProcessorContext context)
        {
            // Both passes run before base.Process so that the new vertex channels and the box list
            // are ready when the meshes are converted.
            CalculateNormalsAndTangents(input);
            CalculateBoundary(input);

            ModelContent model = base.Process(input, context);

            // Store the boundaries
            for (int i = 0; i < model.Meshes.Count; i++)
                model.Meshes[i].Tag = new ModelMeshTag(m_Boundaries[i]);

            return model;
        }
        /// <summary>
        /// This walks depth-first, the node before its children as the model's meshes are built,
        /// adding one box per mesh from its untransformed positions.
        /// </summary>
        void CalculateBoundary(NodeContent in_Content)
        {
            if (in_Content is MeshContent)
            {
                m_Boundaries.Add(BoundingBox.CreateFromPoints((in_Content as MeshContent).Positions));
            }
            foreach (NodeContent child in in_Content.Children)
            {
                CalculateBoundary(child);
            }
        }
        void CalculateNormalsAndTangents(NodeContent in_Node)
        {
            MeshContent mesh = in_Node as MeshContent;
            if (mesh != null)
            {
                // Passing true overwrites any normals that are already present.
                MeshHelper.CalculateNormals(mesh, true);
                bool hasTangents = false;
                bool hasTextureCoordinates = true;
                foreach (GeometryContent geometry in mesh.Geometry)
                {
                    // Once one geometry lacks channel 0, the && keeps this flag false for the rest
                    // of the loop.
                    hasTextureCoordinates = hasTextureCoordinates && geometry.Vertices.Channels.Contains(VertexChannelNames.TextureCoordinate(0));
                    // Finding one tangent channel ends the scan, because tangents are not computed
                    // in that case.
                    if (geometry.Vertices.Channels.Contains(VertexChannelNames.Tangent(0)))
                    {
                        hasTangents = true;
                        break;
                    }
                }
                // Tangents and binormals come from texture channel 0, and only when every geometry
                // in the mesh has it and none already has a tangent channel.
                if (!hasTangents && hasTextureCoordinates)
                {
                    MeshHelper.CalculateTangentFrames(mesh, VertexChannelNames.TextureCoordinate(0), 
                        VertexChannelNames.Tangent(0), VertexChannelNames.Binormal(0));
                }
            }
            // Children are visited after the node itself, in the same order CalculateBoundary
            // uses.
            foreach (NodeContent child in in_Node.Children)
            {
                CalculateNormalsAndTangents(child);
            }
        }

        /// <summary>
        /// Filled in node order by CalculateBoundary and read by index in Process, with one entry
        /// per mesh.
        /// </summary>
        List<BoundingBox> m_Boundaries = new List<BoundingBox>();
    }
}

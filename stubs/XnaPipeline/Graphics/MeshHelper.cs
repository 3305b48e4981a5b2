// Stand-in for XNA 1.0's MeshHelper (see README.md): normals, tangent frames and cache ordering, computed for real.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Microsoft.Xna.Framework.Content.Pipeline.Graphics
{
    public static class MeshHelper
    {
        private const int CacheSize = 16;

        /// <summary>
        /// Smooth normals: each position gets the sum of the normals of the triangles around it, weighted by their
        /// area. Front faces wind clockwise. Geometry that has normals keeps them unless overwriteExistingNormals.
        /// </summary>
        public static void CalculateNormals(MeshContent mesh, bool overwriteExistingNormals)
        {
            Vector3[] sums = new Vector3[mesh.Positions.Count];
            foreach (GeometryContent geometry in mesh.Geometry)
            {
                List<int> positions = geometry.Vertices.PositionIndices;
                for (int i = 0; i + 2 < geometry.Indices.Count; i += 3)
                {
                    int a = positions[geometry.Indices[i]], b = positions[geometry.Indices[i + 1]], c = positions[geometry.Indices[i + 2]];
                    Vector3 normal = Vector3.Cross(mesh.Positions[c] - mesh.Positions[a], mesh.Positions[b] - mesh.Positions[a]);
                    sums[a] += normal;
                    sums[b] += normal;
                    sums[c] += normal;
                }
            }

            string name = VertexChannelNames.Normal(0);
            foreach (GeometryContent geometry in mesh.Geometry)
            {
                if (overwriteExistingNormals || !geometry.Vertices.Channels.Contains(name))
                    geometry.Vertices.Channels.Add(name, geometry.Vertices.PositionIndices.Select(p => Unit(sums[p], Vector3.Up)));
            }
        }

        /// <summary>
        /// Per-vertex tangent (along growing U) and binormal (along growing V) from the triangles' texture
        /// coordinates, made orthogonal to the normal; the binormal keeps the side its V direction points to.
        /// A null channel name leaves that channel out.
        /// </summary>
        public static void CalculateTangentFrames(MeshContent mesh, string textureCoordinateChannelName, string tangentChannelName, string binormalChannelName)
        {
            foreach (GeometryContent geometry in mesh.Geometry)
            {
                VertexContent vertices = geometry.Vertices;
                if (!vertices.Channels.Contains(textureCoordinateChannelName) || !vertices.Channels.Contains(VertexChannelNames.Normal(0)))
                    throw new InvalidOperationException(string.Format("Mesh '{0}' needs channels {1} and {2} for tangent frames.", mesh.Name, textureCoordinateChannelName, VertexChannelNames.Normal(0)));

                VertexChannel<Vector2> uv = vertices.Channels.Get<Vector2>(textureCoordinateChannelName);
                VertexChannel<Vector3> normals = vertices.Channels.Get<Vector3>(VertexChannelNames.Normal(0));
                Vector3[] uDirections = new Vector3[vertices.VertexCount], vDirections = new Vector3[vertices.VertexCount];
                for (int i = 0; i + 2 < geometry.Indices.Count; i += 3)
                {
                    int a = geometry.Indices[i], b = geometry.Indices[i + 1], c = geometry.Indices[i + 2];
                    Vector3 p = mesh.Positions[vertices.PositionIndices[a]];
                    Vector3 e1 = mesh.Positions[vertices.PositionIndices[b]] - p, e2 = mesh.Positions[vertices.PositionIndices[c]] - p;
                    Vector2 d1 = uv[b] - uv[a], d2 = uv[c] - uv[a];
                    float determinant = d1.X * d2.Y - d2.X * d1.Y;
                    if (determinant == 0)
                        continue;

                    Vector3 u = (e1 * d2.Y - e2 * d1.Y) / determinant, v = (e2 * d1.X - e1 * d2.X) / determinant;
                    foreach (int vertex in new[] { a, b, c })
                    {
                        uDirections[vertex] += u;
                        vDirections[vertex] += v;
                    }
                }

                Vector3[] tangents = new Vector3[vertices.VertexCount], binormals = new Vector3[vertices.VertexCount];
                for (int i = 0; i < vertices.VertexCount; i++)
                {
                    Vector3 n = normals[i];
                    Vector3 fallback = Vector3.Cross(n, Math.Abs(n.X) < 0.9f ? Vector3.UnitX : Vector3.UnitY);
                    tangents[i] = Unit(uDirections[i] - n * Vector3.Dot(n, uDirections[i]), Unit(fallback, Vector3.UnitX));
                    binormals[i] = Vector3.Cross(n, tangents[i]);
                    if (Vector3.Dot(binormals[i], vDirections[i]) < 0)
                        binormals[i] = -binormals[i];
                }

                if (tangentChannelName != null)
                    vertices.Channels.Add(tangentChannelName, tangents);
                if (binormalChannelName != null)
                    vertices.Channels.Add(binormalChannelName, binormals);
            }
        }

        /// <summary>
        /// Reorders each geometry's triangles greedily so that the next one shares the most vertices with the
        /// last CacheSize vertices used, then orders the vertices by first use.
        /// </summary>
        public static void OptimizeForCache(MeshContent mesh)
        {
            foreach (GeometryContent geometry in mesh.Geometry)
            {
                IndexCollection indices = geometry.Indices;
                int triangleCount = indices.Count / 3;
                List<int>[] trianglesOfVertex = Enumerable.Range(0, geometry.Vertices.VertexCount).Select(i => new List<int>()).ToArray();
                for (int t = 0; t < triangleCount; t++)
                    for (int k = 0; k < 3; k++)
                        trianglesOfVertex[indices[3 * t + k]].Add(t);

                bool[] done = new bool[triangleCount];
                List<int> cache = new List<int>(), ordered = new List<int>();
                int nextUnused = 0;
                for (int n = 0; n < triangleCount; n++)
                {
                    int best = -1, bestScore = 0;
                    foreach (int vertex in cache)
                        foreach (int t in trianglesOfVertex[vertex])
                        {
                            int score = done[t] ? 0 : Enumerable.Range(0, 3).Count(k => cache.Contains(indices[3 * t + k]));
                            if (score > bestScore)
                            {
                                best = t;
                                bestScore = score;
                            }
                        }
                    if (best < 0)
                    {
                        while (done[nextUnused])
                            nextUnused++;
                        best = nextUnused;
                    }

                    done[best] = true;
                    for (int k = 0; k < 3; k++)
                    {
                        int vertex = indices[3 * best + k];
                        ordered.Add(vertex);
                        cache.Remove(vertex);
                        cache.Insert(0, vertex);
                    }
                    if (cache.Count > CacheSize)
                        cache.RemoveRange(CacheSize, cache.Count - CacheSize);
                }

                // Vertices no triangle uses go last.
                int[] order = ordered.Concat(Enumerable.Range(0, geometry.Vertices.VertexCount)).Distinct().ToArray();
                int[] newIndex = new int[order.Length];
                for (int i = 0; i < order.Length; i++)
                    newIndex[order[i]] = i;
                geometry.Vertices.Reorder(order);
                for (int i = 0; i < ordered.Count; i++)
                    indices[i] = newIndex[ordered[i]];
            }
        }

        private static Vector3 Unit(Vector3 v, Vector3 fallback) => v.LengthSquared() > 1e-12f ? Vector3.Normalize(v) : fallback;
    }
}

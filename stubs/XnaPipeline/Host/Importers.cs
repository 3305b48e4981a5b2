// Stand-in for the XNA importers (see README.md), for the placeholder sources: Wavefront .obj models with
// their .mtl materials, images, effect (.fx) files, and XML (.xml, .spritefont) in the XNA content layout.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using XnaColor = Microsoft.Xna.Framework.Graphics.Color;

namespace Microsoft.Xna.Framework.Content.Pipeline
{
    internal static class Importers
    {
        internal static object Import(string file, PipelineBuild build)
        {
            build.Dependencies.Add(file);
            string name = Path.GetFileNameWithoutExtension(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".obj":
                    return ImportObj(file, name, build);
                case ".fx":
                    return new EffectContent { Name = name, Identity = new ContentIdentity(file), EffectCode = File.ReadAllText(file) };
                case ".xml":
                case ".spritefont":
                    return ImportXml(file, build);
                default:
                    return ImportImage(file, name);
            }
        }

        /// <summary>
        /// A root node holding one mesh, with a geometry per run of faces under one "usemtl". Faces are fanned into
        /// triangles wound clockwise, as XNA's front faces are; texture V grows downwards, as image rows do.
        /// </summary>
        private static NodeContent ImportObj(string file, string name, PipelineBuild build)
        {
            MeshContent mesh = new MeshContent { Name = name, Identity = new ContentIdentity(file) };
            NodeContent root = new NodeContent { Name = name, Identity = mesh.Identity };
            root.Children.Add(mesh);
            List<Vector2> uvs = new List<Vector2>();
            List<Vector3> normals = new List<Vector3>();
            Dictionary<string, MaterialContent> materials = new Dictionary<string, MaterialContent>();
            MaterialContent material = null;
            GeometryContent geometry = null;
            Dictionary<string, int> vertices = null;
            List<Vector2> vertexUvs = null;
            List<Vector3> vertexNormals = null;
            foreach (string line in File.ReadAllLines(file).Concat(new[] { "usemtl" }))
            {
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                switch (f.FirstOrDefault())
                {
                    case "v":
                        mesh.Positions.Add(new Vector3(Float(f[1]), Float(f[2]), Float(f[3])));
                        break;
                    case "vt":
                        uvs.Add(new Vector2(Float(f[1]), 1 - Float(f[2])));
                        break;
                    case "vn":
                        normals.Add(new Vector3(Float(f[1]), Float(f[2]), Float(f[3])));
                        break;
                    case "mtllib":
                        ImportMtl(Path.Combine(Path.GetDirectoryName(file), f[1]), materials, build);
                        break;
                    case "usemtl":
                        if (geometry != null)
                        {
                            if (uvs.Count > 0)
                                geometry.Vertices.Channels.Add(VertexChannelNames.TextureCoordinate(0), vertexUvs);
                            if (normals.Count > 0)
                                geometry.Vertices.Channels.Add(VertexChannelNames.Normal(0), vertexNormals);
                            geometry = null;
                        }
                        material = f.Length > 1 ? materials[f[1]] : null;
                        break;
                    case "f":
                        if (geometry == null)
                        {
                            mesh.Geometry.Add(geometry = new GeometryContent { Material = material });
                            vertices = new Dictionary<string, int>();
                            vertexUvs = new List<Vector2>();
                            vertexNormals = new List<Vector3>();
                        }

                        int[] corners = new int[f.Length - 1];
                        for (int i = 1; i < f.Length; i++)
                        {
                            if (!vertices.TryGetValue(f[i], out corners[i - 1]))
                            {
                                // v/vt/vn, 1-based; vt and vn may be left out.
                                string[] refs = f[i].Split('/');
                                vertices[f[i]] = corners[i - 1] = geometry.Vertices.VertexCount;
                                geometry.Vertices.PositionIndices.Add(int.Parse(refs[0]) - 1);
                                vertexUvs.Add(refs.Length > 1 && refs[1].Length > 0 ? uvs[int.Parse(refs[1]) - 1] : Vector2.Zero);
                                vertexNormals.Add(refs.Length > 2 ? normals[int.Parse(refs[2]) - 1] : Vector3.Zero);
                            }
                        }
                        for (int i = 2; i < corners.Length; i++)
                        {
                            geometry.Indices.Add(corners[0]);
                            geometry.Indices.Add(corners[i]);
                            geometry.Indices.Add(corners[i - 1]);
                        }
                        break;
                }
            }
            return root;
        }

        /// <summary>Each "newmtl" is a BasicMaterialContent: Kd, map_Kd as "Texture", bump or map_bump as "Bump0".</summary>
        private static void ImportMtl(string file, Dictionary<string, MaterialContent> materials, PipelineBuild build)
        {
            build.Dependencies.Add(file);
            BasicMaterialContent material = null;
            foreach (string line in File.ReadAllLines(file))
            {
                string[] f = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                switch (f.FirstOrDefault())
                {
                    case "newmtl":
                        materials[f[1]] = material = new BasicMaterialContent { Name = f[1], Identity = new ContentIdentity(file) };
                        break;
                    case "Kd":
                        material.DiffuseColor = new Vector3(Float(f[1]), Float(f[2]), Float(f[3]));
                        break;
                    case "map_Kd":
                    case "bump":
                    case "map_bump":
                        material.Textures[f[0] == "map_Kd" ? "Texture" : "Bump0"] = new ExternalReference<TextureContent>(Path.Combine(Path.GetDirectoryName(file), f[1]));
                        break;
                }
            }
        }

        private static TextureContent ImportImage(string file, string name)
        {
            using (Bitmap bitmap = new Bitmap(file))
            {
                byte[] pixels = new byte[bitmap.Width * bitmap.Height * 4];
                for (int y = 0; y < bitmap.Height; y++)
                    for (int x = 0; x < bitmap.Width; x++)
                    {
                        System.Drawing.Color c = bitmap.GetPixel(x, y);
                        int i = (y * bitmap.Width + x) * 4;
                        pixels[i] = c.R;
                        pixels[i + 1] = c.G;
                        pixels[i + 2] = c.B;
                        pixels[i + 3] = c.A;
                    }
                return new TextureContent(bitmap.Width, bitmap.Height, pixels) { Name = name, Identity = new ContentIdentity(file) };
            }
        }

        /// <summary>
        /// XnaContent/Asset with Type="[prefix:]Type"; each child element sets the public field or property of its
        /// name. Vectors are space-separated numbers, a Color is hex AARRGGBB, an enum is its member names.
        /// </summary>
        private static object ImportXml(string file, PipelineBuild build)
        {
            XElement asset = XDocument.Load(file).Root.Element("Asset");
            string typeName = (string)asset.Attribute("Type");
            int colon = typeName.IndexOf(':');
            if (colon >= 0)
                typeName = asset.GetNamespaceOfPrefix(typeName.Substring(0, colon)).NamespaceName + "." + typeName.Substring(colon + 1);

            Type type = build.FindType(typeName);
            object value = Activator.CreateInstance(type, true);
            foreach (XElement element in asset.Elements())
            {
                MemberInfo member = type.GetMember(element.Name.LocalName).FirstOrDefault()
                    ?? throw new InvalidDataException(file + ": " + type + " has no member " + element.Name.LocalName + ".");
                FieldInfo field = member as FieldInfo;
                PropertyInfo property = member as PropertyInfo;
                // Each member is read from its element's text alone; the nested elements,
                // collections and null markers that XNA's intermediate XML allows are not parsed
                // here.
                object parsed = Parse(element.Value.Trim(), field != null ? field.FieldType : property.PropertyType);
                if (field != null)
                    field.SetValue(value, parsed);
                else
                    property.SetValue(value, parsed);
            }
            if (value is ContentItem)
                ((ContentItem)value).Identity = new ContentIdentity(file);
            return value;
        }

        private static object Parse(string text, Type type)
        {
            float[] f = type == typeof(Vector2) || type == typeof(Vector3) || type == typeof(Vector4)
                ? text.Split((char[])null, StringSplitOptions.RemoveEmptyEntries).Select(Float).ToArray() : null;
            if (type == typeof(Vector2))
                return new Vector2(f[0], f[1]);
            if (type == typeof(Vector3))
                return new Vector3(f[0], f[1], f[2]);
            if (type == typeof(Vector4))
                return new Vector4(f[0], f[1], f[2], f[3]);
            if (type == typeof(XnaColor))
                return new XnaColor { PackedValue = uint.Parse(text, NumberStyles.HexNumber) };
            if (type.IsEnum)
                return Enum.Parse(type, text);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        private static float Float(string text) => float.Parse(text, CultureInfo.InvariantCulture);
    }
}

// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Content.ContentReader (see README.md): reads the stand-in .xnb format below.
//
// The stand-in content format (written by stubs/XnaPipeline's ContentWriter, read here). Little-endian,
// BinaryWriter conventions; "string" = BinaryWriter.Write(string) (7-bit length prefix, UTF-8).
//
// File <root>/<asset>.xnb:
//   "XNBs" (4 ASCII bytes), byte format version = 1
//   7-bit int N, then N strings: the type readers' names as each writer recorded them
//     (GetRuntimeReader(TargetPlatform.Windows)); ", Version=..., Culture=..." after the assembly is ignored
//   object record: the asset
// Object record (WriteObject<T> / ReadObject<T>): 7-bit int, 0 = null, else 1 + index into the reader
//   table; then whatever that writer wrote. The reader type is found by type name + assembly simple
//   name (already loaded, else loaded from the program folder), created even if non-public, and its
//   Read(ContentReader, existingInstance) called. Project readers resolve the same way.
// Raw values: Vector2/3/4 = 2/3/4 floats; Quaternion = 4 floats X,Y,Z,W; Matrix = 16 floats M11,M12..M44;
//   Color = 4 bytes R,G,B,A.
// Built-in readers, "Microsoft.Xna.Framework.Content.<Name>, Microsoft.Xna.Framework":
//   BooleanReader, Int32Reader, SingleReader, StringReader: the value
//   Vector2Reader, Vector3Reader, Vector4Reader, MatrixReader, ColorReader: raw value
//   BoundingBoxReader: Vector3 Min, Vector3 Max    BoundingSphereReader: Vector3 Center, float Radius
//   BlendReader: int32 (Microsoft.Xna.Framework.Graphics.Blend)
//   Texture2DReader: int32 SurfaceFormat, int32 width, int32 height, int32 levelCount,
//     width*height*4 bytes R,G,B,A of level 0, top row first
//   EffectReader: int32 byteCount, the UTF-8 text of the .fx file (its declarations are parsed, below)
//   BasicEffectReader: object Texture (Texture2D or null), Vector3 DiffuseColor
//   EffectMaterialReader: object Effect (an EffectReader record), 7-bit int count, count x (string
//     parameterName, object value); a value (Texture2D, float, int, bool, Vector2/3/4, Matrix, string)
//     is set on the parameter of that name when the effect declares it, others are ignored
//   SpriteFontReader: string fontName, float size (points), int32 style (System.Drawing.FontStyle bits)
//   ModelReader: int32 boneCount, boneCount x (string name, Matrix transform, int32 parentIndex or -1), parents first;
//     int32 meshCount, meshCount x (string name, int32 parentBoneIndex, Vector3 sphereCenter,
//       float sphereRadius, int32 vertexByteCount, the vertex bytes, int32 indexCount, indexCount x int16,
//       int32 partCount, partCount x (int32 streamOffset, baseVertex, numVertices, startIndex,
//         primitiveCount, vertexStride, int32 elementCount, elementCount x (int16 stream, int16 offset,
//         int32 VertexElementFormat, int32 VertexElementMethod, int32 VertexElementUsage, byte usageIndex),
//         object effect (EffectMaterialReader or BasicEffectReader record), object tag),
//       object tag);
//     object tag
// Effect files (.fx, declarations only): // and /* */ comments ignored;
//   parameter: [uniform|shared|static|const]* TYPE NAME ['[' N ']'] [':' SEMANTIC] ['=' ...] ';'
//     TYPE: bool int float float2 float3 float4 float4x4 float3x3 float4x3 texture texture2D texture3D
//     textureCUBE string; N = array size (Elements.Count);
//   sampler|sampler2D|samplerCUBE NAME [= sampler_state { ... }] ';' is not a parameter;
//   technique NAME { pass NAME { ... } ... } declares a technique and its passes.
using System.IO;
using System.Text;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Content
{
    public sealed class ContentReader : BinaryReader
    {
        private ContentTypeReader[] typeReaders;

        internal ContentReader(ContentManager contentManager, Stream input, string assetName)
            : base(input, Encoding.UTF8)
        {
            this.ContentManager = contentManager;
            this.AssetName = assetName;
        }

        public ContentManager ContentManager { get; }

        public string AssetName { get; }

        /// <summary>The device of the content manager's graphics device service.</summary>
        internal GraphicsDevice GraphicsDevice
        {
            get
            {
                IGraphicsDeviceService service = this.ContentManager.ServiceProvider.GetService(typeof(IGraphicsDeviceService)) as IGraphicsDeviceService;
                if (service == null || service.GraphicsDevice == null)
                {
                    throw new ContentLoadException("Loading \"" + this.AssetName + "\" needs a graphics device, and no IGraphicsDeviceService has one.");
                }
                return service.GraphicsDevice;
            }
        }

        /// <summary>Reads an object record; a disposable object is disposed by the manager's Unload.</summary>
        public T ReadObject<T>()
        {
            int index = this.Read7BitEncodedInt();
            if (index == 0)
            {
                return default(T);
            }
            if (index > this.typeReaders.Length)
            {
                throw new ContentLoadException("Bad type reader index " + index + ".");
            }
            object value = this.typeReaders[index - 1].Read(this, null);
            this.ContentManager.Track(value);
            return (T)value;
        }

        public Vector2 ReadVector2() => new Vector2(this.ReadSingle(), this.ReadSingle());

        public Vector3 ReadVector3() => new Vector3(this.ReadSingle(), this.ReadSingle(), this.ReadSingle());

        public Vector4 ReadVector4() => new Vector4(this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), this.ReadSingle());

        public Matrix ReadMatrix() => new Matrix(
            this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), this.ReadSingle(),
            this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), this.ReadSingle(),
            this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), this.ReadSingle(),
            this.ReadSingle(), this.ReadSingle(), this.ReadSingle(), this.ReadSingle());

        public Color ReadColor() => new Color(this.ReadByte(), this.ReadByte(), this.ReadByte(), this.ReadByte());

        internal int ReadCount() => this.Read7BitEncodedInt();

        /// <summary>A resource made by a reader besides the object records, for Unload to dispose.</summary>
        internal T Own<T>(T resource)
        {
            this.ContentManager.Track(resource);
            return resource;
        }

        internal object ReadAsset()
        {
            byte[] magic = this.ReadBytes(4);
            if (magic.Length != 4 || Encoding.ASCII.GetString(magic) != "XNBs" || this.ReadByte() != 1)
            {
                throw new ContentLoadException("\"" + this.AssetName + "\" is not a stand-in .xnb file of version 1.");
            }
            this.typeReaders = new ContentTypeReader[this.Read7BitEncodedInt()];
            for (int i = 0; i < this.typeReaders.Length; i++)
            {
                this.typeReaders[i] = ContentTypeReader.Create(this.ReadString());
            }
            return this.ReadObject<object>();
        }
    }
}

/*
 * Builds content with the BelvoNex pipeline plug-in, writes it as .xnb files under TestContent and
 * loads it back through a ContentManager. The ContentManager's only service is a stub graphics
 * device service. The tests check a model tag's bounding box for both model processors, an
 * untextured build, a field-for-field particle settings round trip and which material textures get
 * mipmaps. Pipeline makes a new build host on every call, so builds share no state. WriteAndLoad
 * writes an asset before loading it, so a load depends on the write having run first.
 */
using System;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using BelvoNex.ContentPipeline.Model;
using BelvoNex.ContentPipeline.ParticleSystem;
using BelvoNex.Engine.Graphics.Effects;
using BelvoNex.Engine.World.Entities;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
using Microsoft.Xna.Framework.Graphics;
using Xunit;
using XnaColor = Microsoft.Xna.Framework.Graphics.Color;

namespace BelvoNex.Tests
{
    public class ContentPipelineTests
    {
        static readonly string BaseDirectory = AppDomain.CurrentDomain.BaseDirectory;
        static readonly string PlaceholderModel = Path.Combine(BaseDirectory, "Content", "Models", "Placeholder.obj");

        /// <summary>
        /// The build host with the BelvoNex.ContentPipeline plug-in, working in the test folder, where the csproj copies the placeholder
        /// model and the material effects that the two model processors name (Default.fx, PlaceholderPlaceholder.fx
        /// in ./Content/Shaders).
        /// </summary>
        static PipelineBuild Pipeline() => new PipelineBuild(BaseDirectory, new[] { typeof(BelvoNexModelProcessor).Assembly });

        /// <summary>
        /// Each asset is written to TestContent/&lt;asset&gt;.xnb under the test folder.
        /// </summary>
        static void Write(object content, string asset) => Pipeline().Write(content, Path.Combine(BaseDirectory, "TestContent", asset + ".xnb"));

        /// <summary>
        /// Builds the placeholder model (a 50 x 1 x 50 slab about the origin) into TestContent/<paramref name="asset"/>.
        /// </summary>
        internal static void BuildBox(string asset, string processor) => Write(Pipeline().Build(PlaceholderModel, processor), asset);

        /// <summary>
        /// The write has to finish before Load, because the ContentManager reads the file that was
        /// just written.
        /// </summary>
        static T WriteAndLoad<T>(object content, string asset)
        {
            Write(content, asset);
            GameServiceContainer services = new GameServiceContainer();
            services.AddService(typeof(IGraphicsDeviceService), new DeviceService());
            return new ContentManager(services, "TestContent").Load<T>(asset);
        }

        [Theory]
        [InlineData(nameof(BelvoNexModelProcessor))]
        [InlineData(nameof(BelvoNex.Engine.ContentPipeline.Models.XnaModelProcessor))]
        public void ModelTagBoxEnclosesExactlyTheMeshPositions(string processor)
        {
            // Only "v x y z" lines are read, split on single spaces. Float parses with the
            // invariant culture, so decimal points read the same in any locale.
            Vector3[] positions = File.ReadLines(PlaceholderModel).Where(l => l.StartsWith("v ")).Select(l => l.Split(' '))
                .Select(f => new Vector3(Float(f[1]), Float(f[2]), Float(f[3]))).ToArray();

            // The asset is named after the processor, so the two theory cases write separate
            // files.
            Model model = WriteAndLoad<Model>(Pipeline().Build(PlaceholderModel, processor), processor);

            ModelTag tag = Assert.IsType<ModelTag>(model.Tag);
            // The comparison is exact: min and max are taken per axis over the OBJ's own vertex
            // values.
            Assert.Equal(new Vector3(positions.Min(p => p.X), positions.Min(p => p.Y), positions.Min(p => p.Z)), tag.Boundary.Min);
            Assert.Equal(new Vector3(positions.Max(p => p.X), positions.Max(p => p.Y), positions.Max(p => p.Z)), tag.Boundary.Max);

            // Without texture coordinates the model builds too, only without tangent frames.
            string untextured = Path.Combine(BaseDirectory, "Content", "Untextured", "Placeholder.obj");
            // The untextured copy goes into a sibling Content/Untextured folder, created if it is
            // missing.
            Directory.CreateDirectory(Path.GetDirectoryName(untextured));
            // vt lines are dropped, and each face index's middle field is cut. For example, "f
            // 1/2/3 4/5/6" becomes "f 1//3 4//6". The mtllib path gets a ../Models/ prefix so the
            // material library still resolves from the new folder.
            File.WriteAllLines(untextured, File.ReadLines(PlaceholderModel).Where(l => !l.StartsWith("vt "))
                .Select(l => Regex.Replace(l.Replace("mtllib ", "mtllib ../Models/"), @"/\d+/", "//")));
            // Only the mesh count is compared; this build is not written or loaded.
            Assert.Equal(model.Meshes.Count, ((ModelContent)Pipeline().Build(untextured, processor)).Meshes.Count);
        }

        [Fact]
        public void ParticleSettingsComeBackFieldForField()
        {
            // Each field gets a distinct, non-default value, so a swapped or skipped field would
            // show up.
            ParticleSystemSettingsContent content = new ParticleSystemSettingsContent
            {
                MaxParticles = 7, LifeTime = 2.5f, ParticlesPerSecond = 30,
                MinStartVelocity = new Vector3(-1, 2, -3), MaxStartVelocity = new Vector3(4, 5, 6), GlobalForce = new Vector3(0, -9.8f, 0.5f),
                EndVelocity = 0.25f, MinColor = new XnaColor(new Vector4(0.2f, 0.4f, 0.6f, 0.8f)), MaxColor = XnaColor.Orange,
                MinRotationSpeed = -1.5f, MaxRotationSpeed = 3, MinStartSize = 0.1f, MaxStartSize = 0.2f, MinEndSize = 1.1f, MaxEndSize = 1.3f,
                SourceBlend = Blend.One, DestinationBlend = Blend.InverseSourceColor
            };

            ParticleSystemSettings settings = WriteAndLoad<ParticleSystemSettings>(content, "Particles");

            // This count guards the loop: adding a field to the content type fails here until the
            // test is updated.
            Assert.Equal(17, typeof(ParticleSystemSettingsContent).GetFields().Length);
            // Fields are matched by name. A runtime type lacking one makes GetField return null,
            // and the loop then fails.
            foreach (FieldInfo field in typeof(ParticleSystemSettingsContent).GetFields())
                Assert.Equal(field.GetValue(content), typeof(ParticleSystemSettings).GetField(field.Name).GetValue(settings));
        }

        [Fact]
        public void OnlyTheBump0TextureGetsMipmapsFromNormalHeightTextureProcessor()
        {
            // A blank 4x4 image is saved under TestContent on every run.
            string image = Path.Combine(BaseDirectory, "TestContent", "Blank4x4.png");
            Directory.CreateDirectory(Path.GetDirectoryName(image));
            using (Bitmap bitmap = new Bitmap(4, 4))
                bitmap.Save(image);
            MaterialContent material = new EffectMaterialContent();
            material.Textures.Add("Bump0", new ExternalReference<TextureContent>(image));
            material.Textures.Add("Texture", new ExternalReference<TextureContent>(image));

            MaterialContent result = Pipeline().Convert<MaterialContent, MaterialContent>(material, nameof(BelvoNexModelMaterialProcessor));

            // A full mipmap chain for 4x4 has levels of 4, 2 and 1, giving 3.
            Assert.Equal(3, result.Textures["Bump0"].Content.Mipmaps.Count);
            // The plain Texture slot keeps its single level.
            Assert.Single(result.Textures["Texture"].Content.Mipmaps);
        }

        static float Float(string text) => float.Parse(text, CultureInfo.InvariantCulture);

        sealed class DeviceService : IGraphicsDeviceService
        {
#pragma warning disable 67
            public event EventHandler DeviceCreated, DeviceDisposing, DeviceReset, DeviceResetting;
#pragma warning restore 67

            /// <summary>
            /// The device has a 1x1 back buffer.
            /// </summary>
            public GraphicsDevice GraphicsDevice { get; } = new GraphicsDevice(new PresentationParameters { BackBufferWidth = 1, BackBufferHeight = 1 });
        }
    }
}

using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BelvoNex.OldEngine.Tests
{
    /// <summary>
    /// TestArea holding Space on frame 3 and Escape on frame 5, recording the draw calls.
    /// </summary>
    sealed class ScriptedTestArea : global::TestArea.TestArea
    {
        public readonly List<DrawCall> Calls = new List<DrawCall>();
        public int Frames;

        protected override void Initialize()
        {
            ((IGraphicsDeviceService)Services.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice.DrawCallMade += Calls.Add;
            base.Initialize();
        }

        protected override void Update(GameTime gameTime)
        {
            Frames++;
            Keyboard.SetKeyDown(Keys.Space, Frames == 3);
            Keyboard.SetKeyDown(Keys.Escape, Frames == 5);
            base.Update(gameTime);
        }
    }

    public class TestAreaTests
    {
        [Fact]
        public void ModelBuiltByXNAModelProcessorCarriesABoxEnclosingEachMesh()
        {
            using (Game game = new Game())
            {
                new GraphicsDeviceManager(game).CreateDevice();
                Model model = new ContentManager(game.Services, "Content").Load<Model>("Models/Box1");

                foreach (ModelMesh mesh in model.Meshes)
                {
                    List<Vector3> positions = new List<Vector3>();
                    foreach (ModelMeshPart part in mesh.MeshParts)
                    {
                        byte[] vertices = new byte[part.StreamOffset + (part.BaseVertex + part.NumVertices) * part.VertexStride];
                        mesh.VertexBuffer.GetData(vertices);
                        short position = part.VertexDeclaration.GetVertexElements().Single(e => e.VertexElementUsage == VertexElementUsage.Position).Offset;
                        for (int i = part.StreamOffset + part.BaseVertex * part.VertexStride + position; i < vertices.Length; i += part.VertexStride)
                            positions.Add(new Vector3(BitConverter.ToSingle(vertices, i), BitConverter.ToSingle(vertices, i + 4), BitConverter.ToSingle(vertices, i + 8)));
                    }
                    Assert.Equal(BoundingBox.CreateFromPoints(positions), Assert.IsType<ModelMeshTag>(mesh.Tag).Boundary);
                }
            }
        }

        [Fact]
        public void TestAreaRendersItsSectorThroughHDRAndExitsOnEscape()
        {
            using (ScriptedTestArea game = new ScriptedTestArea())
            {
                game.Run();

                Assert.Equal(6, game.Frames);
                Assert.Contains(game.Calls, c => c.Technique == "SpotLightShadow" && ((RenderTarget2D)c.RenderTarget).Format == SurfaceFormat.Single);
                Assert.Contains(game.Calls, c => c.Technique == "SpotLight" && ((RenderTarget2D)c.RenderTarget).Format == SurfaceFormat.HalfVector4);
                Assert.Contains(game.Calls, c => c.Technique == "ComposeResults" && c.RenderTarget == null);
                Assert.Contains(game.Calls, c => c.PrimitiveType == PrimitiveType.LineList);
                Assert.StartsWith("FPS: ", game.Window.Title);
            }
        }
    }
}

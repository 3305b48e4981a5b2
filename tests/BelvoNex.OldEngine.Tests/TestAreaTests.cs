/*
 * Checks the old engine's test area and its model processor. Box1 is loaded through a
 * ContentManager, and each mesh's tag box is compared with positions read back from its vertex
 * buffer. A two-mesh hierarchy is built from a generated OBJ triangle through the old pipeline
 * assembly, which the extern alias reaches because its type names clash with this one's.
 * ScriptedTestArea drives the keyboard by frame number and records every draw call, so the last
 * test can run the real game loop and inspect its passes.
 */
extern alias OldPipeline;

using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Content.Pipeline;
using Microsoft.Xna.Framework.Content.Pipeline.Graphics;
using Microsoft.Xna.Framework.Content.Pipeline.Processors;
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
        /// <summary>
        /// Calls is filled from DrawCallMade, which Initialize subscribes before base.Initialize so
        /// that draws made while initializing are captured too.
        /// </summary>
        public readonly List<DrawCall> Calls = new List<DrawCall>();
        public int Frames;

        protected override void Initialize()
        {
            ((IGraphicsDeviceService)Services.GetService(typeof(IGraphicsDeviceService))).GraphicsDevice.DrawCallMade += Calls.Add;
            base.Initialize();
        }

        protected override void Update(GameTime gameTime)
        {
            // Frames counts Update calls, starting at 1. Each key is set down on its one frame and
            // up on every other frame.
            Frames++;
            Keyboard.SetKeyDown(Keys.Space, Frames == 3);
            Keyboard.SetKeyDown(Keys.Escape, Frames == 5);
            // The keys are set before base.Update, so the test area sees this frame's keyboard
            // state.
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
                        // The array reaches exactly the end of this part's vertices. For example,
                        // StreamOffset 0, BaseVertex 4, NumVertices 4 and stride 32 give 256
                        // bytes, and GetData fills it from the start of the buffer.
                        byte[] vertices = new byte[part.StreamOffset + (part.BaseVertex + part.NumVertices) * part.VertexStride];
                        mesh.VertexBuffer.GetData(vertices);
                        // The position's byte offset inside a vertex is found by usage, so the
                        // element order does not matter. Single throws if there is no Position
                        // element or more than one.
                        short position = part.VertexDeclaration.GetVertexElements().Single(e => e.VertexElementUsage == VertexElementUsage.Position).Offset;
                        // The loop starts at the part's first vertex plus the position offset and
                        // steps one stride at a time. Each position is read as three 4-byte
                        // floats.
                        for (int i = part.StreamOffset + part.BaseVertex * part.VertexStride + position; i < vertices.Length; i += part.VertexStride)
                            positions.Add(new Vector3(BitConverter.ToSingle(vertices, i), BitConverter.ToSingle(vertices, i + 4), BitConverter.ToSingle(vertices, i + 8)));
                    }
                    // The expected box is the tight min/max box of every position found.
                    Assert.Equal(BoundingBox.CreateFromPoints(positions), Assert.IsType<ModelMeshTag>(mesh.Tag).Boundary);
                }
            }

            // A mesh at the root with a mesh under it, neither with texture coordinates: each gets its own box.
            PipelineBuild build = new PipelineBuild(AppDomain.CurrentDomain.BaseDirectory, new[] { typeof(OldPipeline::ModelMeshTag).Assembly });
            // The one-triangle OBJ is rewritten on every run.
            string triangle = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Triangle.obj");
            File.WriteAllLines(triangle, new[] { "v 0 0 0", "v 1 0 0", "v 0 1 0", "f 1 2 3" });
            // The file is imported twice to get two separate mesh objects; the mesh is taken as
            // the first child of the imported root node.
            MeshContent outer = (MeshContent)((NodeContent)Importers.Import(triangle, build)).Children[0];
            MeshContent inner = (MeshContent)((NodeContent)Importers.Import(triangle, build)).Children[0];
            // Moving vertex 1 from (1, 0, 0) to (2, 0, 0) gives the inner mesh the box
            // (0,0,0)-(2,1,0), which differs from the outer mesh's (0,0,0)-(1,1,0).
            inner.Positions[1] = new Vector3(2, 0, 0);
            outer.Children.Add(inner);

            ModelContent built = build.Convert<NodeContent, ModelContent>(outer, "XNAModelProcessor");
            // The boxes are expected in order: the outer mesh first, then its child.
            Assert.Equal(new[] { new BoundingBox(Vector3.Zero, new Vector3(1, 1, 0)), new BoundingBox(Vector3.Zero, new Vector3(2, 1, 0)) },
                built.Meshes.Select(m => Assert.IsType<OldPipeline::ModelMeshTag>(m.Tag).Boundary));
        }

        [Fact]
        public void TestAreaRendersItsSectorThroughHDRAndExitsOnEscape()
        {
            using (ScriptedTestArea game = new ScriptedTestArea())
            {
                game.Run();

                // Exactly six updates are required: one more runs after the fifth, where Escape is
                // down.
                Assert.Equal(6, game.Frames);
                // The shadow pass must draw to a Single-format target and the lit pass to a
                // HalfVector4 (HDR) target. The compose pass must draw with a null target, and a
                // line-list draw must appear as well.
                Assert.Contains(game.Calls, c => c.Technique == "SpotLightShadow" && ((RenderTarget2D)c.RenderTarget).Format == SurfaceFormat.Single);
                Assert.Contains(game.Calls, c => c.Technique == "SpotLight" && ((RenderTarget2D)c.RenderTarget).Format == SurfaceFormat.HalfVector4);
                Assert.Contains(game.Calls, c => c.Technique == "ComposeResults" && c.RenderTarget == null);
                Assert.Contains(game.Calls, c => c.PrimitiveType == PrimitiveType.LineList);
                Assert.StartsWith("FPS: ", game.Window.Title);
            }
        }
    }
}

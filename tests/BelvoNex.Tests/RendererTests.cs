/*
 * Checks the renderer's passes over one frame of a SceneGame. Each box entity shares an effect
 * declaring every pass technique, and a spot light sits above the origin. RunFrame builds this
 * scene, applies an optional change, runs one frame and returns the draws. TechniquesOf then picks
 * out one entity's draws by its vertex buffer. Further tests cover culling, a shadowing light's
 * pass order, frames that fail when a light pass is missing, and entities whose effect lacks a
 * technique.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.Utils;
using BelvoNex.Engine.World.Lighting;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Xunit;

namespace BelvoNex.Tests
{
    public class RendererTests
    {
        /// <summary>
        /// These are the techniques used in this file. An effect missing one of them is how
        /// PassSkipsAnEffectWithoutItsTechnique tests skipping.
        /// </summary>
        static readonly string[] AllPasses = { "GenerateDepth", "Ambient", "ShadowSceneInfo", "SpotLight_PrePass", "SpotLight", "SpotLight_Shadows", "Transparent" };

        /// <summary>
        /// An effect declaring the techniques named, each with one pass.
        /// </summary>
        static Effect CreateEffect(GraphicsDevice device, IEnumerable<string> techniques) =>
            new Effect(device, string.Concat(techniques.Select(t => "technique " + t + " { pass P0 { } } ")));

        /// <summary>
        /// A spot 10 units above the origin, shining down on it.
        /// </summary>
        static SpotLight LightAbove(bool producesShadows) =>
            new SpotLight(new Spot(new Vector3(0, 10, 0), Vector3.Down, MathHelper.PiOver4, 1, 30), Color.White, 1, 0.001f, producesShadows);

        /// <summary>
        /// Runs one frame of a box at the origin, in view and lit by the spot above, and a box behind
        /// the viewer, after <paramref name="customize"/> has changed the scene; returns the draws.
        /// </summary>
        static List<DrawCall> RunFrame(bool producesShadows, Action<SceneGame> customize, out BoxEntity visible, out BoxEntity hidden)
        {
            // The scene lambda runs inside Run, during the game's Initialize. A lambda cannot
            // assign out parameters, so it writes to these locals, which are copied out
            // afterwards.
            BoxEntity inView = null, behind = null;
            List<DrawCall> draws = GameRunner.Run(new SceneGame(scene =>
            {
                Effect effect = CreateEffect(scene.Device, AllPasses);
                inView = new BoxEntity(Vector3.Zero, effect, true);
                // At z 50 this box is behind the viewer, which stands at z 10 looking toward -Z.
                behind = new BoxEntity(new Vector3(0, 0, 50), effect, true);
                scene.Sector.RegisterEntity(inView);
                scene.Sector.RegisterEntity(behind);
                scene.Sector.Lights.Add(LightAbove(producesShadows));
                // customize runs last, so it can change or add to the default scene.
                customize?.Invoke(scene);
            }), 1);
            visible = inView;
            hidden = behind;
            return draws;
        }

        /// <summary>
        /// The techniques of the draws of an entity, told by its vertex buffer.
        /// </summary>
        static string[] TechniquesOf(BoxEntity entity, List<DrawCall> draws) =>
            draws.Where(d => d.VertexBuffer == entity.VertexBuffer).Select(d => d.Technique).ToArray();

        [Fact]
        public void FrameRunsDepthAmbientLightAndTransparentPassesOverTheVisibleEntitiesOnly()
        {
            List<DrawCall> draws = RunFrame(false, null, out BoxEntity visible, out BoxEntity hidden);

            // The hidden box must have no draws at all.
            Assert.Equal(new[] { "GenerateDepth", "Ambient", "SpotLight_PrePass", "SpotLight", "Transparent" }, TechniquesOf(visible, draws));
            Assert.Empty(TechniquesOf(hidden, draws));
        }

        [Fact]
        public void ShadowCastingLightRendersItsShadowMapFirst()
        {
            Renderer renderer = null;
            List<DrawCall> draws = RunFrame(true, scene => renderer = scene.Renderer, out BoxEntity visible, out _);

            // With shadows on, ShadowSceneInfo comes before the prepass and SpotLight_Shadows
            // replaces SpotLight.
            Assert.Equal(new[] { "GenerateDepth", "Ambient", "ShadowSceneInfo", "SpotLight_PrePass", "SpotLight_Shadows", "Transparent" }, TechniquesOf(visible, draws));
            // The ShadowSceneInfo draw must go to the target held by the renderer's common shadow
            // render target.
            Assert.Same(renderer.CommonShadow2DRenderTarget.Holder.Target, draws.Single(d => d.Technique == "ShadowSceneInfo").RenderTarget);
        }

        /// <summary>
        /// OtherLight lights every volume, but no light pass provider is registered for its type.
        /// </summary>
        sealed class OtherLight : Light
        {
            public OtherLight() : base(Color.White, 1, 0, false) { }

            public override bool IsVolumeLighted(BoundingBox box) => true;

            public override bool IsVolumeLighted(BoundingSphere sphere) => true;

            public override bool IsVolumeLighted(BoundingFrustum frustum) => true;
        }

        [Fact]
        public void LightWithoutItsPassFailsTheFrame()
        {
            var noPassInfo = Assert.Throws<InvalidOperationException>(() =>
                GameRunner.Run(new SceneGame(scene => scene.Sector.Lights.Add(new OtherLight())), 1));
            // A light type without a provider must fail the frame with an
            // InvalidOperationException naming the light pass info.
            Assert.Contains("light pass info", noPassInfo.Message);

            var noShadowedPass = Assert.Throws<InvalidOperationException>(() => GameRunner.Run(new SceneGame(scene =>
            {
                // The spot light provider's shadowed pass is cleared, so a shadowing spot light
                // must fail the frame.
                scene.Renderer.LightPassProviders[typeof(SpotLight)].LightingWithShadowsPass = null;
                scene.Sector.Lights.Add(LightAbove(true));
            }), 1));
            Assert.Contains("Shadows are enabled", noShadowedPass.Message);
        }

        [Fact]
        public void PassSkipsAnEffectWithoutItsTechnique()
        {
            BoxEntity withoutAmbient = null;
            List<DrawCall> draws = RunFrame(false, scene =>
            {
                // This entity at x 1 is also in view, but its effect lacks Ambient.
                withoutAmbient = new BoxEntity(new Vector3(1, 0, 0), CreateEffect(scene.Device, AllPasses.Where(t => t != "Ambient")));
                scene.Sector.RegisterEntity(withoutAmbient);
            }, out BoxEntity visible, out _);

            // Only Ambient is missing for this entity; its other passes still draw.
            Assert.Equal(new[] { "GenerateDepth", "SpotLight_PrePass", "SpotLight", "Transparent" }, TechniquesOf(withoutAmbient, draws));
            // The entity with the full effect still gets Ambient in the same frame.
            Assert.Contains("Ambient", TechniquesOf(visible, draws));
        }
    }
}

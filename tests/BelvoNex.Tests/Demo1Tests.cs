/*
 * Runs the first demo game for five frames through GameRunner, while KeyPlayer holds key 3 during
 * the second update and records each frame's draws. The test then inspects the world service's
 * sector, view and lights and the per-frame techniques. A second test builds a SceneGame with the
 * ATI technique selector and two effects, one with an _ati variant of Ambient and one without, and
 * checks which technique each entity's draw uses.
 */
using System.Collections.Generic;
using System.Linq;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.Graphics.Postprocessing;
using BelvoNex.Engine.World;
using Demo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BelvoNex.Tests
{
    public class Demo1Tests
    {
        [Fact]
        public void DemoRendersItsSceneWithShadowsUntilKey3TurnsThemOff()
        {
            var game = new DemoGame();
            // KeyPlayer adds itself to the game's components in its constructor, so it is running
            // before GameRunner.Run starts.
            var player = new KeyPlayer(game, Keys.D3);
            // The service is fetched before the run, because Run disposes the game.
            var world = (IWorldManagerService)game.Services.GetService(typeof(IWorldManagerService));
            GameRunner.Run(game, 5);

            Sector sector = Assert.Single(world.Sectors);
            View view = Assert.Single(world.Views);
            var visible = new List<Entity>();
            sector.GetEntitiesInVolume(view.Viewer.Frustum, visible);
            // Counts are read after the run: 12 entities, all within the view frustum, 4 lights
            // and 3 visual effects.
            Assert.Equal(new[] { 12, 12, 4, 3 }, new[] { sector.Entities.Count, visible.Count, sector.Lights.Count, sector.VisualEffects.Count });
            Assert.IsType<BloomFilter>(Assert.Single(view.PostprocessingFilters));
            // Every light ends without shadows, showing that key 3 turned them off.
            Assert.All(sector.Lights, light => Assert.False(light.ProducesShadows));

            // Each of the 12 visible entities goes through depth, ambient and each light; key 3 is
            // released in the third update, so the fourth frame is the first without shadow passes.
            Assert.Equal(12, player.Frames[1].Count(d => d.Technique == "GenerateDepth"));
            // Distinct keeps first-appearance order, so this also checks the order in which the
            // techniques first occur in the frame.
            Assert.Equal(new[] { "GenerateDepth", "Ambient", "PointLight_PrePass", "ShadowSceneInfo", "PointLight_Shadows", "DirectionalLight_Shadows", "Transparent", "BrightPass", "RenderResults" },
                player.Frames[3].Select(d => d.Technique).Distinct());
            // In frame 4 the shadow techniques are replaced by plain PointLight and
            // DirectionalLight, and ShadowSceneInfo is gone.
            Assert.Equal(new[] { "GenerateDepth", "Ambient", "PointLight_PrePass", "PointLight", "DirectionalLight", "Transparent", "BrightPass", "RenderResults" },
                player.Frames[4].Select(d => d.Technique).Distinct());
        }

        [Fact]
        public void VendorSelectorTakesTheVariantWhereDeclaredAndTheBaseTechniqueElsewhere()
        {
            BoxEntity withVariant = null, withoutVariant = null;
            List<DrawCall> draws = GameRunner.Run(new SceneGame(scene =>
            {
                // The selector is set before any entity is registered.
                scene.Renderer.TechniqueSelector = new ATITechniqueSelector();
                withVariant = new BoxEntity(Vector3.Zero, new Effect(scene.Device, "technique Ambient { pass P0 { } } technique Ambient_ati { pass P0 { } }"));
                withoutVariant = new BoxEntity(Vector3.Zero, new Effect(scene.Device, "technique Ambient { pass P0 { } }"));
                scene.Sector.RegisterEntity(withVariant);
                scene.Sector.RegisterEntity(withoutVariant);
            }), 1);

            // Draws are matched to entities by vertex buffer. The entity whose effect declares
            // Ambient_ati must draw only with that technique; the other entity falls back to
            // Ambient.
            Assert.Equal(new[] { "Ambient_ati" }, draws.Where(d => d.VertexBuffer == withVariant.VertexBuffer).Select(d => d.Technique));
            Assert.Equal(new[] { "Ambient" }, draws.Where(d => d.VertexBuffer == withoutVariant.VertexBuffer).Select(d => d.Technique));
        }
    }
}

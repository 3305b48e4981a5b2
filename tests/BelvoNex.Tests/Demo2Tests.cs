/*
 * Runs the second demo game for five frames while KeyPlayer holds key 2 during the second update.
 * It then checks the sector's environment, entities, lights and light shaft, and the view's filter
 * chain with its enabled flags. Finally it compares the draws from BrightPass onward before and
 * after the key takes effect.
 */
using System.Collections.Generic;
using System.Linq;
using BelvoNex.Engine.Graphics;
using BelvoNex.Engine.Graphics.Effects;
using BelvoNex.Engine.Graphics.Postprocessing;
using BelvoNex.Engine.World;
using BelvoNex.Engine.World.Entities;
using BelvoNex.Engine.World.Lighting;
using BelvoNex.Engine.World.Sectors;
using BelvoNexDemo1;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace BelvoNex.Tests
{
    public class Demo2Tests
    {
        [Fact]
        public void DemoRendersItsSceneAndKey2AddsBothGaussianBlurs()
        {
            var game = new DemoGame();
            var player = new KeyPlayer(game, Keys.D2);
            var world = (IWorldManagerService)game.Services.GetService(typeof(IWorldManagerService));
            GameRunner.Run(game, 5);

            var sector = Assert.IsType<SimpleSector>(Assert.Single(world.Sectors));
            Assert.Equal(0.3f, sector.Environment.AmbientIntensity);
            Assert.Equal(6, sector.Entities.OfType<MeshEntity>().Count());
            Assert.Equal(2, sector.Lights.OfType<SpotLight>().Count(light => light.ProducesShadows));
            Assert.IsType<ResourceTrackingLightShaft>(Assert.Single(sector.VisualEffects));
            View view = Assert.Single(world.Views);
            Assert.Equal(new[] { typeof(BloomFilter), typeof(ColorToGrayScaleFilter), typeof(RadialBlurFilter), typeof(HorizontalGaussianBlurFilter), typeof(VerticalGaussianBlurFilter) },
                view.PostprocessingFilters.Select(f => f.GetType()));
            // Of bloom, grayscale and radial blur, only bloom is enabled; after key 2 both
            // gaussian blurs are enabled too.
            Assert.Equal(new[] { true, false, false, true, true }, view.PostprocessingFilters.Select(f => f.Enabled));

            // Each entity is drawn, lit by both shadowing spot lights; the light shaft and bloom follow.
            List<string> first = player.Frames[1].Select(d => d.Technique).ToList();
            // Six depth draws match one per mesh entity.
            Assert.Equal(6, first.Count(t => t == "GenerateDepth"));
            // Twelve is the 6 entities times the 2 shadowing spot lights.
            Assert.Equal(12, first.Count(t => t == "SpotLight_Shadows"));
            Assert.Contains("SamplingPlane", first);

            // Bloom blurs its bright pass with the gaussian blur effect; once key 2 is released (third
            // update) the two blur filters run after bloom with that effect.
            List<DrawCall> before = player.Frames[2].SkipWhile(d => d.Technique != "BrightPass").ToList();
            List<DrawCall> after = player.Frames[4].SkipWhile(d => d.Technique != "BrightPass").ToList();
            // From BrightPass onward, frame 2 has 4 draws and frame 4 has 6. The two extra draws
            // in frame 4 are the blur filters.
            Assert.Equal(4, before.Count);
            Assert.Equal(6, after.Count);
            // The added draws must use the same effect object as before[1], the second draw after
            // BrightPass in frame 2.
            Assert.All(after.Skip(4), d => Assert.Same(before[1].Effect, d.Effect));
        }
    }
}

/*
 * Declares the renderer contract that drawing code goes through: helpers for batched geometry,
 * wireframe bounds, rectangles, textures and full-screen effects, plus a render-target stack,
 * pass-algorithm providers, shared vertex declarations, shadow targets and a vertex buffer, clip
 * setup, and access to the device, content and other services. The pass providers and technique
 * selector have setters, so callers can swap them. Light passes and custom passes are get-only
 * collections that are changed in place.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Engine.Graphics.PassAlgorithmProviders;
using Microsoft.Xna.Framework.Content;

namespace BelvoNex.Engine.Graphics
{
    public interface IRendererService
    {
        void RenderBatchGeometryPackCollection(Effect effect, GeometryPackCollection batchGeometryPackCollection, Viewer viewer);
        void RenderBoundingBoxWireframe(BoundingBox box, Matrix world, Color color, Viewer viewer);
        void RenderBoundingFrustumWireframe(BoundingFrustum frustum, Color color, Viewer viewer);
        void RenderRectangle(Rectangle rectangle, Color color);
        void RenderTexture(Texture2D texture, Vector2 position, SpriteBlendMode blendMode);
        void RenderProceduralTexture(Rectangle rectangle, Effect effect);
        void RenderProceduralFullScreenTexture(Effect effect);
        RenderTarget2D GetRenderTargetForTextureCopying(int width, int height, SurfaceFormat format);
        Texture2D GetTemporaryTextureCopy(Texture2D originalTexture);
        /// <summary>
        /// Push and Pop form a stack pair, while ChangeRenderTarget takes a holder with no matching
        /// pop in this contract.
        /// </summary>
        void PushRenderTarget(RenderTargetHolder renderTargetHolder);
        void PopRenderTarget();
        void ChangeRenderTarget(RenderTargetHolder renderTargetHolder);

        GenerateDepthPassProviderBase GenerateDepthPassProvider { get; set; }
        AmbientPassProviderBase AmbientPassProvider { get; set; }
        ShadowSceneInfoPassProviderBase ShadowSceneInfoPassProvider { get; set; }
        TransparentPassProviderBase TransparentPassProvider { get; set; }
        /// <summary>
        /// Keyed by Type and get-only, so entries are added to this dictionary rather than the
        /// dictionary being replaced.
        /// </summary>
        Dictionary<Type, LightPassInfo> LightPassProviders { get; }
        RenderPassAlgorithmProvider[] CustomPasses { get; }

        VertexDeclaration VertexPositionDeclaration { get; }
        VertexDeclaration VertexPositionTexture2DDeclaration { get; }
        VertexDeclaration ParticleSystemVertexDeclaration { get; }
        RenderTarget2DInfoHolder CommonShadow2DRenderTarget { get; }
        RenderTargetCubeInfoHolder CommonShadowCubeRenderTarget { get; }
        VertexBuffer CommonTexturedRectVB { get; }

        void SetupClipPlane(Plane plane, int slotNumber, Viewer viewer);
        void SetupClipFrustum(BoundingFrustum frustum, Viewer viewer);

        string RestoreStatePassName { get; }

        ITechniqueSelector TechniqueSelector { get; set; }

        GraphicsDevice Device { get; }
        bool IsStencilBufferAvailable { get; }
        ContentManager EngineContentManager { get; }

        T GetService<T>();

        decimal FrameNumber { get; }
    }

    public interface ITechniqueSelector
    {
        /// <summary>
        /// Returns a technique from the effect for the given base name; each implementation sets
        /// the choice rule.
        /// </summary>
        EffectTechnique Select(Effect effect, string baseTechniqueName);
    }
}

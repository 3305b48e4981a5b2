using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BelvoNex.Utils
{
    /// <summary>
    /// Helper class for renderer
    /// </summary>
    public static class RendererHelper
    {
        #region Matrices for effect

        /// <summary>
        /// Set matrices for world, view, projection, worldView, worldViewProjection, invWorld, etc...
        /// </summary>
        /// <param name="in_Effect"></param>
        /// <param name="in_mWorld"></param>
        /// <param name="in_mView"></param>
        /// <param name="in_mProjection"></param>
        public static void SetupMatricesForEffect(Effect in_Effect,
            Matrix in_mWorld, Matrix in_mView, Matrix in_mProjection)
        {
            // Check input
            if (in_Effect == null)
                throw new ArgumentNullException("in_Effect");

            // Basic effect?
            if (in_Effect is BasicEffect)
            {
                // BasicEffect exposes typed matrix properties instead of named parameters.
                BasicEffect BE = in_Effect as BasicEffect;
                BE.World = in_mWorld;
                BE.View = in_mView;
                BE.Projection = in_mProjection;
            }
            // Any other effect
            else
            {
                // XNA uses row vectors, so World * View * Projection applies World first.
                // Parameters the effect lacks are skipped rather than throwing.
                if (in_Effect.Parameters["mWorldViewProjection"] != null)
                    in_Effect.Parameters["mWorldViewProjection"].SetValue(in_mWorld * in_mView * in_mProjection);
                if (in_Effect.Parameters["mWorld"] != null)
                    in_Effect.Parameters["mWorld"].SetValue(in_mWorld);
                // The inverse is only computed if the effect declares mWorldInverse.
                if (in_Effect.Parameters["mWorldInverse"] != null)
                    in_Effect.Parameters["mWorldInverse"].SetValue(Matrix.Invert(in_mWorld));
                if (in_Effect.Parameters["mView"] != null)
                    in_Effect.Parameters["mView"].SetValue(in_mView);
                if (in_Effect.Parameters["mProjection"] != null)
                    in_Effect.Parameters["mProjection"].SetValue(in_mProjection);
            }
        }

        #endregion

        #region Render target helper

        /// <summary>
        /// Set render target
        /// </summary>
        /// <param name="in_Device">Device</param>
        /// <param name="in_iIndex">MultiRT stage index</param>
        /// <param name="in_RT">RenderTarget</param>
        /// <param name="in_CubeMapFace">Used when in_RT is a cube-map</param>
        public static void SetRenderTarget(GraphicsDevice in_Device, int in_iIndex, RenderTarget in_RT, CubeMapFace in_CubeMapFace)
        {
            // Check input
            if (in_Device == null)
                throw new ArgumentNullException("in_Device");

            // Default RT?
            if (in_RT == null)
            {
                // A null target restores the device's default back buffer at this index.
                in_Device.SetRenderTarget(in_iIndex, null);
            }
            else
            {
                // Weak type cast to find out what is given
                if (in_RT is RenderTarget2D)
                    in_Device.SetRenderTarget(in_iIndex, in_RT as RenderTarget2D);
                else if (in_RT is RenderTargetCube)
                    in_Device.SetRenderTarget(in_iIndex, in_RT as RenderTargetCube, in_CubeMapFace);
                else
                    throw new ArgumentException("in_RT type is unknown.");
            }
        }

        #endregion

        #region Model-effect helper

        /// <summary>
        /// Setup custom effect for model
        /// </summary>
        /// <param name="in_Model">Model</param>
        /// <param name="in_Effect">Effect</param>
        public static void SetupEffectOnModel(Model in_Model, Effect in_Effect)
        {
            // Check input
            if (in_Model == null)
                throw new ArgumentNullException("in_Model");
            // Every part of every mesh gets the same effect instance, replacing the effects loaded
            // with the model.
            if (in_Effect == null)
                throw new ArgumentNullException("in_Effect");

            // Iterate though meshes
            foreach (ModelMesh Mesh in in_Model.Meshes)
            {
                // Iterate though mesh parts
                foreach (ModelMeshPart MeshPart in Mesh.MeshParts)
                {
                    // Assign effect
                    MeshPart.Effect = in_Effect;
                }
            }
        }

        #endregion

        #region 2D functions

        /// <summary>
        /// Draw image with in_Effect
        /// </summary>
        /// <param name="in_Effect"></param>
        /// <param name="in_Rect"></param>
        public static void DrawImage(Effect in_Effect, Rectangle in_Rect, int in_iRTIndex)
        {
            // Check input
            if (in_Effect == null)
                throw new ArgumentNullException("in_Effect");

            // Device
            GraphicsDevice Device = in_Effect.GraphicsDevice;

            // d3d rendering coordinates offset
            Vector2 vVirtualGAP = new Vector2(-0.5f, 0.5f);

            // Vertices
            VertexPositionTexture[] aVertices = new VertexPositionTexture[4];
            // The half-texel shift (-0.5, +0.5) aligns pixel centres with texel centres under the
            // Direct3D 9 rasterisation rules.
            aVertices[0].Position = new Vector3(in_Rect.Left + vVirtualGAP.X, in_Rect.Top + vVirtualGAP.Y, 0);
            // The orthographic projection maps VP.Y to the bottom, so the Top edge is drawn lower
            // on screen. Its v of 1 keeps the image upright.
            aVertices[0].TextureCoordinate = new Vector2(0.0f, 1.0f);
            aVertices[1].Position = new Vector3(in_Rect.Left + vVirtualGAP.X, in_Rect.Bottom + vVirtualGAP.Y, 0);
            aVertices[1].TextureCoordinate = new Vector2(0.0f, 0.0f);
            aVertices[2].Position = new Vector3(in_Rect.Right + vVirtualGAP.X, in_Rect.Top + vVirtualGAP.Y, 0);
            aVertices[2].TextureCoordinate = new Vector2(1.0f, 1.0f);
            // In strip order 0,1,2,3, this vertex closes the second triangle, so the four corners
            // form the whole quad.
            aVertices[3].Position = new Vector3(in_Rect.Right + vVirtualGAP.X, in_Rect.Bottom + vVirtualGAP.Y, 0);
            aVertices[3].TextureCoordinate = new Vector2(1.0f, 0.0f);

            // Viewport for projection
            Viewport VP = Device.Viewport;

            // Setup parameters for effect
            RendererHelper.SetupMatricesForEffect(
                in_Effect,
                Matrix.Identity,
                Matrix.Identity,
                Matrix.CreateOrthographicOffCenter(VP.X, VP.X + VP.Width, VP.Y, VP.Y + VP.Height, 0.0f, 1.0f));

            // Setup state
            using (VertexDeclaration VD = new VertexDeclaration(Device, VertexPositionTexture.VertexElements))
            {
                // The declaration lives only for this call and is disposed after the draw below.
                Device.VertexDeclaration = VD;

                // Draw quad. NOTE: Images must be drawn BEFORE backbuffer's Present call!!!
                in_Effect.Begin(SaveStateMode.SaveState);
                foreach (EffectPass EP in in_Effect.CurrentTechnique.Passes)
                {
                    EP.Begin();
                    // There are 4 vertices in a triangle strip, which makes 2 primitives.
                    Device.DrawUserPrimitives<VertexPositionTexture>(PrimitiveType.TriangleStrip, aVertices, 0, 2);
                    EP.End();
                }
                in_Effect.End();
            }
        }
        #endregion
    }
}

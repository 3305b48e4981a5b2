/*
 * Models a spot light as a square perspective frustum placed at Position, looking along Direction,
 * with field of view Angle and far plane Radius. Every setter for these rebuilds m_Boundary, which
 * the volume tests and debug drawing use. Shadows go through one static float render target shared
 * by all spot lights. PrepareShadowingInfo draws the casters into it with the "SpotLightShadow"
 * technique, and RenderEntity hands its texture and the light parameters to the "SpotLight"
 * technique. Each light must therefore prepare its shadows before rendering entities, and the next
 * light's preparation overwrites them.
 */
#region Using directives
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using BelvoNex.Graphics;
#endregion

namespace BelvoNex.World.Lighting
{
    public class SpotLight : Light
    {
        /// <summary>
        /// Shared by all spot lights. A new value only takes effect when
        /// RecreateShadowingInfoHolder next builds the target.
        /// </summary>
        public static int ShadowMapSize
        {
            get { return(s_iShadowMapSize); }
            set { s_iShadowMapSize = value;  }
        }

        public Vector3 Position
        {
            get { return(m_vPosition); }
            set
            {
                m_vPosition = value;
                CalculateBoundary();
            }
        }

        public Vector3 Direction
        {
            get { return(m_vDirection); }
            set
            {
                // Rejects zero or near-zero vectors, since normalizing them would divide by almost
                // nothing.
                if(value.LengthSquared() <= float.Epsilon) {
                    throw new ArgumentException(
                        "Direction should have length greater then Single.Epsilon for correct normalization."
                        );
                }
                m_vDirection = value;
                // Stored at unit length, so the look-at target and the shader parameter use a
                // normalized direction.
                m_vDirection.Normalize();
                CalculateBoundary();
            }
        }

        public float Radius
        {
            get { return (m_fRadius); }
            set
            {
                m_fRadius = value;
                CalculateBoundary();
            }
        }

        public float Angle
        {
            get { return(m_fAngle); }
            set
            {
                m_fAngle = value;
                CalculateBoundary();
            }
        }

        private void CalculateBoundary()
        {
            // Each call builds a new view through GetLightView, so the boundary always matches the
            // current position, direction, radius and angle.
            m_Boundary = GetLightView().Frustum;
        }

        public SpotLight(Vector3 in_vPosition, Vector3 in_vDirection, float in_fRadius, float in_fAngle, Color in_Color, float in_fIntensity)
            : base(in_Color, in_fIntensity)
        {
            m_vPosition = in_vPosition;
            m_fRadius   = in_fRadius;
            // Fields are set before the setters run. Direction is assigned last through its
            // setter, so the final boundary is computed from all four values and replaces the
            // interim one the Angle setter produced while the direction was still zero.
            Angle = in_fAngle;
            Direction = in_vDirection;
        }

        public override bool IsVolumeLighted(BoundingBox in_Space)
        {
            // The boundary is a square-based pyramid (aspect ratio 1), so these tests follow the
            // frustum's shape.
            return(m_Boundary.Intersects(in_Space));
        }

        public override bool IsVolumeLighted(BoundingSphere in_Space)
        {
            return(m_Boundary.Intersects(in_Space));
        }

        public override bool IsVolumeLighted(BoundingFrustum in_Space)
        {
            return(m_Boundary.Intersects(in_Space));
        }

        protected internal override void RenderDebugInfo()
        {
            // Draws a unit sphere at the light and its boundary in the light's color. Throws when
            // the DebugVisualizer service was not started.
            Engine.DebugVisualizer.DrawBoundingSphere(
                new BoundingSphere(m_vPosition, 1.0f),
                Matrix.Identity,
                Color,
                false
                );
            Engine.DebugVisualizer.DrawBoundingFrustum(
                m_Boundary,
                Matrix.Identity,
                Color
                );
        }

        /// <summary>
        /// Public so it can be called after changing ShadowMapSize. It builds a square
        /// single-channel 32-bit float target with one mip level. It also builds a depth buffer of
        /// the same size in the device's auto depth format, so the two can be bound together during
        /// the shadow pass.
        /// </summary>
        public static void RecreateShadowingInfoHolder()
        {
            GraphicsDevice GD = Engine.InternalCommunicator.GraphicsDevice;
            // The target and buffer of the previous size or device are released first.
            if(s_ShadowingInfo != null) {
                s_ShadowingInfo.Dispose();
                s_ShadowingInfoDepthStencil.Dispose();
            }
            s_ShadowingInfo = new RenderTarget2D(
                GD,
                s_iShadowMapSize,
                s_iShadowMapSize,
                1,
                SurfaceFormat.Single
                );
            s_ShadowingInfoDepthStencil = new DepthStencilBuffer(
                GD,
                s_iShadowMapSize,
                s_iShadowMapSize,
                GD.PresentationParameters.AutoDepthStencilFormat
                );
        }

        private void DeviceResetOrCreatedHandler(object in_Sender, EventArgs in_Args)
        {
            // Reset and creation both leave the shared target invalid, so either event rebuilds
            // it.
            RecreateShadowingInfoHolder();
        }

        protected internal override void PrepareShadowingInfo(IEnumerable<IRenderableEntity> in_aShadowCasters)
        {
            GraphicsDevice GD = Engine.InternalCommunicator.GraphicsDevice;
            // Lazily created on the first call from any spot light. The handlers are hooked only
            // then, once, because they rebuild the shared static target whichever light hooked
            // them.
            if(s_ShadowingInfo == null) {
                RecreateShadowingInfoHolder();
                Engine.InternalCommunicator.GraphicsDeviceService.DeviceReset +=
                    new EventHandler(DeviceResetOrCreatedHandler);
                Engine.InternalCommunicator.GraphicsDeviceService.DeviceCreated +=
                    new EventHandler(DeviceResetOrCreatedHandler);
            }

            GD.SetRenderTarget(0, s_ShadowingInfo);
            // The caller's depth buffer is saved so it can be restored after the pass. The shadow
            // target needs a depth buffer of its own size.
            DepthStencilBuffer oldBuffer = GD.DepthStencilBuffer;
            GD.DepthStencilBuffer = s_ShadowingInfoDepthStencil;

            TechniqueDescription td = new TechniqueDescription("SpotLightShadow");
            td.VectorParameters["vLightPositionWS"] = new Vector4(m_vPosition, 1.0f);
            td.FloatParameters["fLightRadius"]      = m_fRadius;

            ViewRepresentation LightView = GetLightView();

            // White clears the single float channel to 1.0 wherever no caster writes.
            GD.Clear(Color.White);
            foreach(IRenderableEntity Entity in in_aShadowCasters) {
                Entity.Render(LightView, td);
            }

            // Resolving makes the rendered content readable through GetTexture in RenderEntity.
            // Only then is the caller's depth buffer put back.
            GD.ResolveRenderTarget(0);
            GD.DepthStencilBuffer = oldBuffer;
        }

        private ViewRepresentation GetLightView()
        {
            Vector3 vUp;
            // A look-at basis breaks down when the direction is parallel to the up vector. For
            // example, direction (0, -1, 0) crossed with Up gives zero, so Backward is used
            // instead.
            Vector3 vCross = Vector3.Cross(m_vDirection, Vector3.Up);
            if(vCross.LengthSquared() < float.Epsilon) {
                vUp = Vector3.Backward;
            } else {
                vUp = Vector3.Up;
            }

            Matrix mView = Matrix.CreateLookAt(m_vPosition, m_vPosition + m_vDirection, vUp);
            // XNA throws here if Angle is not between 0 and pi, or if Radius is not greater than
            // the 0.1 near plane. As a result, those setters can throw.
            Matrix mProj = Matrix.CreatePerspectiveFieldOfView(m_fAngle, 1.0f, 0.1f, m_fRadius);

            // A new view object is allocated on every call, including from each setter and each
            // RenderEntity.
            return (new SimpleMatrixView(mView, mProj));
        }

        /// <summary>
        /// Reads s_ShadowingInfo.Width, so it throws if no shadow target exists yet.
        /// PrepareShadowingInfo or RecreateShadowingInfoHolder must run first.
        /// </summary>
        protected internal override void RenderEntity(
            ViewRepresentation in_View,
            IRenderableEntity  in_EntityToRender)
        {
            ViewRepresentation LightView = GetLightView();
            TechniqueDescription td = new TechniqueDescription("SpotLight");
            td.FloatParameters["fLightAngle"]      = m_fAngle;
            // The reciprocal of the target's size gives the size of one texel, for example 1/1024.
            td.FloatParameters["fInvShadowMapSize"] = 1.0f / s_ShadowingInfo.Width;
            td.FloatParameters["fLightIntensity"]  = Intensity;
            td.FloatParameters["fLightRadius"]     = m_fRadius;
            td.VectorParameters["vLightPositionWS"]  = new Vector4(m_vPosition, 1.0f);
            td.VectorParameters["vLightDirectionNWS"] = new Vector4(m_vDirection, 1.0f);
            td.VectorParameters["vLightColor"]        = Color.ToVector4();
            // The light's view-projection, passed so the technique can project positions into the
            // shadow map.
            td.MatrixParameters["mLightViewProjection"] = LightView.ViewTransform * LightView.ProjectionTransform;
            td.TextureParameters["tShadowMap"] = s_ShadowingInfo.GetTexture();
            in_EntityToRender.Render(in_View, td);
        }

        /// <summary>
        /// Static, so every spot light shares the same shadow target and depth buffer.
        /// </summary>
        private static RenderTarget2D s_ShadowingInfo;
        private static DepthStencilBuffer s_ShadowingInfoDepthStencil;
        private Vector3 m_vPosition;
        private Vector3 m_vDirection;
        private float m_fRadius;
        private float m_fAngle;
        private BoundingFrustum m_Boundary;

        private static int s_iShadowMapSize = 1024;
    }
}

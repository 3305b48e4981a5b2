// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Graphics.BasicEffect and EffectPool (see README.md): only what the project calls.
namespace Microsoft.Xna.Framework.Graphics
{
    /// <summary>Its properties are kept in parameters of the same names.</summary>
    public class BasicEffect : Effect
    {
        private const string Declarations =
            "float4x4 World; float4x4 View; float4x4 Projection; texture Texture; float3 DiffuseColor; technique BasicEffect { pass P0 { } }";

        /// <summary>The pool is not used.</summary>
        public BasicEffect(GraphicsDevice graphicsDevice, EffectPool effectPool)
            : base(graphicsDevice, Declarations)
        {
            this.World = this.View = this.Projection = Matrix.Identity;
            this.DiffuseColor = Vector3.One;
        }

        private BasicEffect(GraphicsDevice graphicsDevice, BasicEffect cloneSource)
            : base(graphicsDevice, cloneSource)
        {
        }

        public Matrix World { get => this.Get<Matrix>("World"); set => this.Parameters["World"].SetValue(value); }

        public Matrix View { get => this.Get<Matrix>("View"); set => this.Parameters["View"].SetValue(value); }

        public Matrix Projection { get => this.Get<Matrix>("Projection"); set => this.Parameters["Projection"].SetValue(value); }

        public Texture2D Texture { get => this.Get<Texture2D>("Texture"); set => this.Parameters["Texture"].SetValue(value); }

        public Vector3 DiffuseColor { get => this.Get<Vector3>("DiffuseColor"); set => this.Parameters["DiffuseColor"].SetValue(value); }

        public override Effect Clone(GraphicsDevice device) => new BasicEffect(device, this);

        private T Get<T>(string name) => (T)this.Parameters[name].Value;
    }

    /// <summary>Shares nothing: effects keep their own parameter values.</summary>
    public sealed class EffectPool
    {
    }
}

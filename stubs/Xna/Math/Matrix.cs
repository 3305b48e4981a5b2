// Stand-in for XNA 1.0's Microsoft.Xna.Framework.Matrix (see README.md): only what the project calls.
// Row vectors (v' = v * M), right-handed, translation in M41..M43, projections map depth to [0, 1].
using System;

namespace Microsoft.Xna.Framework
{
    [Serializable]
    public struct Matrix : IEquatable<Matrix>
    {
        public float M11, M12, M13, M14;
        public float M21, M22, M23, M24;
        public float M31, M32, M33, M34;
        public float M41, M42, M43, M44;

        public Matrix(
            float m11, float m12, float m13, float m14,
            float m21, float m22, float m23, float m24,
            float m31, float m32, float m33, float m34,
            float m41, float m42, float m43, float m44)
        {
            this.M11 = m11; this.M12 = m12; this.M13 = m13; this.M14 = m14;
            this.M21 = m21; this.M22 = m22; this.M23 = m23; this.M24 = m24;
            this.M31 = m31; this.M32 = m32; this.M33 = m33; this.M34 = m34;
            this.M41 = m41; this.M42 = m42; this.M43 = m43; this.M44 = m44;
        }

        public static Matrix Identity => new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);

        /// <summary>
        /// Read-only in this stub, while XNA's Translation also has a setter.
        /// </summary>
        public Vector3 Translation => new Vector3(this.M41, this.M42, this.M43);

        public static Matrix CreateTranslation(float x, float y, float z)
        {
            return new Matrix(1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, x, y, z, 1);
        }

        public static Matrix CreateTranslation(Vector3 position) => CreateTranslation(position.X, position.Y, position.Z);

        public static void CreateTranslation(ref Vector3 position, out Matrix result)
        {
            result = CreateTranslation(position.X, position.Y, position.Z);
        }

        public static Matrix CreateScale(float x, float y, float z)
        {
            return new Matrix(x, 0, 0, 0, 0, y, 0, 0, 0, 0, z, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateScale(Vector3 scales) => CreateScale(scales.X, scales.Y, scales.Z);

        public static Matrix CreateRotationX(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(1, 0, 0, 0, 0, c, s, 0, 0, -s, c, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateRotationY(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(c, 0, -s, 0, 0, 1, 0, 0, s, 0, c, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateRotationZ(float radians)
        {
            float c = (float)Math.Cos(radians), s = (float)Math.Sin(radians);
            return new Matrix(c, s, 0, 0, -s, c, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1);
        }

        public static Matrix CreateFromQuaternion(Quaternion q)
        {
            float xx = q.X * q.X, yy = q.Y * q.Y, zz = q.Z * q.Z;
            float xy = q.X * q.Y, xz = q.X * q.Z, yz = q.Y * q.Z;
            float xw = q.X * q.W, yw = q.Y * q.W, zw = q.Z * q.W;
            return new Matrix(
                1 - 2 * (yy + zz), 2 * (xy + zw), 2 * (xz - yw), 0,
                2 * (xy - zw), 1 - 2 * (zz + xx), 2 * (yz + xw), 0,
                2 * (xz + yw), 2 * (yz - xw), 1 - 2 * (yy + xx), 0,
                0, 0, 0, 1);
        }

        public static Matrix CreateLookAt(Vector3 cameraPosition, Vector3 cameraTarget, Vector3 cameraUpVector)
        {
            Vector3 z = Vector3.Normalize(cameraPosition - cameraTarget);
            Vector3 x = Vector3.Normalize(Vector3.Cross(cameraUpVector, z));
            Vector3 y = Vector3.Cross(z, x);
            return new Matrix(
                x.X, y.X, z.X, 0,
                x.Y, y.Y, z.Y, 0,
                x.Z, y.Z, z.Z, 0,
                -Vector3.Dot(x, cameraPosition), -Vector3.Dot(y, cameraPosition), -Vector3.Dot(z, cameraPosition), 1);
        }

        /// <summary>View-space z in [-near, -far] maps to depth [0, 1] after the divide by w = -z.</summary>
        public static Matrix CreatePerspectiveFieldOfView(float fieldOfView, float aspectRatio, float nearPlaneDistance, float farPlaneDistance)
        {
            if (fieldOfView <= 0f || fieldOfView >= Math.PI)
                throw new ArgumentOutOfRangeException(nameof(fieldOfView));
            if (nearPlaneDistance <= 0f)
                throw new ArgumentOutOfRangeException(nameof(nearPlaneDistance));
            if (farPlaneDistance <= 0f)
                throw new ArgumentOutOfRangeException(nameof(farPlaneDistance));
            if (nearPlaneDistance >= farPlaneDistance)
                throw new ArgumentOutOfRangeException(nameof(nearPlaneDistance));
            float yScale = 1f / (float)Math.Tan(fieldOfView * 0.5f);
            float depth = nearPlaneDistance - farPlaneDistance;
            return new Matrix(
                yScale / aspectRatio, 0, 0, 0,
                0, yScale, 0, 0,
                0, 0, farPlaneDistance / depth, -1,
                0, 0, nearPlaneDistance * farPlaneDistance / depth, 0);
        }

        public static Matrix CreateOrthographicOffCenter(float left, float right, float bottom, float top, float zNearPlane, float zFarPlane)
        {
            float depth = zNearPlane - zFarPlane;
            return new Matrix(
                2f / (right - left), 0, 0, 0,
                0, 2f / (top - bottom), 0, 0,
                0, 0, 1f / depth, 0,
                (left + right) / (left - right), (top + bottom) / (bottom - top), zNearPlane / depth, 1);
        }

        public static Matrix Transpose(Matrix m)
        {
            return new Matrix(
                m.M11, m.M21, m.M31, m.M41,
                m.M12, m.M22, m.M32, m.M42,
                m.M13, m.M23, m.M33, m.M43,
                m.M14, m.M24, m.M34, m.M44);
        }

        /// <summary>Inverse by cofactors; a singular matrix gives non-finite values.</summary>
        public static Matrix Invert(Matrix m)
        {
            float s0 = m.M11 * m.M22 - m.M21 * m.M12, s1 = m.M11 * m.M23 - m.M21 * m.M13;
            float s2 = m.M11 * m.M24 - m.M21 * m.M14, s3 = m.M12 * m.M23 - m.M22 * m.M13;
            float s4 = m.M12 * m.M24 - m.M22 * m.M14, s5 = m.M13 * m.M24 - m.M23 * m.M14;
            float c5 = m.M33 * m.M44 - m.M43 * m.M34, c4 = m.M32 * m.M44 - m.M42 * m.M34;
            float c3 = m.M32 * m.M43 - m.M42 * m.M33, c2 = m.M31 * m.M44 - m.M41 * m.M34;
            float c1 = m.M31 * m.M43 - m.M41 * m.M33, c0 = m.M31 * m.M42 - m.M41 * m.M32;
            float d = 1f / (s0 * c5 - s1 * c4 + s2 * c3 + s3 * c2 - s4 * c1 + s5 * c0);
            return new Matrix(
                (m.M22 * c5 - m.M23 * c4 + m.M24 * c3) * d,
                (-m.M12 * c5 + m.M13 * c4 - m.M14 * c3) * d,
                (m.M42 * s5 - m.M43 * s4 + m.M44 * s3) * d,
                (-m.M32 * s5 + m.M33 * s4 - m.M34 * s3) * d,
                (-m.M21 * c5 + m.M23 * c2 - m.M24 * c1) * d,
                (m.M11 * c5 - m.M13 * c2 + m.M14 * c1) * d,
                (-m.M41 * s5 + m.M43 * s2 - m.M44 * s1) * d,
                (m.M31 * s5 - m.M33 * s2 + m.M34 * s1) * d,
                (m.M21 * c4 - m.M22 * c2 + m.M24 * c0) * d,
                (-m.M11 * c4 + m.M12 * c2 - m.M14 * c0) * d,
                (m.M41 * s4 - m.M42 * s2 + m.M44 * s0) * d,
                (-m.M31 * s4 + m.M32 * s2 - m.M34 * s0) * d,
                (-m.M21 * c3 + m.M22 * c1 - m.M23 * c0) * d,
                (m.M11 * c3 - m.M12 * c1 + m.M13 * c0) * d,
                (-m.M41 * s3 + m.M42 * s1 - m.M43 * s0) * d,
                (m.M31 * s3 - m.M32 * s1 + m.M33 * s0) * d);
        }

        /// <summary>
        /// Splits scale * rotation * translation; a negative determinant is given to the X scale.
        /// Returns false (rotation Identity) when a scale is zero.
        /// </summary>
        public bool Decompose(out Vector3 scale, out Quaternion rotation, out Vector3 translation)
        {
            translation = this.Translation;
            Vector3 r1 = new Vector3(this.M11, this.M12, this.M13);
            Vector3 r2 = new Vector3(this.M21, this.M22, this.M23);
            Vector3 r3 = new Vector3(this.M31, this.M32, this.M33);
            scale = new Vector3(r1.Length(), r2.Length(), r3.Length());
            if (Vector3.Dot(Vector3.Cross(r1, r2), r3) < 0f)
                scale.X = -scale.X;
            if (scale.X == 0f || scale.Y == 0f || scale.Z == 0f)
            {
                rotation = Quaternion.Identity;
                return false;
            }
            r1 /= scale.X;
            r2 /= scale.Y;
            r3 /= scale.Z;
            float trace = r1.X + r2.Y + r3.Z, s;
            if (trace > 0f)
            {
                s = (float)Math.Sqrt(trace + 1f) * 2f;
                rotation = new Quaternion((r2.Z - r3.Y) / s, (r3.X - r1.Z) / s, (r1.Y - r2.X) / s, s * 0.25f);
            }
            else if (r1.X >= r2.Y && r1.X >= r3.Z)
            {
                s = (float)Math.Sqrt(1f + r1.X - r2.Y - r3.Z) * 2f;
                rotation = new Quaternion(s * 0.25f, (r1.Y + r2.X) / s, (r1.Z + r3.X) / s, (r2.Z - r3.Y) / s);
            }
            else if (r2.Y >= r3.Z)
            {
                s = (float)Math.Sqrt(1f + r2.Y - r1.X - r3.Z) * 2f;
                rotation = new Quaternion((r1.Y + r2.X) / s, s * 0.25f, (r2.Z + r3.Y) / s, (r3.X - r1.Z) / s);
            }
            else
            {
                s = (float)Math.Sqrt(1f + r3.Z - r1.X - r2.Y) * 2f;
                rotation = new Quaternion((r1.Z + r3.X) / s, (r2.Z + r3.Y) / s, s * 0.25f, (r1.Y - r2.X) / s);
            }
            return true;
        }

        public static Matrix operator *(Matrix a, Matrix b)
        {
            return new Matrix(
                a.M11 * b.M11 + a.M12 * b.M21 + a.M13 * b.M31 + a.M14 * b.M41,
                a.M11 * b.M12 + a.M12 * b.M22 + a.M13 * b.M32 + a.M14 * b.M42,
                a.M11 * b.M13 + a.M12 * b.M23 + a.M13 * b.M33 + a.M14 * b.M43,
                a.M11 * b.M14 + a.M12 * b.M24 + a.M13 * b.M34 + a.M14 * b.M44,
                a.M21 * b.M11 + a.M22 * b.M21 + a.M23 * b.M31 + a.M24 * b.M41,
                a.M21 * b.M12 + a.M22 * b.M22 + a.M23 * b.M32 + a.M24 * b.M42,
                a.M21 * b.M13 + a.M22 * b.M23 + a.M23 * b.M33 + a.M24 * b.M43,
                a.M21 * b.M14 + a.M22 * b.M24 + a.M23 * b.M34 + a.M24 * b.M44,
                a.M31 * b.M11 + a.M32 * b.M21 + a.M33 * b.M31 + a.M34 * b.M41,
                a.M31 * b.M12 + a.M32 * b.M22 + a.M33 * b.M32 + a.M34 * b.M42,
                a.M31 * b.M13 + a.M32 * b.M23 + a.M33 * b.M33 + a.M34 * b.M43,
                a.M31 * b.M14 + a.M32 * b.M24 + a.M33 * b.M34 + a.M34 * b.M44,
                a.M41 * b.M11 + a.M42 * b.M21 + a.M43 * b.M31 + a.M44 * b.M41,
                a.M41 * b.M12 + a.M42 * b.M22 + a.M43 * b.M32 + a.M44 * b.M42,
                a.M41 * b.M13 + a.M42 * b.M23 + a.M43 * b.M33 + a.M44 * b.M43,
                a.M41 * b.M14 + a.M42 * b.M24 + a.M43 * b.M34 + a.M44 * b.M44);
        }

        public bool Equals(Matrix o)
        {
            return this.M11 == o.M11 && this.M12 == o.M12 && this.M13 == o.M13 && this.M14 == o.M14
                && this.M21 == o.M21 && this.M22 == o.M22 && this.M23 == o.M23 && this.M24 == o.M24
                && this.M31 == o.M31 && this.M32 == o.M32 && this.M33 == o.M33 && this.M34 == o.M34
                && this.M41 == o.M41 && this.M42 == o.M42 && this.M43 == o.M43 && this.M44 == o.M44;
        }

        public override bool Equals(object obj) => obj is Matrix && this.Equals((Matrix)obj);

        public override int GetHashCode()
        {
            return this.M11.GetHashCode() ^ this.M22.GetHashCode() * 397 ^ this.M33.GetHashCode() * 7919
                ^ this.Translation.GetHashCode() * 31;
        }
    }
}

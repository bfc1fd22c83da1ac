// Stand-in for the Unity engine: 4x4 matrix, column-major like Unity, indexed m[row, column].
using System;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public struct Matrix4x4
	{
		// Declared column by column so the indexer can address them in order.
		public float m00, m10, m20, m30, m01, m11, m21, m31, m02, m12, m22, m32, m03, m13, m23, m33;

		public float this[int row, int column]
		{
			get => this[row + column * 4];
			set => this[row + column * 4] = value;
		}

		/// <summary>
		/// Neither indexer checks its range, unlike Unity, which throws IndexOutOfRangeException;
		/// here [4, 0] lands on the same field as [0, 1].
		/// </summary>
		public float this[int index]
		{
			get => Unsafe.Add(ref m00, index);
			set => Unsafe.Add(ref m00, index) = value;
		}

		public static Matrix4x4 zero => new Matrix4x4();
		public static Matrix4x4 identity => new Matrix4x4 { m00 = 1f, m11 = 1f, m22 = 1f, m33 = 1f };

		// Translation, then rotation, then scale: T * R * S.
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3 c0 = q * new Vector3(s.x, 0f, 0f), c1 = q * new Vector3(0f, s.y, 0f), c2 = q * new Vector3(0f, 0f, s.z);
			return new Matrix4x4
			{
				m00 = c0.x, m10 = c0.y, m20 = c0.z,
				m01 = c1.x, m11 = c1.y, m21 = c1.z,
				m02 = c2.x, m12 = c2.y, m22 = c2.z,
				m03 = pos.x, m13 = pos.y, m23 = pos.z, m33 = 1f
			};
		}

		public Vector3 MultiplyPoint(Vector3 v)
		{
			float w = 1f / (m30 * v.x + m31 * v.y + m32 * v.z + m33);
			return MultiplyPoint3x4(v) * w;
		}

		public Vector3 MultiplyPoint3x4(Vector3 v) => new Vector3(
			m00 * v.x + m01 * v.y + m02 * v.z + m03,
			m10 * v.x + m11 * v.y + m12 * v.z + m13,
			m20 * v.x + m21 * v.y + m22 * v.z + m23);

		public Vector3 MultiplyVector(Vector3 v) => new Vector3(
			m00 * v.x + m01 * v.y + m02 * v.z,
			m10 * v.x + m11 * v.y + m12 * v.z,
			m20 * v.x + m21 * v.y + m22 * v.z);

		public Matrix4x4 transpose
		{
			get
			{
				Matrix4x4 t = new Matrix4x4();
				for (int r = 0; r < 4; r++)
					for (int c = 0; c < 4; c++)
						t[c, r] = this[r, c];
				return t;
			}
		}

		// Gauss-Jordan elimination; a singular matrix gives the zero matrix, as in Unity.
		public Matrix4x4 inverse
		{
			get
			{
				Matrix4x4 a = this, inv = identity;
				for (int c = 0; c < 4; c++)
				{
					int p = c;
					for (int r = c + 1; r < 4; r++)
						if (Math.Abs(a[r, c]) > Math.Abs(a[p, c]))
							p = r;
					if (a[p, c] == 0f)
						return zero;
					for (int j = 0; j < 4; j++)
					{
						float t = a[c, j]; a[c, j] = a[p, j]; a[p, j] = t;
						t = inv[c, j]; inv[c, j] = inv[p, j]; inv[p, j] = t;
					}
					float d = 1f / a[c, c];
					for (int j = 0; j < 4; j++)
					{
						a[c, j] *= d;
						inv[c, j] *= d;
					}
					for (int r = 0; r < 4; r++)
					{
						if (r == c)
							continue;
						float f = a[r, c];
						for (int j = 0; j < 4; j++)
						{
							a[r, j] -= f * a[c, j];
							inv[r, j] -= f * inv[c, j];
						}
					}
				}
				return inv;
			}
		}

		public static Matrix4x4 operator *(Matrix4x4 a, Matrix4x4 b)
		{
			Matrix4x4 m = new Matrix4x4();
			for (int r = 0; r < 4; r++)
				for (int c = 0; c < 4; c++)
					m[r, c] = a[r, 0] * b[0, c] + a[r, 1] * b[1, c] + a[r, 2] * b[2, c] + a[r, 3] * b[3, c];
			return m;
		}
	}
}

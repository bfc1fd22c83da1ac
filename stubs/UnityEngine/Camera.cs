// Stand-in for the Unity engine: camera settings and real screen/viewport/world projections (no rendering).
using System;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		public bool orthographic;
		public float orthographicSize = 5f;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public float[] layerCullDistances = new float[32];

		/// <summary>The first enabled camera tagged "MainCamera" on an active object.</summary>
		public static Camera main
		{
			get
			{
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject.active && c.gameObject.tag == "MainCamera")
						return c;
				}
				return null;
			}
		}

		public static Camera mainCamera
		{
			get { return main; }
		}

		public int pixelWidth
		{
			get { return Screen.width; }
		}

		public int pixelHeight
		{
			get { return Screen.height; }
		}

		float Aspect
		{
			get { return (float)pixelWidth / pixelHeight; }
		}

		/// <summary>Half the view height at distance z in front of the camera.</summary>
		float HalfHeight(float z)
		{
			return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5 * Math.PI / 180.0);
		}

		/// <summary>x, y from -1 to 1 across the view, z the distance in front of the camera.</summary>
		Vector3 ViewToWorld(float x, float y, float z)
		{
			float h = HalfHeight(z);
			return transform.TransformPoint(new Vector3(x * h * Aspect, y * h, z));
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 p = transform.InverseTransformPoint(position);
			float h = HalfHeight(p.z);
			return new Vector3((p.x / (h * Aspect) + 1f) * 0.5f * pixelWidth, (p.y / h + 1f) * 0.5f * pixelHeight, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewToWorld(position.x / pixelWidth * 2f - 1f, position.y / pixelHeight * 2f - 1f, position.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			return ViewToWorld(position.x * 2f - 1f, position.y * 2f - 1f, position.z);
		}
	}
}

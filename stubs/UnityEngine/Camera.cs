/*
 * Stand-in for UnityEngine.Camera (the engine is not here): nothing is drawn, but the projection maths between
 * world, viewport and screen space is real, through the camera's (possibly custom) projection matrix.
 */
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	public class Camera : Behaviour
	{
		static readonly List<Camera> s_Live = new List<Camera>();

		public float depth;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor;
		public RenderTexture targetTexture;
		public Shader replacementShader;
		public string replacementTag;
		bool m_HasAspect, m_HasProjection;
		float m_Aspect;
		Matrix4x4 m_Projection;

		/// <summary>The first enabled camera tagged "MainCamera".</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in s_Live)
					if (c.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		protected internal override void HostEnabled() { s_Live.Add(this); }
		protected internal override void HostDisabled() { s_Live.Remove(this); }

		public int pixelWidth { get { return (int)pixelRect.width; } }
		public int pixelHeight { get { return (int)pixelRect.height; } }
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
			set
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				rect = new Rect(value.x / w, value.y / h, value.width / w, value.height / h);
			}
		}
		public float aspect
		{
			get { return m_HasAspect ? m_Aspect : pixelRect.width / pixelRect.height; }
			set { m_Aspect = value; m_HasAspect = true; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_HasProjection)
					return m_Projection;
				if (!orthographic)
					return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				return Matrix4x4.Ortho(-orthographicSize * aspect, orthographicSize * aspect, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
			}
			set { m_Projection = value; m_HasProjection = true; }
		}
		public void SetReplacementShader(Shader shader, string replacementTag) { replacementShader = shader; this.replacementTag = replacementTag; }

		/// <summary>World to camera space (camera space looks down -z, as in Unity).</summary>
		Matrix4x4 worldToCameraMatrix { get { return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse; } }
		Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 c = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector3 ndc = projectionMatrix.MultiplyPoint(c);
			return new Vector3((ndc.x + 1f) * 0.5f, (ndc.y + 1f) * 0.5f, -c.z);
		}

		/// <summary>The point at distance v.z in front of the camera on the line through viewport point (v.x, v.y).</summary>
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Matrix4x4 inv = projectionMatrix.inverse;
			Vector3 near = inv.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, -1f));
			Vector3 far = inv.MultiplyPoint(new Vector3(v.x * 2f - 1f, v.y * 2f - 1f, 1f));
			float t = far.z != near.z ? (-v.z - near.z) / (far.z - near.z) : 0f;
			return cameraToWorldMatrix.MultiplyPoint3x4(near + (far - near) * t);
		}

		Vector3 ViewportToScreenPoint(Vector3 v) { Rect r = pixelRect; return new Vector3(r.x + v.x * r.width, r.y + v.y * r.height, v.z); }
		Vector3 ScreenToViewportPoint(Vector3 s) { Rect r = pixelRect; return new Vector3((s.x - r.x) / r.width, (s.y - r.y) / r.height, s.z); }
		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		/// <summary>Nothing is drawn: there is no renderer.</summary>
		public void Render() { }
	}
}

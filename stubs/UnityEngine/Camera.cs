// Stand-in for the Unity engine's Camera: keeps its settings and maps points between world, viewport and
// screen from its transform, field of view (or orthographic size) and the screen size. It draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		private float _fieldOfView = 60f;
		private float? _aspect;
		private Matrix4x4? _projectionMatrix;
		private Matrix4x4? _worldToCameraMatrix;

		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f, 0f);
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		public bool useOcclusionCulling = true;
		public bool hdr;
		public DepthTextureMode depthTextureMode;
		public RenderingPath renderingPath = RenderingPath.UsePlayerSettings;

		/// <summary>The shader and tag given to SetReplacementShader (kept, not used to draw).</summary>
		public Shader replacementShader { get; private set; }
		public string replacementTag { get; private set; }

		/// <summary>Number of Render calls, for whoever wants to know a frame was asked for.</summary>
		public int renderCount { get; private set; }

		public float fieldOfView
		{
			get { return _fieldOfView; }
			set { _fieldOfView = Mathf.Clamp(value, 1E-05f, 179f); }
		}

		/// <summary>Width over height of the pixel rect unless set.</summary>
		public float aspect
		{
			get
			{
				if (_aspect.HasValue) return _aspect.Value;
				Rect pr = pixelRect;
				return pr.height > 0f ? pr.width / pr.height : 1f;
			}
			set { _aspect = value; }
		}

		/// <summary>Active and enabled cameras.</summary>
		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (Camera cam in FindObjectsOfType<Camera>())
				{
					if (cam.isActiveAndEnabled) list.Add(cam);
				}
				return list.ToArray();
			}
		}

		/// <summary>The viewport rect in pixels of the target texture, or else of the screen.</summary>
		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width;
				float h = targetTexture != null ? targetTexture.height : Screen.height;
				return new Rect(rect.x * w, rect.y * h, rect.width * w, rect.height * h);
			}
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (_projectionMatrix.HasValue) return _projectionMatrix.Value;
				if (orthographic)
				{
					float halfW = orthographicSize * aspect;
					return Matrix4x4.Ortho(-halfW, halfW, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
				}
				return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
			}
			set { _projectionMatrix = value; }
		}

		/// <summary>World to view space; view space looks down -z, as in Unity.</summary>
		public Matrix4x4 worldToCameraMatrix
		{
			get
			{
				if (_worldToCameraMatrix.HasValue) return _worldToCameraMatrix.Value;
				Matrix4x4 worldToLocal = Matrix4x4.TRS(transform.position, transform.rotation, Vector3.one).inverse;
				return Matrix4x4.Scale(new Vector3(1f, 1f, -1f)) * worldToLocal;
			}
			set { _worldToCameraMatrix = value; }
		}

		public Matrix4x4 cameraToWorldMatrix
		{
			get { return worldToCameraMatrix.inverse; }
		}

		/// <summary>Viewport point (0..1, z = distance along the view) of a world point.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 view = worldToCameraMatrix.MultiplyPoint3x4(position);
			Vector4 clip = projectionMatrix * new Vector4(view.x, view.y, view.z, 1f);
			float w = clip.w != 0f ? clip.w : 1f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -view.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			return ViewportToScreenPoint(WorldToViewportPoint(position));
		}

		/// <summary>World point at viewport (x, y) and distance z in front of the camera.</summary>
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 invProj = projectionMatrix.inverse;
			float ndcX = position.x * 2f - 1f;
			float ndcY = position.y * 2f - 1f;
			// A point of the view ray through (ndcX, ndcY) on the near plane, in view space.
			Vector3 nearView = invProj.MultiplyPoint(new Vector3(ndcX, ndcY, -1f));
			Vector3 farView = invProj.MultiplyPoint(new Vector3(ndcX, ndcY, 1f));
			Vector3 view;
			float dz = farView.z - nearView.z;
			if (Mathf.Abs(dz) < 1E-12f)
			{
				view = new Vector3(nearView.x, nearView.y, -position.z);
			}
			else
			{
				float t = (-position.z - nearView.z) / dz;
				view = Vector3.LerpUnclamped(nearView, farView, t);
			}
			return cameraToWorldMatrix.MultiplyPoint3x4(view);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return ViewportToWorldPoint(ScreenToViewportPoint(position));
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			float x = pr.width != 0f ? (position.x - pr.x) / pr.width : 0f;
			float y = pr.height != 0f ? (position.y - pr.y) / pr.height : 0f;
			return new Vector3(x, y, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			return new Vector3(pr.x + position.x * pr.width, pr.y + position.y * pr.height, position.z);
		}

		/// <summary>Ray from the near plane through a viewport point.</summary>
		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(origin, far - origin);
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return ViewportPointToRay(ScreenToViewportPoint(position));
		}

		/// <summary>Nothing is drawn; the call is counted.</summary>
		public void Render()
		{
			renderCount++;
		}

		public void RenderWithShader(Shader shader, string replacementTag)
		{
			renderCount++;
		}

		public void SetReplacementShader(Shader shader, string replacementTag)
		{
			replacementShader = shader;
			this.replacementTag = replacementTag;
		}

		/// <summary>Takes over the other camera's settings and its transform's placement.</summary>
		public void CopyFrom(Camera other)
		{
			if (other == null) return;
			_fieldOfView = other._fieldOfView;
			_aspect = other._aspect;
			_projectionMatrix = other._projectionMatrix;
			_worldToCameraMatrix = other._worldToCameraMatrix;
			nearClipPlane = other.nearClipPlane;
			farClipPlane = other.farClipPlane;
			orthographic = other.orthographic;
			orthographicSize = other.orthographicSize;
			depth = other.depth;
			cullingMask = other.cullingMask;
			clearFlags = other.clearFlags;
			backgroundColor = other.backgroundColor;
			rect = other.rect;
			targetTexture = other.targetTexture;
			useOcclusionCulling = other.useOcclusionCulling;
			hdr = other.hdr;
			depthTextureMode = other.depthTextureMode;
			renderingPath = other.renderingPath;
			transform.position = other.transform.position;
			transform.rotation = other.transform.rotation;
		}
	}
}

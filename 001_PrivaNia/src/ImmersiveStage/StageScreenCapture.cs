using UnityEngine;

namespace PrivaNia.ImmersiveStage
{
	/// <summary>
	/// Captures a still image of the stage.
	/// </summary>
	[RequireComponent(typeof(Camera))]
	public class StageScreenCapture : MonoBehaviour
	{
		private Camera captureCamera = null;
		private Texture2D outputTexture;

		public Texture2D StageScreen
		{
			get
			{
				return outputTexture;
			}
		}

		private void Awake()
		{
			captureCamera = GetComponent<Camera>();
		}

		/// <summary>
		/// Needs a target texture on the camera. Reading pixels from the active render texture
		/// after Render gives the current frame. Each call allocates a new texture and destroys the
		/// previous one.
		/// </summary>
		public void Capture()
		{
			RenderTexture.active = captureCamera.targetTexture;
			captureCamera.Render();

			Destroy(outputTexture);
			outputTexture = new Texture2D(captureCamera.targetTexture.width, captureCamera.targetTexture.height);
			outputTexture.ReadPixels(new Rect(0, 0, captureCamera.targetTexture.width, captureCamera.targetTexture.height), 0, 0);
			outputTexture.Apply();
		}
	}
}

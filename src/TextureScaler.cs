using UnityEngine;

public class TextureScaler
{
	public static Texture2D scaled(Texture2D src, int width, int height, FilterMode mode = FilterMode.Trilinear)
	{
		Rect texR = new Rect(0f, 0f, width, height);
		// _gpu_scale leaves its render texture as the active target. ReadPixels right after it
		// reads the scaled image, so nothing may render in between; then it is released.
		_gpu_scale(src, width, height, mode);
		Texture2D result = new Texture2D(width, height, TextureFormat.ARGB32, true);
		result.Resize(width, height);
		result.ReadPixels(texR, 0, 0, true);
		Object.Destroy(RenderTexture.active);
		RenderTexture.active = null;
		return result;
	}

	public static void scale(Texture2D tex, int width, int height, FilterMode mode = FilterMode.Trilinear)
	{
		Rect texR = new Rect(0f, 0f, width, height);
		_gpu_scale(tex, width, height, mode);
		tex.Resize(width, height);
		tex.ReadPixels(texR, 0, 0, true);
		Object.Destroy(RenderTexture.active);
		RenderTexture.active = null;
		tex.Apply(true);
	}

	private static void _gpu_scale(Texture2D src, int width, int height, FilterMode fmode)
	{
		src.filterMode = fmode;
		src.Apply(true);
		RenderTexture renderTexture = new RenderTexture(width, height, 32);
		Graphics.SetRenderTarget(renderTexture);
		// The 0..1 pixel matrix, with top at 0, stretches the unit-rect draw over the whole
		// target.
		GL.LoadPixelMatrix(0f, 1f, 1f, 0f);
		GL.Clear(true, true, new Color(0f, 0f, 0f, 0f));
		Graphics.DrawTexture(new Rect(0f, 0f, 1f, 1f), src);
	}
}

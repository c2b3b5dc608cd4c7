using UnityEngine;

public class ResizeTexture : MonoBehaviour
{
	/// <summary>
	/// Builds a new RGBA32 texture of sizeX by sizeY without mipmaps. Reads mip level 0, so the
	/// source must be readable.
	/// </summary>
	public static Texture2D ResizeSourceTexture(Texture2D pSource, ImageFilterMode pFilterMode, float sizeX, float sizeY)
	{
		//*** Variables
		int i;
		
		//*** Get All the source pixels
		Color[] aSourceColor = pSource.GetPixels(0);
		Vector2 vSourceSize = new Vector2(pSource.width, pSource.height);
		
		//*** Calculate New Size
		float xWidth = Mathf.RoundToInt(sizeX);
		// Sizes are rounded, so 99.6 becomes 100. A zero size makes every division below produce
		// infinity or NaN.
		float xHeight = Mathf.RoundToInt(sizeY);
		
		
		//*** Make New
		Texture2D oNewTex = new Texture2D((int)xWidth, (int)xHeight, TextureFormat.RGBA32, false);
		
		//*** Make destination array
		int xLength = (int)xWidth * (int)xHeight;
		Color[] aColor = new Color[xLength];
		
		// Source pixels covered by one destination pixel, e.g. a 512 source to a 128 target gives
		// 4.
		Vector2 vPixelSize = new Vector2(vSourceSize.x / xWidth, vSourceSize.y / xHeight);
		
		//*** Loop through destination pixels and process
		Vector2 vCenter = new Vector2();
		for(i = 0; i < xLength; i++)
		{
			//*** Figure out x&y
			float xX = i % xWidth;
			// Destination pixels run row by row, so index 130 at width 128 is x 2, y 1.
			float xY = Mathf.Floor(i / xWidth);
			
			//*** Calculate Center
			vCenter.x = (xX / xWidth) * vSourceSize.x;
			// Maps the destination pixel's left and bottom edge, not its centre, so rows and
			// columns scale proportionally.
			vCenter.y = (xY / xHeight) * vSourceSize.y;
			
			//*** Do Based on mode
			//*** Nearest neighbour (testing)
			if (pFilterMode == ImageFilterMode.Nearest)
			{
				//*** Nearest neighbour (testing)
				vCenter.x = Mathf.Min(Mathf.Round(vCenter.x), vSourceSize.x - 1);
				// Rounding can reach the source width or height on the last column or row, so the
				// sample is kept on that edge.
				vCenter.y = Mathf.Min(Mathf.Round(vCenter.y), vSourceSize.y - 1);

				//*** Calculate source index
				int xSourceIndex = (int)((vCenter.y * vSourceSize.x) + vCenter.x);
				
				//*** Copy Pixel
				aColor[i] = aSourceColor[xSourceIndex];
			}
					
			//*** Bilinear
			else if (pFilterMode == ImageFilterMode.Biliner)
			{
				// Past the last column or row the Ceil samples would leave the picture, so the
				// point is kept on that edge.
				vCenter.x = Mathf.Min(vCenter.x, vSourceSize.x - 1);
				vCenter.y = Mathf.Min(vCenter.y, vSourceSize.y - 1);
				//*** Get Ratios
				float xRatioX = vCenter.x - Mathf.Floor(vCenter.x);
				float xRatioY = vCenter.y - Mathf.Floor(vCenter.y);
                //*** Get Pixel index's
                int xIndexTL = (int)((Mathf.Floor(vCenter.y) * vSourceSize.x) + Mathf.Floor(vCenter.x));
				// Ceil equals Floor on whole coordinates, so with an integer ratio all four
				// samples are the same pixel.
				int xIndexTR = (int)((Mathf.Floor(vCenter.y) * vSourceSize.x) + Mathf.Ceil(vCenter.x));
				int xIndexBL = (int)((Mathf.Ceil(vCenter.y) * vSourceSize.x) + Mathf.Floor(vCenter.x));
				int xIndexBR = (int)((Mathf.Ceil(vCenter.y) * vSourceSize.x) + Mathf.Ceil(vCenter.x));
				
				//*** Calculate Color
				aColor[i] = Color.Lerp(
					Color.Lerp(aSourceColor[xIndexTL], aSourceColor[xIndexTR], xRatioX),
					Color.Lerp(aSourceColor[xIndexBL], aSourceColor[xIndexBR], xRatioX),
					xRatioY
				);
			}
			
			//*** Average
			else if (pFilterMode == ImageFilterMode.Average)
			{
				//*** Calculate grid around point
				int xXFrom = (int)Mathf.Max(Mathf.Floor(vCenter.x - (vPixelSize.x * 0.5f)), 0);
				// The window is clamped to the source bounds so edge pixels average fewer samples.
				int xXTo = (int)Mathf.Min(Mathf.Ceil(vCenter.x + (vPixelSize.x * 0.5f)), vSourceSize.x);
				int xYFrom = (int)Mathf.Max(Mathf.Floor(vCenter.y - (vPixelSize.y * 0.5f)), 0);
				int xYTo = (int)Mathf.Min(Mathf.Ceil(vCenter.y + (vPixelSize.y * 0.5f)), vSourceSize.y);
				
				//*** Loop and accumulate
				Color oColorTemp = new Color();
				float xGridCount = 0;
				// If the window is empty, xGridCount stays 0 and the division below yields NaN
				// colours.
				for(int iy = xYFrom; iy < xYTo; iy++)
				{
					for(int ix = xXFrom; ix < xXTo; ix++)
					{
						//*** Get Color
						oColorTemp += aSourceColor[(int)((iy * vSourceSize.x) + ix)];
                      
						//*** Sum
						xGridCount++;
					}
				}
				
				//*** Average Color
				aColor[i] = oColorTemp / xGridCount;
			}
		}
		
		//*** Set Pixels
		oNewTex.SetPixels(aColor);
		// Apply uploads the pixels to the GPU. Without it the texture stays blank when drawn.
		oNewTex.Apply();
		
		//*** Return
		return oNewTex;
	}	
}

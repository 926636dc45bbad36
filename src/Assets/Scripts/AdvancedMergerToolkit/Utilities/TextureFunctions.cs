using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace AdvancedMergerToolkit {
	public static class TextureFunctions
	{

		//stretches the packed rects so that together they fill the whole atlas (the padding between them grows with them)
		public static void MaximizeUvSpace(Rect[] rects, int atlasSize, float padding) {
			float maxX = 0f, maxY = 0f;
			foreach (Rect rect in rects) {
				maxX = Mathf.Max (maxX, rect.xMax);
				maxY = Mathf.Max (maxY, rect.yMax);
			}
			// Empty array or zero extents: the rects are left as they are.
			if (maxX <= 0f || maxY <= 0f) {
				return;
			}
			for (int i = 0; i < rects.Length; i++) {
				// Example: with maxX 0.8, a rect at x 0.4 moves to 0.5.
				rects [i] = new Rect (rects [i].x / maxX, rects [i].y / maxY, rects [i].width / maxX, rects [i].height / maxY);
			}
		}

		//writes the texture as a png into the folder when one is given; the texture stays the one in use
		public static Texture2D SaveMergedTexture(Texture2D texture, string path, bool isNormalMap) {
			if (!string.IsNullOrEmpty (path)) {
				// The texture name is the file name; a file with that name is overwritten.
				File.WriteAllBytes (Path.Combine (path, texture.name + ".png"), texture.EncodeToPNG ());
			}
			return texture;
		}
	}

	public static class SubstanceFunctions
	{

		//the baked texture of a Substance (procedural) texture; there are none here: every texture is a plain one
		public static Texture GetSubstanceTexture(Texture texture, HashSet<int> alreadyDone, string path) {
			return null;
		}
	}
}

/*
 * Lays out a string with a bitmap font and turns it into a quad mesh. Each character gets four
 * vertices, four UVs, four colors and six triangle indices, all placed by its position in the
 * text. GetScaledLines and GetLines break the text into LineDesc entries taken from a static line
 * pool, and those lines share one static character pool. InitBuffers must size both pools before
 * any layout call, and the layout-based methods release the character pool with ClearMemoryPool
 * when they finish. UpdateMeshBuffers positions the quads, then aligns, scrolls, scales, centers
 * and optionally clips them. Inline "<#......>" markers become per-character TextStyle ranges.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

[System.Serializable]
public class BitmapText
{
	/// <summary>
	/// Supplies glyph regions, offsets, kerning, UV regions and page ids for every character laid
	/// out.
	/// </summary>
	public BitmapFont font;
	public TextAlignment align;
	/// <summary>
	/// GetStyle picks the first style whose [from, to) range holds a character index, otherwise the
	/// last style, and uses DefaultStyle when this is null or empty.
	/// </summary>
	public TextStyle[] styles;

	/// <summary>
	/// Wrap box size before fontScale is applied; a width of 0 disables wrapping and a height of 0
	/// disables the line-height limit.
	/// </summary>
	public float width;
	public float height;

	/// <summary>
	/// Its alpha is used for every character; its RGB only reaches the mesh through DefaultStyle.
	/// </summary>
	public Color color = Color.white;

	/// <summary>
	/// Applied after layout, scaling vertices about the (x, y) origin passed to UpdateMeshBuffers.
	/// </summary>
	public float scaleX = 1;
	public float scaleY = 1;

	/// <summary>
	/// When set, GetScaledLines lays out without wrapping, and lines wider than width are shifted
	/// left by their overflow.
	/// </summary>
	public bool scrollHorizontal = false;
	/// <summary>
	/// The first this-many laid-out characters are left unshifted by scrolling and skipped by
	/// ClipText, and their advances form the prefix width used at the left clip edge.
	/// </summary>
	public int numPrefixChars = 0;
	public bool scrollStartsFromRight = false;
	/// <summary>
	/// Text index of the character that scrolling tries to keep inside the clip limits.
	/// </summary>
	public int textScrollStartIndex = -1;

	/// <summary>
	/// Clip limits are in the final, centered mesh space; equal top and bottom limits disable
	/// vertical clipping, and equal left and right limits disable horizontal clipping.
	/// </summary>
	public bool clip = false;
	public float objClipLimitTop;
	public float objClipLimitBottom;
	public float objClipLimitLeft;
	public float objClipLimitRight;

	/// <summary>
	/// Added to the leading of every line GetLines starts.
	/// </summary>
	public float additionalLineLeading = 0;

	/// <summary>
	/// Passed to GetLines as dontLimitHeight, so lines are never dropped for height; GetScaledLines
	/// then shrinks the text until the lines fit. Without it, GetLines already drops overflowing
	/// lines, so the rescale loop ends on its first pass.
	/// </summary>
	public bool wrapThenScale = false;

	/// <summary>
	/// width and height are multiplied by this before layout, and vertices are divided by it
	/// afterwards.
	/// </summary>
	public Vector2 fontScale = Vector2.one;
	
	/// <summary>
	/// Bounds of all quads after scaling and centering but before clipping.
	/// </summary>
	public Rect nonClippedBounds = new Rect();
	
	/// <summary>
	/// Set by UpdateMeshBuffers in final scale: the box width, or the widest line when width is 0.
	/// </summary>
	public float actualWidth = 0;
	/// <summary>
	/// The last line's start y, which is zero or negative because leading is subtracted line by
	/// line.
	/// </summary>
	public float actualHeight = 0;
	public float maxHeight = 0;
	public float firstLineHeight = 0;

	/// <summary>
	/// Each character owns four consecutive vertices at index charId * 4, in the order UL, BL, BR,
	/// UR.
	/// </summary>
	public Vector3[] vertices;
	public Vector2[] UVs;
	public Color[] colors;
	public int[] triangles;

	/// <summary>
	/// Next free slot in linePool while GetLines runs; GetLines resets it to 0 before returning, so
	/// every call starts at the first line.
	/// </summary>
	private static int currentLineIndex = 0;

	public BitmapText()
	{
	}

	/// <summary>
	/// Shared by all instances; lines are handed out in order and point into LineDesc's static
	/// character pool.
	/// </summary>
	static LineDesc[] linePool = null;

	/// <summary>
	/// Rebuilds both pools only when a requested size differs from the current one, so repeated
	/// calls with the same sizes cost nothing.
	/// </summary>
	public static void InitBuffers(int maxNumChars, int maxNumLines)
	{
		if (linePool == null || maxNumLines != linePool.Length || maxNumChars != LineDesc.GetCharPoolSize())
		{
			LineDesc.InitBuffers(maxNumChars);
			linePool = new LineDesc[maxNumLines];
			for (int i = 0; i < linePool.Length; i++)
			{
				linePool[i] = new LineDesc(0);
			}
		}
	}

	/// <summary>
	/// Allocates fresh buffers sized to the text: 4 vertices, UVs and colors and 6 triangle indices
	/// per character.
	/// </summary>
	public void UpdateMeshBuffers(string text, float x, float y)
	{
		vertices = new Vector3[text.Length * 4];
		UVs = new Vector2[text.Length * 4];
		colors = new Color[text.Length * 4];
		triangles = new int[text.Length * 6];

		UpdateMeshBuffers(text, x, y, vertices, UVs, colors, triangles);
	}

	/// <summary>
	/// Stores the caller's buffers, which must hold at least text.Length * 4 vertices, UVs and
	/// colors and text.Length * 6 indices.
	/// </summary>
	public void UpdateMeshBuffers(string text, float x, float y, Vector3[] vertexBuffer, Vector2[] uvBuffer, Color[] colorBuffer, int[] triangleBuffer)
	{
		vertices = vertexBuffer;
		UVs = uvBuffer;
		colors = colorBuffer;
		triangles = triangleBuffer;

		firstLineHeight = 0;

		// Wrap the lines
		float lineScale;
		int numLines;
		numLines = GetScaledLines(text,width * fontScale.x,height * fontScale.y,out lineScale);

		if (numLines == 0)
		{
			LineDesc.ClearMemoryPool();
			return;
		}

		// The combined advance of the prefix characters on the first line; scrolling and clipping
		// keep other characters to the right of it.
		float prefixLineWidth = linePool[0].GetLineWidth(numPrefixChars);

		// Characters with no quad keep zeroed vertices and indices and so draw nothing. These are
		// characters on lines dropped for height, or the rest of a word that could not fit.
		// Triangles are written in layout order, so unused trailing indices also stay zero.
		for (int j = 0; j < triangles.Length; j++)
		{
			triangles[j] = 0;
		}

		for (int i = 0, cLen = text.Length * 4; i < cLen; i++)
		{
			vertices[i] = Vector3.zero;
		}
		
		maxHeight = 0;
		
		// Generate the vertex coordinates for each line
		int charCount = 0;
		for (int i = 0; i < numLines; i++)
		{
			// Computes each character's rectangle relative to the line's x = 0 and its lineYStart.
			linePool[i].GenerateScreenCoordinates();
			
			// Lay out the characters on this line
			int numChars = linePool[i].GetNumCharacters();
			for (int j=0;j<numChars;j++)
			{
				// Get the character id
				int charId = linePool[i].GetCharId(j);
				// The quad is placed by text index, not layout order, so a character skipped
				// during wrapping leaves a zeroed gap in the buffers.
				int charVertIdx = charId * 4;

				// Get the style for this character
				TextStyle style = GetStyle(charId);

				// Get the BitmapFont character info
				char src = style.allCaps ? char.ToUpper(text[charId]) : text[charId]; 
				BitmapCharInfo bitmapCharInfo = font.GetCharInfo (src);
				Rect uvRect = new Rect();
				if (bitmapCharInfo != null)
				{
					uvRect = bitmapCharInfo.UVRegion;
				}

				int triangleCounter = charCount * 6;
				charCount++;

				// triangle 1
				triangles[triangleCounter] = charVertIdx;
				triangles[triangleCounter + 1] = charVertIdx + 2;
				triangles[triangleCounter + 2] = charVertIdx + 1;

				// triangle 2
				triangles[triangleCounter + 3] = charVertIdx + 3;
				triangles[triangleCounter + 4] = charVertIdx + 2;
				triangles[triangleCounter + 5] = charVertIdx;

				// Construct the verices (mapped to the pixel grid using an orthographic camera))
				Rect screenRect = linePool[i].GetScreenCoord(j);
				// Line-relative rectangles are offset by the (x, y) origin here; the origin is
				// subtracted again during scaling.
				Vector3 UL = new Vector3(screenRect.xMin + x, screenRect.yMax + y, 0);
				Vector3 UR = new Vector3(screenRect.xMax + x, screenRect.yMax + y, 0);
				Vector3 BL = new Vector3(screenRect.xMin + x, screenRect.yMin + y, 0);
				Vector3 BR = new Vector3(screenRect.xMax + x, screenRect.yMin + y, 0);
				vertices[charVertIdx] = UL;
				vertices[charVertIdx + 1] = BL;
				vertices[charVertIdx + 2] = BR;
				vertices[charVertIdx + 3] = UR;

				// UV Mapping (assumes the font texture is upside down)
				UVs[charVertIdx] = new Vector2( uvRect.xMin, 1 - uvRect.yMin );
				UVs[charVertIdx + 1] = new Vector2( uvRect.xMin, 1 - uvRect.yMax );
				UVs[charVertIdx + 2] = new Vector2( uvRect.xMax, 1 - uvRect.yMax );
				UVs[charVertIdx + 3] = new Vector2( uvRect.xMax, 1 - uvRect.yMin );

				// Character color
				Color charColor = new Color(style.color[0]/255, style.color[1]/255, style.color[2]/255, this.color.a);
				colors[charVertIdx] = charColor;
				colors[charVertIdx + 1] = charColor;
				colors[charVertIdx + 2] = charColor;
				colors[charVertIdx + 3] = charColor;

				// Compute the maximum height, for vertical layout
				maxHeight = Mathf.Max(linePool[i].MaxHeight, maxHeight);
			}				
		}

		// Used later in vertical centering, together with the tallest line height.
		actualHeight = linePool[numLines - 1].lineYStart;
		actualWidth = width * fontScale.x;
		// With no fixed width, alignment is measured against the widest line.
		if (actualWidth == 0)
		{
			for (int i=0;i<numLines;i++)
			{
				float thisWidth = linePool[i].GetLineWidth();
				if (thisWidth > actualWidth)
				{
					actualWidth = thisWidth;
				}
			}
		}
		
		int numVerticesToAlign = text.Length * 4;
		int numVerticesTotal = numVerticesToAlign;
		// Each line moves right by the slack between actualWidth and its own width; Center halves
		// it with Mathf.Round. For example, a 200 box and a 151 line give 49, and 24.5 rounds to
		// the even 24.
		if (align == TextAlignment.Center || align == TextAlignment.Right)
		{
			for (int i=0;i<numLines;i++)
			{
				float alignOffset = actualWidth - linePool[i].GetLineWidth();
				if (align == TextAlignment.Center)
				{
					alignOffset = Mathf.Round(alignOffset / 2);
				}
				int numCharacters = linePool[i].GetNumCharacters();
				for (int j = 0; j < numCharacters; j++)
				{
					// Get the character id
					int charId = linePool[i].GetCharId(j);
					vertices[charId * 4].x += alignOffset;
					vertices[charId * 4 + 1].x += alignOffset;
					vertices[charId * 4 + 2].x += alignOffset;
					vertices[charId * 4 + 3].x += alignOffset;
				}
			}
		}

		// Scrolling compares line widths against the raw width field.
		if (scrollHorizontal && width != 0)
		{
			int scrolledCharCount = 0;
			for (int i = 0; i < numLines; i++)
			{
				float thisWidth = linePool[i].GetLineWidth();
				if (thisWidth > width)
				{
					// Shifting by the overflow lines the line's right end up with width.
					float delta = thisWidth - width;
					if (linePool[i].IsCharOnLine(textScrollStartIndex))
					{
						if (!scrollStartsFromRight)
						{
							// If the shift would push the start character left of the prefix plus
							// the left clip edge, delta shrinks so it stops at that edge. For
							// example, delta 50, start x 30, prefix 10 and left limit 0 give a
							// left edge of -20, so delta becomes 20 and the character lands at 10.
							float startCharLeft = vertices[textScrollStartIndex * 4].x - delta;
							if (startCharLeft < prefixLineWidth + objClipLimitLeft)
							{
								delta += startCharLeft - (prefixLineWidth + objClipLimitLeft);
							}
						}
						else
						{
							// Scrolling from the right replaces delta, so the start character's
							// right edge lands exactly on the right clip limit when it would pass
							// it.
							float startCharRight = vertices[textScrollStartIndex * 4 + 3].x;
							if (startCharRight > objClipLimitRight)
							{
								delta = startCharRight - objClipLimitRight;
							}
						}
					}

					int numCharacters = linePool[i].GetNumCharacters();
					for (int j = 0; j < numCharacters; j++)
					{
						// scrolledCharCount runs across all scrolled lines, so only the first
						// numPrefixChars characters overall stay fixed.
						if (scrolledCharCount < numPrefixChars)
						{
							scrolledCharCount++;
							continue;
						}
						
						// Get the character id
						int charId = linePool[i].GetCharId(j);
						vertices[charId * 4].x -= delta;
						vertices[charId * 4 + 1].x -= delta;
						vertices[charId * 4 + 2].x -= delta;
						vertices[charId * 4 + 3].x -= delta;
						scrolledCharCount++;
					}
				}
			}
		}
		
		// Removes fontScale and lineScale, then applies scaleX and scaleY about the origin. For
		// example, with x = 0, fontScale 2, lineScale 1.1 and scaleX 1, a vertex x of 220 becomes
		// 110 and then 100.
		float invScale = 1.0f / lineScale;
		float invXFontScale = 1.0f / fontScale.x;
		float invYFontScale = 1.0f / fontScale.y;
		for (int i = 0; i < numVerticesTotal; i++)
		{
			vertices[i].x = (vertices[i].x * invXFontScale - x) * scaleX * invScale + x;
			vertices[i].y = (vertices[i].y * invYFontScale - y) * scaleY * invScale + y;
		}

		// Bounds are taken before centering; the same offsets are subtracted from them later.
		float minX = float.MaxValue;
		float maxX = float.MinValue;
		float minY = float.MaxValue;
		float maxY = float.MinValue;
		for (int i = 0; i < numVerticesTotal; i++)
		{
			minX = Mathf.Min(minX, vertices[i].x);
			minY = Mathf.Min(minY, vertices[i].y);
			maxX = Mathf.Max(maxX, vertices[i].x);
			maxY = Mathf.Max(maxY, vertices[i].y);
		}
		if (numVerticesTotal == 0) {
			minX = minY = maxX = maxY = 0f;
		}
		// The size metrics get the same scale as the vertices so centering matches them.
		actualWidth *= invScale * invXFontScale;
		actualHeight *= invScale * invYFontScale;
		maxHeight *= invScale * invYFontScale;
		
		// Center the text on 0,0
		float offsetX = actualWidth / 2;
		float offsetY = maxHeight/2 + actualHeight/2;
		for (int i = 0; i < numVerticesTotal; i++)
		{
			vertices[i].x -= offsetX;
			vertices[i].y -= offsetY;
		}
		
		// Clipping runs after centering because the clip limits are in centered space.
		if (clip)
		{
			ClipText(0, numVerticesToAlign, prefixLineWidth, 0, 0, 0);
		}

		// Save the unclipped bounds
		minX -= offsetX;
		maxX -= offsetX;
		minY -= offsetY;
		maxY -= offsetY;
		nonClippedBounds = new Rect(minX, minY, maxX-minX, maxY-minY);
		LineDesc.ClearMemoryPool();
	}

	/// <summary>
	/// Counts triangles per font page, two per character, with pages in the order they first
	/// appear; characters without char info count toward page 0. Characters are looked up as they
	/// appear in the text, and empty text returns {0}.
	/// </summary>
	public int[] GetNumTrianglesPerSubmesh(string text)
	{
		List<int> pages = new List<int>();
		List<int> indexCounts = new List<int>();
		
		for (int i = 0; i < text.Length; i++)
		{
			BitmapCharInfo bitmapCharInfo = font.GetCharInfo(text[i]);
			int pageId = 0;
			if (bitmapCharInfo != null)
			{
				pageId = bitmapCharInfo.Page;
			}
			int pageIdx = pages.IndexOf(pageId);
			
			if (pageIdx == -1)
			{
				pages.Add(pageId);
				indexCounts.Add(0);
				pageIdx = (indexCounts.Count - 1);
			}
			
			int val = indexCounts[pageIdx];
			indexCounts[pageIdx] = val + 2;
		}
		
		int numSubmeshes = pages.Count;
		if (numSubmeshes > 0)
		{
			return indexCounts.ToArray();
		
		}
		else
		{
			return new int[]{0};
		}
	}

	/// <summary>
	/// Returns one mesh-space rectangle per line the half-open range [charStart, charEnd) touches,
	/// or null when the range is empty. The rectangles are read from vertexBuffer, starting at
	/// vertOffset. That buffer must hold quads laid out from this text with the same settings,
	/// since the layout is redone here only to find line breaks.
	/// </summary>
	public Rect[] GetSelectionRectangles(string text, int charStart, int charEnd, Vector3[] vertexBuffer, int vertOffset)
	{
		if (charStart == charEnd)
		{
			return null;
		}
		
		if (charStart > charEnd)
		{
			// Swap them
			int temp = charEnd;
			charEnd = charStart;
			charStart = temp;
		}
		if (charStart < 0)
		{
			charStart = 0;
		}
		// For example, a selection of 2 to 5 now covers characters 2, 3 and 4.
		charEnd--; // so the end is inclusive
		
		// Get the scaled lines
		float lineScale;
		int numLines;
		numLines = GetScaledLines(text,width * fontScale.x,height * fontScale.y,out lineScale);

		if (numLines == 0)
		{
			LineDesc.ClearMemoryPool();
			return null;
		}
		
		List<Rect> rectangles = new List<Rect>();
		
		bool foundStart = false;
		
		for (int i = 0; i < numLines; i++)
		{
			int localIndexStart;
			if (!foundStart)
			{
				// Lines before the one holding charStart return -1 and are skipped; later lines
				// start from their first character.
				localIndexStart = linePool[i].GetCharacterIndex(charStart);
				if (localIndexStart != -1) foundStart = true;
			}
			else
			{
				localIndexStart = 0;
			}
			
			bool foundEnd = false;
			// If the end is not on this line, the rectangle runs to the line's last character and
			// the loop continues to the next line.
			int localIndexEnd = linePool[i].GetCharacterIndex(charEnd);
			if (localIndexEnd == -1)
			{
				localIndexEnd = linePool[i].GetNumCharacters() - 1;
			}
			else
			{
				foundEnd = true;
			}
			
			if (localIndexStart != -1)
			{
				// This turns a line-local index into the character's id, which is its quad index
				// in vertexBuffer.
				int indexStart = linePool[i].GetCharId(localIndexStart);
				int indexEnd = linePool[i].GetCharId(localIndexEnd);
				
				Rect rectangle = new Rect();
				
				// Get the vertex coordinates
				int startVertIdx = vertOffset + indexStart * 4;
				int endVertIdx = vertOffset + indexEnd * 4;

				float minY = float.MaxValue;
				float maxY = float.MinValue;
				// The top comes from each quad's UL y and the bottom from its BR y, over every
				// quad from the start id through the end id.
				int count = (indexEnd - indexStart);
				for (int j = 0; j <= count; j++)
				{
					if (vertexBuffer[startVertIdx + j * 4].y > maxY)
					{
						maxY = vertexBuffer[startVertIdx + j * 4].y;
					}
					if (vertexBuffer[startVertIdx + j * 4 + 2].y < minY)
					{
						minY = vertexBuffer[startVertIdx + j * 4 + 2].y;
					}
				}

				// The rectangles are taken from the vertex buffer, so x and y are both in mesh space.
				rectangle.yMin = minY;
				rectangle.height = maxY - minY;
				
				// The horizontal span runs from the start quad's left edge to the end quad's right
				// edge.
				rectangle.xMin = vertexBuffer[startVertIdx].x;
				rectangle.width = vertexBuffer[endVertIdx + 2].x - rectangle.xMin;

				rectangles.Add(rectangle);
				
				if (foundEnd)
				{
					break;
				}
			}
		}

		// Clip the rectangles
		float prefixLineWidth = linePool[0].GetLineWidth(numPrefixChars);

		LineDesc.ClearMemoryPool();
		// Rectangles are clamped to the horizontal clip limits, and the left limit is pushed right
		// by the prefix width so the selection does not overlap the prefix.
		if (objClipLimitLeft != objClipLimitRight)
		{
			for (int i = 0; i < rectangles.Count; i++)
			{
				float xMin = Mathf.Max(rectangles[i].xMin, objClipLimitLeft + prefixLineWidth);
				float xMax = Mathf.Min(rectangles[i].xMax, objClipLimitRight);
				rectangles[i] = new Rect(xMin, rectangles[i].yMin, xMax - xMin, rectangles[i].height);
			}
		}
		
		return rectangles.ToArray();
	}

	/// <summary>
	/// Clips quads in an external vertex buffer by swapping it in for this.vertices during the
	/// call. UVs are still read from and written to this.UVs at the same offsets.
	/// </summary>
	public void ClipText(Vector3[] vertices, int vertOffset, int numVertices, float leftOffset, float topOffset, float rightOffset, float bottomOffset)
	{
		Vector3[] oldVertexBuff = this.vertices;
		this.vertices = vertices;
		ClipText(vertOffset, numVertices, leftOffset, topOffset, rightOffset, bottomOffset);
		this.vertices = oldVertexBuff;
	}

	/// <summary>
	/// Shrinks every quad to the clip limits plus the given offsets and moves its UVs by the same
	/// fraction, so the glyph is cut rather than squashed. Characters below numPrefixChars, counted
	/// from vertOffset, are left as they are. Quads that collapse end up at one shared point.
	/// </summary>
	private void ClipText(int vertOffset, int numVertices, float leftOffset, float topOffset, float rightOffset, float bottomOffset)
	{
		int firstVisibleIndex = -1;
		int numCharacters = numVertices / 4;
		bool[] makeZeroArea = new bool[numCharacters];
		for (int i = 0; i < numCharacters; i++)
		{
			if (i < numPrefixChars) continue;
			int charVertIdx = vertOffset + i * 4;
			
			Vector3 UL = vertices[charVertIdx];
			Vector3 BL = vertices[charVertIdx + 1];
			Vector3 BR = vertices[charVertIdx + 2];
			Vector3 UR = vertices[charVertIdx + 3];

			Vector2 UVUL = UVs[charVertIdx];
			Vector2 UVBL = UVs[charVertIdx + 1];
			Vector2 UVBR = UVs[charVertIdx + 2];
			Vector2 UVUR = UVs[charVertIdx + 3];

			// Do top and bottom clipping first
			if (objClipLimitBottom != objClipLimitTop)
			{
				// Each new edge is clamped between the limit and the quad's opposite side. For
				// example, with BL 0, UL 20, bottom limit 5 and top limit 15, BL becomes 5 and UL
				// becomes 15.
				float newBLy = Mathf.Max(BL.y, Mathf.Min(objClipLimitBottom + bottomOffset, UL.y));
				float newBRy = Mathf.Max(BR.y, Mathf.Min(objClipLimitBottom + bottomOffset, UR.y));
				float newUL_y = Mathf.Min(UL.y, Mathf.Max(objClipLimitTop + topOffset, newBLy));
				float newUR_y = Mathf.Min(UR.y, Mathf.Max(objClipLimitTop + topOffset, newBRy));

				// The UV y values move by the fraction of quad height kept. In the example above,
				// the top keeps (15 - 0) / 20 = 0.75 of the span measured from the bottom.
				float denLeft = 1.0f / (UL.y - BL.y);
				float denRight = 1.0f / (UR.y - BR.y);
				float top_offsetLeft = (newUL_y - BL.y) * denLeft;
				float top_offsetRight = (UL.y - newBLy) * denLeft;
				float bottom_offsetLeft = (newUR_y - BR.y) * denRight;
				float bottom_offsetRight = (UR.y - newBRy) * denRight;

				UL.y = newUL_y;
				BL.y = newBLy;
				BR.y = newBRy;
				UR.y = newUR_y;

				UVUL.y = UVBL.y + (UVUL.y - UVBL.y ) * top_offsetLeft;
				UVBL.y = UVUL.y - (UVUL.y - UVBL.y) * top_offsetRight;
				UVUR.y = UVBR.y + (UVUR.y - UVBR.y ) * bottom_offsetLeft;
				UVBR.y = UVUR.y - (UVUR.y - UVBR.y) * bottom_offsetRight;
			}

			if (objClipLimitLeft != objClipLimitRight)
			{
				// Horizontal clipping works the same way, using x and the left and right limits
				// plus their offsets.
				float newBLx = Mathf.Max(BL.x, Mathf.Min(objClipLimitLeft + leftOffset, BR.x));
				float newULx = Mathf.Max(UL.x, Mathf.Min(objClipLimitLeft + leftOffset, UR.x));
				float newBR_x = Mathf.Min(BR.x, Mathf.Max(objClipLimitRight + rightOffset, newBLx));
				float newUR_x = Mathf.Min(UR.x, Mathf.Max(objClipLimitRight + rightOffset, newULx));

				float denLeft = 1.0f / (UR.x - UL.x);
				float denRight = 1.0f / (BR.x - BL.x);
				float left_offsetLeft = (newUR_x - UL.x) * denLeft;
				float left_offsetRight = (UR.x- newULx) * denLeft;
				float right_offsetLeft = (newBR_x - BL.x) * denRight;
				float right_offsetRight = (BR.x - newBLx) * denRight;

				UL.x = newULx;
				BL.x = newBLx;
				BR.x = newBR_x;
				UR.x = newUR_x;

				UVUR.x = UVUL.x + (UVUR.x - UVUL.x ) * left_offsetLeft;
				UVUL.x = UVUR.x - (UVUR.x - UVUL.x) * left_offsetRight;
				UVBR.x = UVBL.x + (UVBR.x - UVBL.x ) * right_offsetLeft;
				UVBL.x = UVBR.x - (UVBR.x - UVBL.x) * right_offsetRight;
			}

			// Check if we are zeroing out this character (for inclusive state changes)
			float epsilon = 0.00001f;
			if ((Mathf.Abs(UR.x - UL.x) <= epsilon) || (Mathf.Abs(UL.y - BL.y) <= epsilon))
			{
				makeZeroArea[i] = true;
			}
			else if (firstVisibleIndex == -1)
			{
				firstVisibleIndex = i;
			}

			vertices[charVertIdx] = UL;
			vertices[charVertIdx + 1] = BL;
			vertices[charVertIdx + 2] = BR;
			vertices[charVertIdx + 3] = UR;

			UVs[charVertIdx] = UVUL;
			UVs[charVertIdx + 1] = UVBL;
			UVs[charVertIdx + 2] = UVBR;
			UVs[charVertIdx + 3] = UVUR;
		}
		// Flagged quads collapse onto the first visible character's UL corner, or onto the origin
		// if none stays visible, which leaves them with zero area.
		Vector3 zero = Vector3.zero;

		if (firstVisibleIndex != -1)
		{
			zero = vertices[vertOffset + firstVisibleIndex * 4];
		}
		for (int i = 0; i < numCharacters; i++)
		{
			// Zero out the vertices
			if (makeZeroArea[i])
			{
				int charVertIdx = vertOffset + i * 4;
				
				vertices[charVertIdx] = zero;
				vertices[charVertIdx + 1] = zero;
				vertices[charVertIdx + 2] = zero;
				vertices[charVertIdx + 3] = zero;
			}
		}
	}

	/// <summary>
	/// Repeats the layout with wrap width and height grown by 5% per pass until the summed line
	/// heights fit. UpdateMeshBuffers then divides coordinates by lineScale. For example, after
	/// passes at 1.0, 1.05 and 1.10, the text is drawn at about 0.909 of its size.
	/// </summary>
	private int GetScaledLines(string text, float width, float height, out float lineScale)
	{
		lineScale = 1;
		int numLines;
		while (true)
		{
			float lineWidth = 0;
			float lineHeight = 0;
			// Horizontal scrolling lays out with zero width and height, so nothing wraps and the
			// loop exits on its first pass.
			if (!scrollHorizontal)
			{
				lineWidth = width * lineScale;
				lineHeight = height * lineScale;
			}
			numLines = GetLines(text, lineWidth, lineHeight, wrapThenScale);

			// Check if the lines fit the vertical height
			if (lineHeight != 0 && lineWidth != 0 && numLines > 1)
			{
				float totalHeight = 0;
				for (int i=0;i<numLines;i++)
				{
					totalHeight += linePool[i].MaxHeight;
					if (totalHeight > lineHeight)
					{
						lineScale += 0.05f;
						// The character pool is cleared before retrying, because GetLines fills it
						// from slot 0.
						LineDesc.ClearMemoryPool();
						break;
					}
				}
				
				if (totalHeight <= lineHeight)
				{
					break;
				}
			}
			else
			{
				break;
			}
		}
		return numLines;
	}

	/// <summary>
	/// Fills linePool from slot 0 and returns the line count, which is at least one. It expects an
	/// empty character pool, because each line's first slot is taken from itemsInPool; callers
	/// clear the pool after reading the lines.
	/// </summary>
	private int GetLines(string text, float width, float height, bool dontLimitHeight)
	{
		// Style tracking is in thousandths of the font size; for example, fontSize 32 and tracking
		// 50 add 1.6 to each advance.
		float bmfScale = font.fontSize / 1000f;
		linePool[currentLineIndex].Init(width);
		LineDesc currLine = linePool[currentLineIndex];
		currentLineIndex++;

		for (int i = 0; i < text.Length; i++)
		{
			// Get the style for this character
			TextStyle style = GetStyle(i);

			// Get the BitmapFont character info
			char src = style.allCaps ? char.ToUpper(text[i]) : text[i]; 
			Rect charRect = font.GetRegion(src);
			int charBaselineShift, charXOffset, charXAdvance;
			font.GetOffsets(src, out charXOffset, out charBaselineShift, out charXAdvance);
			int charKernAmount = 0;
			float nextHorzScale = 1;
			// The kerning pair and the horizontal scale both come from the following character,
			// with its caps setting applied. That scale, as a percentage where 0 means 100, is
			// stored with this character, and the last character uses 1.
			if (i + 1 < text.Length)
			{
				TextStyle nextStyle = GetStyle(i + 1);
				char nextChar = nextStyle.allCaps ? char.ToUpper(text[i + 1]) : text[i + 1]; 
				charKernAmount = font.GetKerningAmount(src, nextChar);
				nextHorzScale = nextStyle.scaleHorz / 100.0f;
				if (nextHorzScale == 0)
				{
					nextHorzScale = 1.0f;
				}
			}

			// A line's leading comes from the style of its first character: style.leading times
			// fontScale.y, or font.lineSpacing when that is 0.
			if (currLine.GetNumCharacters() == 0)
			{
				currLine.leading = (style.leading == 0 ? font.lineSpacing : style.leading * fontScale.y) + additionalLineLeading;
			}

			float trackingAmount = style.tracking * bmfScale;

			// A newline is force-added with zero size and always ends the line; the next line
			// takes its leading from the newline's style.
			if (src == '\n')
			{
				currLine.AddCharToLine(src, i, 0, 0, 0, 0, 0, 0, nextHorzScale, true);
				linePool[currentLineIndex].Init(width);
				currLine = linePool[currentLineIndex];
				currentLineIndex++;
				currLine.leading = (style.leading == 0 ? font.lineSpacing : style.leading * fontScale.y) + additionalLineLeading;
			}
			else if (!currLine.AddCharToLine(src, i, charRect.width, charRect.height, charXOffset, charBaselineShift, style.baselineShift, charKernAmount + charXAdvance + trackingAmount, nextHorzScale))
			{
				// Wrap this word to the next as necessary
				
				int numWordsOnLine = currLine.GetNumWords();
				// A word that starts after a space is not counted on the line yet.
				if (currLine.GetNumCharacters() > 0 && currLine.IsCharSpace(currLine.GetNumCharacters() - 1))
				{
					numWordsOnLine++;
				}
				
				// A single word wider than the line has its remaining characters dropped up to the
				// next space. The for-loop then steps past that space, and the new line keeps
				// leading 0.
				if (numWordsOnLine <= 1)
				{
					// This single word doesn't fit on this line
					
					// Skip ahead to the next space and start a new line there
					for (; i < text.Length; i++)
					{
						if (text[i] == ' ')
						{
							linePool[currentLineIndex].Init(width);
							currLine = linePool[currentLineIndex];
							currentLineIndex++;
							break;
						}
					}
				}
				else
				{
					// The returned descriptors are the pool's own objects. The new line starts at
					// the first freed slot, so re-adding them writes each one back into its own
					// slot.
					LineDesc.CharDesc[] word = currLine.RemoveLastWord();
					
					linePool[currentLineIndex].Init(width);
					currLine = linePool[currentLineIndex];
					currentLineIndex++;
					currLine.leading = (style.leading == 0 ? font.lineSpacing : style.leading * fontScale.y) + additionalLineLeading;
					
					// Add the word to the line
					currLine.AddWordToLine(word, true);

					// Back up 1 character id so we don't skip any characters
					i--;
				}
			}
		}

		// Space out the line y-start values
		for (int i = 0; i < currentLineIndex; i++)
		{
			for (int j = 1; j <= i; j++)
			{
				float leading = linePool[j].leading;
				if (leading == 0)
				{
					leading = linePool[j - 1].MaxHeight;
				}
				linePool[i].lineYStart -= leading;
			}
		}

		// Delete lines over the specified height limit
		if (!dontLimitHeight && height != 0 && currentLineIndex > 1)
		{
			float totalHeight = 0;
			for (int i = 0; i < currentLineIndex; i++)
			{
				totalHeight += linePool[i].MaxHeight;
				if (totalHeight > height)
				{
					// Remove this line and the ones below it
					int numDelete = currentLineIndex - i;
					if (i != 0)
					{
						currentLineIndex -= numDelete;
					}
					else
					{
						if (numDelete > 1)
						{
							// When the first line alone exceeds the height and more lines follow,
							// the first line is kept and the lines past it are removed.
							currentLineIndex -= numDelete - 1;
						}
					}
					break;
				}
			}
		}

		// Save off the index so we can reset it
		int retVal = currentLineIndex;
		currentLineIndex = 0;
		return retVal;
	}

	public string GetWordWrappedText(string text, int numLines, bool getLastLines, bool ignoreHeight)
	{
		text = RemoveFormatting(text);

		int lines = GetLines(text, width * fontScale.x, ignoreHeight ? 0 : height * fontScale.y, false);

		StringBuilder sb = new StringBuilder();
		if (numLines > 0)
		{
			int startIdx = Mathf.Max(0, lines - numLines);
			if (getLastLines)
			{
				for (int i = startIdx; i < lines; i++)
				{
					sb.AppendLine(linePool[i].GetText());
				}
			}
			else
			{
				for (int i = 0; i < startIdx; i++)
				{
					sb.AppendLine(linePool[i].GetText());
				}
			}
		}
		else
		{
			for (int i = 0; i < lines; i++)
			{
				sb.AppendLine(linePool[i].GetText());
			}
		}

		LineDesc.ClearMemoryPool();
		return sb.ToString();
	}

	/// <summary>
	/// Counts lines for the text as given, with the height limit applied; markers are not stripped.
	/// </summary>
	public int GetNumLines(string text)
	{
		int numLines = GetLines(text, width * fontScale.x, height * fontScale.y, false);
		LineDesc.ClearMemoryPool();
		return numLines;
	}

	/// <summary>
	/// Returns the tallest glyph height plus font baseline shift before the first newline,
	/// truncated to int. Styles and caps are ignored, and empty text gives 0.
	/// </summary>
	public static int GetHeightOfFirstLine(string text, BitmapFont font)
	{
		int maxCharHeight = 0;
		for (int i = 0; i < text.Length; i++)
		{
			if (text[i] == '\n') break;
			Rect charRect = font.GetRegion(text[i]);
			int charBaselineShift, charXOffset, charXAdvance;
			font.GetOffsets(text[i], out charXOffset, out charBaselineShift, out charXAdvance);
			int charHeight = (int) charRect.height + charBaselineShift;
			if (charHeight > maxCharHeight)
			{
				maxCharHeight = charHeight;
			}
		}
		
		return maxCharHeight;
	}
	
	TextStyle _DefaultStyle;
	TextStyle DefaultStyle {
		get {
			// The style is cached during play, but rebuilt on every access outside play mode so
			// that changes to color show up. Its 0-255 channels undo the division by 255 in
			// UpdateMeshBuffers.
			if (_DefaultStyle == null || !Application.isPlaying) {
				_DefaultStyle = new TextStyle();
				_DefaultStyle.color = new float[3];
				_DefaultStyle.color[0] = color.r * 255;
				_DefaultStyle.color[1] = color.g * 255;
				_DefaultStyle.color[2] = color.b * 255;
			}
			return _DefaultStyle;
		}
	}

	private TextStyle GetStyle(int charIndex)
	{
		if (styles != null)
		{
			for (int i = 0; i < styles.Length; i++)
			{
				if (charIndex >= styles[i].from && charIndex < styles[i].to)
				{
					return styles[i];
				}
			}
			if (styles.Length > 0)
			{
				return styles[styles.Length - 1];
			}
		}

		return DefaultStyle;
	}

	/// <summary>
	/// A marker is 9 characters: '&lt;', '#', six characters, then '&gt;'. Each range's from and to
	/// are shifted by 9 for every earlier marker so they index the text with markers removed. For
	/// example, "ab&lt;#ff0000&gt;cd" gives the default style 0-2 and a new style 2-4. The passed
	/// defaultStyle gets its range written and becomes the first entry.
	/// </summary>
	public static TextStyle[] ParseFormatting(string text, TextStyle defaultStyle)
	{
		int styleMarker = -1;
		int stylePartialCount = 0;
		int currentStylePos = 0;
		List<TextStyle> styleList = null;

		for (int i = 0; i < text.Length; i++)
		{
			// Check for a style marker
			if (styleMarker != -1)
			{
				// stylePartialCount counts characters after '<'. It needs '#' next, counts six
				// more, and then checks the eighth for '>'.
				if (stylePartialCount == 0)
				{
					if (text[i] == '#')
					{
						stylePartialCount++;
					}
					else
					{
						stylePartialCount = 0;
						styleMarker = -1;
					}
				}
				else if (stylePartialCount == 7)
				{
					if (text[i] == '>')
					{
						// Add the previous style range, and add the new one
						if (styleList == null)
						{
							// Lazy execution: only allocate if there is formatting text
							styleList = new List<TextStyle>();
							styleList.Add(defaultStyle);
						}
						int releventIndex = styleList.Count - 1;
						styleList[releventIndex].from = currentStylePos - (styleList.Count - 1) * 9;
						styleList[releventIndex].to = styleMarker - (styleList.Count - 1) * 9;
						TextStyle newStyle = new TextStyle(defaultStyle);
						newStyle.color = new float[3];
						// The six characters after "<#" are parsed as hex pairs; a pair that is not
						// hex gives 0 for its channel.
						int hex;
						// The six characters after "<#" are read as hex pairs on the same 0-255
						// scale as DefaultStyle.
						newStyle.color[0] = int.TryParse(text.Substring(styleMarker + 2, 2), NumberStyles.HexNumber, null, out hex) ? hex : 0;
						newStyle.color[1] = int.TryParse(text.Substring(styleMarker + 4, 2), NumberStyles.HexNumber, null, out hex) ? hex : 0;
						newStyle.color[2] = int.TryParse(text.Substring(styleMarker + 6, 2), NumberStyles.HexNumber, null, out hex) ? hex : 0;
						
						styleList.Add(newStyle);
						
						// Remove the placeholder characters
						currentStylePos = styleMarker + 9;
					}
					stylePartialCount = 0;
					styleMarker = -1;
				}
				else
				{
					stylePartialCount++;
				}
			}
			
			// Check if this is the first character of a style marker
			if (text[i] == '<')
			{
				styleMarker = i;
				stylePartialCount = 0;
			}
		}
		
		if (styleList != null)
		{
			styleList[styleList.Count - 1].from = currentStylePos - (styleList.Count - 1) * 9;
			styleList[styleList.Count - 1].to = text.Length - (styleList.Count - 1) * 9;
			
			return styleList.ToArray();
		}
		else
		{
			defaultStyle.from = 0;
			defaultStyle.to = text.Length;
			return new TextStyle[]{defaultStyle};
		}
	}

	/// <summary>
	/// Uses the same 9-character marker matching as ParseFormatting and copies the text between
	/// markers. When there is no marker, it returns the input string itself.
	/// </summary>
	public static string RemoveFormatting(string text)
	{
		int styleMarker = -1;
		int stylePartialCount = 0;
		
		int currentStylePos = 0;
		StringBuilder sb = null;
		for (int i = 0; i < text.Length; i++)
		{
			// Check for a style marker
			if (styleMarker != -1)
			{
				if (stylePartialCount == 0)
				{
					if (text[i] == '#')
					{
						// Found the second character
						stylePartialCount++;
					}
					else
					{
						// Didn't find a <# sequence
						stylePartialCount = 0;
						styleMarker = -1;
					}
				}
				else if (stylePartialCount == 7)
				{
					if (text[i] == ('>'))
					{
						if (sb == null)
						{
							// Lazy execution: only allocate if there is formatting text
							sb = new StringBuilder();
						}

						for (int j = currentStylePos; j < styleMarker; j++)
						{
							sb.Append(text[j]);
						}

						// Remove the placeholder characters
						currentStylePos = styleMarker + 9;
					}
					stylePartialCount = 0;
					styleMarker = -1;
				}
				else
				{
					// Found another character of the color code
					stylePartialCount++;
				}
			}
			
			// Check if this is the first character of a style marker
			if (text[i] == '<')
			{
				styleMarker = i;
				stylePartialCount = 0;
			}
		}
		
		if (sb != null)
		{
			for (int i = currentStylePos; i < text.Length; i++)
			{
				sb.Append(text[i]);
			}
			
			return sb.ToString();
		}
		else
		{
			return text;
		}
	}
	
	/// <summary>
	/// Reads the first six characters as three hex pairs on a 0-255 scale. int.Parse throws on
	/// non-hex pairs, and Substring throws on input shorter than six characters.
	/// </summary>
	public static float[] ColorFromHEX(string hexColor)
	{
		float[] color = new float[3];
		
		for (int c=0;c<3;c++)
		{
			color[c] = int.Parse(hexColor.Substring(c * 2, 2), NumberStyles.HexNumber);
		}
		
		return color;
	}

	/// <summary>
	/// A line is the window [firstCharPoolIndex, firstCharPoolIndex + numChars) in the static
	/// character arrays. Lines are filled in order and itemsInPool marks the next free slot, so
	/// only the newest line can grow or shrink without overwriting another line.
	/// </summary>
	class LineDesc
	{
		/// <summary>
		/// XAdvance is stored unscaled; HorzScale is applied wherever the advance or width is used.
		/// </summary>
		public class CharDesc
		{
			public int ID;
			public char Character;
			public float Width;
			public float Height;
			public float XOffset;
			public float YOffset;
			public float XAdvance;
			public float BaselineShift;
			public float HorzScale;
		}

		public float lineYStart;
		public float leading = 0;
		private int numWords;

		private float maxWidth;
		private static int charPoolSize;
		static int[] characterIds;
		static CharDesc[] characters;
		static Rect[] screenCoords;
		static int itemsInPool;

		int firstCharPoolIndex;
		int numChars;
		float lineWidth;

		public LineDesc(float maxWidth)
		{
			this.maxWidth = maxWidth;
			firstCharPoolIndex = itemsInPool;
		}

		/// <summary>
		/// The tallest Height + YOffset on the line; a line with no height, such as a bare newline,
		/// reports its leading instead.
		/// </summary>
		public float MaxHeight {
			get {
				float maxHeight = 0;
				int numCharacters = firstCharPoolIndex + numChars;
				for (int i = firstCharPoolIndex; i < numCharacters; i++)
				{
					if (characters[i].Height + characters[i].YOffset > maxHeight)
					{
						maxHeight = characters[i].Height + characters[i].YOffset;
					}
				}
				return maxHeight == 0 ? leading : maxHeight;
			}
		}

		public static void InitBuffers(int maxNumChars)
		{
			charPoolSize = maxNumChars;
			characterIds = new int[charPoolSize];
			characters = new CharDesc[charPoolSize];
			screenCoords = new Rect[charPoolSize];
			for (int i = 0; i < charPoolSize; i++)
			{
				characters[i] = new CharDesc();
				screenCoords[i] = new Rect();
			}
		}

		public static int GetCharPoolSize()
		{
			return charPoolSize;
		}

		/// <summary>
		/// Claims the pool from the current free slot onward and clears all per-line state.
		/// </summary>
		public void Init(float maxWidth)
		{
			this.maxWidth = maxWidth;
			firstCharPoolIndex = itemsInPool;
			numChars = 0;
			lineWidth = 0;
			lineYStart = 0;
			leading = 0;
			numWords = 0;
		}

		public static void ClearMemoryPool()
		{
			itemsInPool = 0;
		}

		public bool AddWordToLine(CharDesc[] word, bool force)
		{
			for (int i = 0; i < word.Length; i++)
			{
				if (!AddCharToLine(word[i].Character, word[i].ID, word[i].Width, word[i].Height, word[i].XOffset, word[i].YOffset, word[i].BaselineShift, word[i].XAdvance, word[i].HorzScale, force))
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Spaces are always accepted even past the width; a maxWidth of 0 means no limit, and
		/// force bypasses the check. When the pool is full, the addition is undone and logged, and
		/// the method still returns true so the character is dropped instead of forcing a wrap.
		/// </summary>
		public bool AddCharToLine(char character, int charId, float charWidth, float charHeight, float xOffset, float yOffset, float baselineShift, float xAdvance, float horzScale, bool force)
		{
			float thisXAdvance = xAdvance * horzScale;
			if (!force && maxWidth != 0 && (GetLineWidth() + thisXAdvance) > maxWidth && character != ' ')
			{
				// Adding this character would put us over the width
				return false;
			}
			// Add the character to the line
			lineWidth += thisXAdvance;

			int charPoolIndex = firstCharPoolIndex + numChars++;
			itemsInPool++;

			if (charPoolIndex >= charPoolSize)
			{
				numChars--;
				itemsInPool--;
				lineWidth -= thisXAdvance;
				GeneratedPlugin.DebugLogError("out of char buffer space - cutoff string: " + GetText());
				return true;
			}
			
			CharDesc desc = characters[charPoolIndex];
			desc.ID = charId;
			desc.Character = character;
			desc.Width = charWidth;
			desc.Height = charHeight;
			desc.XOffset = xOffset;
			desc.YOffset = yOffset;
			desc.XAdvance = xAdvance;
			desc.BaselineShift = baselineShift;
			desc.HorzScale = horzScale;
			characterIds[charPoolIndex] = charId;
			
			// Track words on the line
			if (character != ' ')
			{
				if (numChars > 1)
				{
					if (characters[charPoolIndex - 1].Character == ' ')
					{
						numWords++;
					}
				}
				else
				{
					numWords++;
				}
			}
			
			return true;
		}

		public bool AddCharToLine(char character, int charId, float charWidth, float charHeight, float xOffset, float yOffset, float baselineShift, float xAdvance, float horzScale)
		{
			return AddCharToLine(character, charId, charWidth, charHeight, xOffset, yOffset, baselineShift, xAdvance, horzScale, false);
		}

		/// <summary>
		/// Undoes the last addition, including its scaled advance, and decrements numWords when the
		/// removed character started a word.
		/// </summary>
		public void RemoveLastCharFromLine()
		{
			if (numChars <= 0) return;

			int charPoolIndex = firstCharPoolIndex + numChars - 1;
			CharDesc desc = characters[charPoolIndex];
			lineWidth -= desc.XAdvance * desc.HorzScale;
			numChars--;
			itemsInPool--;

			// Track words on the line
			bool lastCharIsSpace = false;
			if (charPoolIndex - 1 > 0)
			{
				if (characters[charPoolIndex - 1].Character == ' ')
				{
					lastCharIsSpace = true;
				}
			}
			else
			{
				// This was the first character
				lastCharIsSpace = true;
			}

			if (desc.Character != ' ' && lastCharIsSpace)
			{
				numWords--;
			}
		}

		/// <summary>
		/// Turns a text index into a line-local index, relying on ids within a line being
		/// consecutive, as GetLines adds them in text order. For example, with a first id of 10, id
		/// 13 maps to 3.
		/// </summary>
		public int GetCharacterIndex(int id)
		{
			if (numChars <= 0) return -1;
			int localId = id - characterIds[firstCharPoolIndex];
			if (localId < 0 || localId >= numChars)
			{
				return -1;
			}
			else
			{
				return localId;
			}
		}

		public bool IsCharOnLine(int index)
		{
			// Callers pass a text index, which is looked up among the line's character ids.
			if (GetCharacterIndex(index) != -1)
				return true;
			else
				return false;
		}

		public int GetCharId(int index)
		{
			return characterIds[firstCharPoolIndex + index];
		}

		public int GetGlobalIndex(int localIndex)
		{
			return firstCharPoolIndex + localIndex;
		}

		/// <summary>
		/// x accumulates scaled advances from 0, and the glyph offset and width are scaled
		/// horizontally. y combines lineYStart with the font's y offset and the style's baseline
		/// shift, and the height is unscaled.
		/// </summary>
		public void GenerateScreenCoordinates()
		{
			float xPos = 0;
			int numCharacters = firstCharPoolIndex + numChars;
			for (int i = firstCharPoolIndex; i < numCharacters; i++)
			{
				// Construct the verices (mapped to the pixel grid using an orthographic camera))
				screenCoords[i] = new Rect(xPos + characters[i].XOffset * characters[i].HorzScale, lineYStart + characters[i].YOffset + characters[i].BaselineShift, characters[i].Width * characters[i].HorzScale, characters[i].Height);
				xPos += characters[i].XAdvance * characters[i].HorzScale;
			}
		}

		public Rect GetScreenCoord(int index)
		{
			return screenCoords[firstCharPoolIndex + index];
		}

		/// <summary>
		/// Walks back to the last space, removing characters as it goes, and returns them in text
		/// order. If the line ends in a space, the result is empty.
		/// </summary>
		public CharDesc[] RemoveLastWord()
		{
			List<CharDesc> word = new List<CharDesc>();
			
			int lastCharPoolIndex = firstCharPoolIndex + numChars - 1;
			for (int i = lastCharPoolIndex; i >= firstCharPoolIndex; i--)
			{
				if (characters[i].Character == ' ')
				{
					break;
				}
				
				// Capture the char descriptor
				word.Add(characters[i]);
				
				// Remove the last character from the line
				RemoveLastCharFromLine();
			}

			CharDesc[] wordChars = new CharDesc[word.Count];
			for (int i = 0; i < word.Count; i++)
			{
				wordChars[i] = word[word.Count - 1 - i];
			}
			
			return wordChars;
		}

		/// <summary>
		/// Sums the scaled advances of the first limit characters, including spaces, capped at the
		/// line length.
		/// </summary>
		public float GetLineWidth(int limit)
		{
			limit = Mathf.Min(limit, numChars);
			float width = 0;
			int charsToCheck = firstCharPoolIndex + limit;
			for (int i = firstCharPoolIndex; i < charsToCheck; i++)
			{
				width += characters[i].XAdvance * characters[i].HorzScale;
			}
			return width;
		}

		public float GetLineWidth()
		{
			return GetLineWidth(true);
		}
		
		/// <summary>
		/// Subtracts a trailing space's advance when asked, so wrapped lines align and measure
		/// without their final space.
		/// </summary>
		float GetLineWidth(bool ignoreLastSpace)
		{
			float width = lineWidth;
			// Take off the space after the last word on the line
			if (numChars > 0)
			{
				int lastCharIndex = firstCharPoolIndex + numChars - 1;
				if (characters[lastCharIndex].Character == ' ' && ignoreLastSpace)
				{
					width -= characters[lastCharIndex].XAdvance * characters[lastCharIndex].HorzScale;
				}
			}
			return width;
		}

		public bool IsCharSpace(int charIndex)
		{
			return characters[firstCharPoolIndex + charIndex].Character == ' ';
		}

		public int GetNumCharacters()
		{
			return numChars;
		}

		public int GetNumWords()
		{
			return numWords;
		}

		public string GetText()
		{
			StringBuilder sb = new StringBuilder();
			int numCharacters = firstCharPoolIndex + numChars;
			for (int i = firstCharPoolIndex; i < numCharacters; i++)
			{
				sb.Append(characters[i].Character);
			}
			return sb.ToString();
		}
	}
}

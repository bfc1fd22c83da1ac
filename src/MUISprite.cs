/*
 * Builds and draws a textured quad or a nine-slice grid mesh on its own MeshRenderer and
 * MeshFilter, optionally trimmed to a clipping rectangle. The setters only store values and raise
 * needsRebuild; the mesh is rebuilt lazily when MUIUpdate or GetBounds runs, or at once in
 * OnEnable and ResizeToTexture. OnEnable fetches or adds the renderer and filter and must run
 * before any rebuild, which is why the public entry points call it when initialized is false.
 * Materials come from MUIMaterialManager keyed by texture and opacity, and are released when the
 * texture changes or the object is destroyed. OnSpriteRebuild fires at the end of every rebuild.
 */
using UnityEngine;
using MUILib;

/// <summary>
/// Runs in the editor as well, so enabling the object there rebuilds the mesh even when it was
/// already initialized.
/// </summary>
[ExecuteInEditMode]
public class MUISprite : MonoBehaviour
{	
    #region Types

    public delegate void OnSpriteRebuildHandler();
    /// <summary>
    /// Raised at the end of every RebuildMesh, including the empty-mesh case when no texture is
    /// set.
    /// </summary>
    public event OnSpriteRebuildHandler OnSpriteRebuild;

    #endregion Types

    #region Memembers

    #region Private

    private MeshRenderer mr;
    private MeshFilter mf;
    /// <summary>
    /// Created by RebuildMesh and owned by this sprite; it is destroyed in OnDestroy.
    /// </summary>
    private Mesh mesh;

    /// <summary>
    /// When null, RebuildMesh produces an empty mesh and sets width and height to zero.
    /// </summary>
    [SerializeField] 
    private Texture2D tex; 

    /// <summary>
    /// Normalized sub-rectangle of the texture to show; for example (0.5, 0, 0.5, 1) shows the
    /// right half and halves the derived image width.
    /// </summary>
    [SerializeField]
    private Rect texCoords = new Rect(0, 0, 1, 1);

    // normal flags
    internal int width; 
    /// <summary>
    /// Width and height are imageSize times scale, truncated to int by RebuildMesh, and are zero
    /// when there is no texture.
    /// </summary>
    internal int height;
    /// <summary>
    /// Part of the material key, so changing it must go through SetTexture to release the old
    /// material.
    /// </summary>
    private bool isOpaque;
    
    // scale 9 grid flags
    private int borderLeft;
    /// <summary>
    /// Borders are in mesh units; if all four are zero a plain four-vertex quad is built, otherwise
    /// a sixteen-vertex nine-slice grid.
    /// </summary>
    private int borderRight;
    private int borderTop;
    private int borderBottom;
    /// <summary>
    /// Drops the two centre-cell triangles, leaving only the border frame.
    /// </summary>
    private bool hideCenter;

    /// <summary>
    /// Set once OnEnable has found the components and built the first mesh.
    /// </summary>
    private bool initialized;

    /// <summary>
    /// Starts true so the first MUIUpdate or GetBounds call builds the mesh.
    /// </summary>
    private bool needsRebuild = true;

    #endregion Private

    #region Public

    /// <summary>
    /// Local-space rectangle set by Clip; an axis with zero extent is left unclipped.
    /// </summary>
    public Rect clippingRect;

    /// <summary>
    /// Base size before scaling; a value of 0 or 1 on either axis is replaced by the texture size
    /// at rebuild.
    /// </summary>
    public Vector2 imageSize = Vector2.zero;

    #endregion Public

    #region Setters

    /// <summary>
    /// Sets the image.
    /// </summary>
    /// <param name="texture">
    /// The texture. <see cref="Texture2D"/>
    /// </param>
    /// <param name="texCoords">
    /// The tex coords. <see cref="Rect"/>
    /// </param>
    /// <param name="isOpaque">
    /// The is opaque. <see cref="bool"/>
    /// </param>
    public void SetTexture(Texture2D texture, Rect texCoords, bool isOpaque)
    {
        // Nothing to do when texture, coordinates and opacity are unchanged and a material is
        // already assigned, or no renderer exists yet.
        if ((tex == texture) && (this.texCoords == texCoords) && 
            ((mr == null) || (mr.sharedMaterial != null)) && (this.isOpaque == isOpaque))
        {
            return;
        }

        // The old material is released with the old texture and opacity before they are
        // overwritten, because that key must match the one GetMaterial was called with.
        if ((mr != null) && (mr.sharedMaterial != null) && (tex != null))
        {
            // release the material for the old texture
            MUIMaterialManager.ReleaseMaterial(new MUISpriteMaterialDesc(tex, this.isOpaque));
        }

        this.tex = texture;
        this.texCoords = texCoords;
        this.isOpaque = isOpaque;
        // The material for the new texture is fetched on the next rebuild.
        this.needsRebuild = true;
    }

    /// <summary>
    /// Multiplies imageSize; for example imageSize 64x32 with scale (2, 1) gives width 128 and
    /// height 32.
    /// </summary>
    private Vector2 scale = Vector2.one;

    /// <summary>
    /// The set scale.
    /// </summary>
    /// <param name="scale">
    /// The scale. <see cref="Vector2"/>
    /// </param>
    public void SetScale(Vector2 scale)
    {
        this.scale = scale;
        this.needsRebuild = true;
    }

    /// <summary>
    /// Only the RGB channels are used; the vertex alpha comes from the separate alpha field.
    /// </summary>
    private Color color = Color.white;
    
    private float alpha = 1.0f;

    /// <summary>
    /// The set alpha.
    /// </summary>
    /// <param name="alpha">
    /// The alpha. <see cref="float"/>
    /// </param>
    public void SetAlpha(float alpha)
    {
        this.alpha = alpha;
        this.needsRebuild = true;
    }

    /// <summary>
    /// The set color.
    /// </summary>
    /// <param name="color">
    /// The color. <see cref="Color"/>
    /// </param>
    public void SetColor(Color color)
    {
        this.color = color;
        this.needsRebuild = true;
    }

    /// <summary>
    /// Sets the opaque.
    /// </summary>
    /// <param name="isOpaque">
    /// The is opaque. <see cref="bool"/>
    /// </param>
    public void SetOpaque(bool isOpaque)
    {
        if (isOpaque != this.isOpaque)
        {
            // Going through SetTexture releases the material keyed by the old opacity and flags a
            // rebuild.
            this.SetTexture(this.tex, this.texCoords, isOpaque);
            this.isOpaque = isOpaque;
        }
    }

    /// <summary>
    /// Controls the scale of 9 grid image borders
    /// </summary>
    public void SetScale9Grid(int borderLeft, int borderRight, int borderTop, int borderBottom, bool hideCenter)
    {
        // Border sizes are placed in geometry unscaled, so corners keep their size while the
        // sprite stretches.
        this.borderLeft = borderLeft;
        this.borderRight = borderRight;
        this.borderTop = borderTop;
        this.borderBottom = borderBottom;
        this.hideCenter = hideCenter;
        this.needsRebuild = true;
    }

    #endregion Setters

    #region Getters

    /// <summary>
    /// Gets a Rect representing the curent rendering boundry.
    /// </summary>
    /// <returns>
    /// The <see cref="Rect"/>.
    /// </returns>
    public Rect GetBounds()
    {
        // Ensures the mesh is current before its bounds are read, so the result reflects clipping
        // and scale.
        if (!this.initialized)
        {
            this.OnEnable();    // rebuild mesh and init buffers
        }

        if (this.needsRebuild)
        {
            this.RebuildMesh();    // rebuild mesh
            this.needsRebuild = false;
        }

        // The fallback used when no mesh has been built.
        if (this.mesh == null)
        {
            return new Rect(0f, 0f, 0f, 0f);
        }

        // A mesh spanning -50..50 by -20..20 gives centre (0,0) and extents (50,20), so the rect
        // is (-50, -20, 100, 40).
        Vector3 center = this.mesh.bounds.center;
        Vector3 extents = this.mesh.bounds.extents;

        float minX = center.x - extents.x;
        float minY = center.y - extents.y;

        return new Rect(minX, minY, extents.x * 2.0f, extents.y * 2.0f);
    }

    /// <summary>
    /// Gets the non clipped bounds.
    /// </summary>
    /// <returns>
    /// The <see cref="Rect"/>.
    /// </returns>
    public Rect GetNonClippedBounds()
    {
        if (!this.initialized)
        {
            this.OnEnable();    // rebuild mesh and init buffers
        }

        // Does not rebuild, so it uses width and height from the last rebuild, centred on the
        // origin and ignoring clipping.
        return new Rect((-this.width * 0.5f), (-this.height * 0.5f), this.width, this.height);
    }

    /// <summary>
    /// Tests a point in the sprite's local space against the clipped bounds with inclusive edges;
    /// returns false before any mesh exists rather than initializing.
    /// </summary>
    public bool Intersects(Vector2 position)
    {
        if (this.mesh == null)
        {
            return false;
        }

        Rect bounds = this.GetBounds();
        if (position.x >= bounds.xMin && position.x <= bounds.xMax &&
            position.y <= bounds.yMax && position.y >= bounds.yMin)
        {
            return true;
        }

        return false;
    }

    #endregion Getters

    /// <summary>
    /// Clips texture and mesh to new clipping Rect
    /// </summary>
    /// <param name="wpClippingRect">
    /// The wp clipping rect. <see cref="Rect"/>
    /// </param>
    public void Clip(Rect wpClippingRect)
    {
        // Converts the world rectangle to local space by subtracting only the transform position;
        // rotation and scale are not applied.
        Vector3 position = this.transform.position;
        var localClipping = new Vector2(wpClippingRect.xMin - position.x, wpClippingRect.yMin - position.y);

        this.clippingRect = new Rect(localClipping.x, localClipping.y, wpClippingRect.width, wpClippingRect.height);
        this.needsRebuild = true;
    }

    /// <summary>
    /// Rebuilds the sprite if required and handles initalization if
    /// the object is not initalized
    /// </summary>
    public void MUIUpdate()
    {
        // Per-frame entry point: initializes if needed, then rebuilds only when a setter or Clip
        // has flagged a change.
        if (!this.initialized)
        {
            this.OnEnable();    // rebuild mesh and init buffers
        }

        if (this.needsRebuild)
        {
            this.RebuildMesh();    // rebuild mesh
            this.needsRebuild = false;
        }
    }

    #region Life Cycle

    /// <summary>
    /// The register sprite.
    /// </summary>
    private void OnEnable()
    {
        // In play mode initialization happens once; outside play mode every enable reruns it.
        if (this.initialized && Application.isPlaying)
        {
            return; // don't reinitalize
        }

        this.gameObject.layer = LayerMask.NameToLayer("Hud");

        // Reuses existing components when present so repeated enables do not stack renderers or
        // filters.
        this.mr = (MeshRenderer)this.GetComponent(typeof(MeshRenderer));
        if (this.mr == null)
        {
            this.mr = this.gameObject.AddComponent<MeshRenderer>();
        }

        this.mr.enabled = true;

        this.mf = (MeshFilter)this.GetComponent(typeof(MeshFilter));

        if (this.mf == null)
        {
            this.mf = this.gameObject.AddComponent<MeshFilter>();
        }

        // RebuildMesh needs mf set above, so this must come after the component lookup.
        this.RebuildMesh();
        this.needsRebuild = false;

        this.initialized = true;
    }

    /// <summary>
    /// The unreferece sprite.
    /// </summary>
    private void OnDestroy()
    {
        // Returns the material reference taken in RebuildMesh, keyed by the current texture and
        // opacity.
        if ((mr != null) && (mr.sharedMaterial != null) && (tex != null))
        {
            // release the material for the old texture
            MUIMaterialManager.ReleaseMaterial(new MUISpriteMaterialDesc(tex, isOpaque));
        }

        // The mesh made in RebuildMesh belongs to this sprite.
        if (this.mesh != null)
        {
            // The mesh was made with new Mesh() here, so it is not cleaned up with the GameObject
            // and is destroyed explicitly.
            DestroyImmediate(this.mesh);
        }
    }

    #endregion Life Cycle

    #region Helpers
    /// <summary>
    /// Overwrites imageSize from the texture and rebuilds at once; tex must be set, since the size
    /// helper reads it.
    /// </summary>
    public void ResizeToTexture()
    {
        this.MakeSpriteSizeBasedOnTextureSize();
        this.RebuildMesh();
    }

    /// <summary>
    /// Resize the meshed based on it's texture size.
    /// </summary>
    private void MakeSpriteSizeBasedOnTextureSize()
    {
        // A 256x128 texture with texCoords width 0.5 and height 1 gives imageSize 128x128.
        imageSize.x = tex.width * texCoords.width;
        imageSize.y = tex.height * texCoords.height;
    }

    /// <summary>
    /// Rebuilds the mesh, applying textures and scaling.
    /// </summary>
    private void RebuildMesh()
    {
        // player mesh rendering
        if ((this.mesh == null) || (this.mf.sharedMesh == null))
        {
            // A new mesh is also made when the filter lost its shared mesh, then reassigned so the
            // filter and this field stay the same object.
            this.mesh = new Mesh();
            this.mesh.name = "Sprite";
            this.mf.sharedMesh = this.mesh;
        }

        if (this.tex != null)
        {
            // Normal sprite rebuilt
            if (this.imageSize.x == 0 || this.imageSize.y == 0 || this.imageSize.x == 1 || this.imageSize.y == 1)
            {
                // Zero or one on either axis is treated as unset and replaced by the
                // texture-derived size.
                this.MakeSpriteSizeBasedOnTextureSize();
            }

            // Truncation drops fractions, so imageSize 100.7 at scale 1 gives width 100.
            this.width = (int)(this.imageSize.x * this.scale.x);
            this.height = (int)(this.imageSize.y * this.scale.y);

            // Geometry is centred on the local origin, spanning half the width and height each
            // way.
            float minX = -this.width * 0.5f;
            float maxX = this.width * 0.5f;
            float minY = -this.height * 0.5f;
            float maxY = this.height * 0.5f;

            var clipMin = new Vector2(this.clippingRect.xMin, this.clippingRect.yMin);
            var clipMax = new Vector2(this.clippingRect.xMax, this.clippingRect.yMax);

            // Fractions from 0 to 1 across the sprite; the defaults keep the whole sprite.
            Vector2 clippedMin = Vector2.zero;
            Vector2 clippedMax = Vector2.one;

            // With width 100 (minX -50, maxX 50) and clip x from -20 to 30, clippedMin.x is (-20 +
            // 50) / 100 = 0.3 and clippedMax.x is 1 - (50 - 30) / 100 = 0.8.
            if ((clipMin.x != clipMax.x) && (this.width != 0))
            {
                clippedMin.x = Mathf.Max(0, Mathf.Min(clipMin.x, maxX) - minX) / this.width;
                clippedMax.x = 1f - Mathf.Max(0, maxX - Mathf.Max(minX, clipMax.x)) / this.width;

                if (clippedMin.x > clippedMax.x)
                {
                    // When the clip lies wholly outside the sprite the two fractions cross, so
                    // they are collapsed to a zero-width strip.
                    clippedMin.x = clippedMax.x; // ensures we don't draw in the wrong direction
                }
            }

            if ((clipMin.y != clipMax.y) && (this.height != 0))
            {
                // Same computation as on the x axis, using height and the vertical clip edges.
                clippedMin.y = Mathf.Max(0, Mathf.Min(clipMin.y, maxY) - minY) / this.height;
                clippedMax.y = 1f - Mathf.Max(0, maxY - Mathf.Max(minY, clipMax.y)) / this.height;

                if (clippedMin.y > clippedMax.y)
                {
                    clippedMin.y = clippedMax.y; // ensures we don't draw in the wrong direction
                }
            }

            // Translate from 0-1 corrdinates to geomtry coordinates

            clipMin.x = (clippedMin.x * this.width) - (this.width * 0.5f);
            // Fractions are mapped back to geometry; in the x example 0.3 * 100 - 50 = -20 and 0.8
            // * 100 - 50 = 30, matching the clip edges.
            clipMax.x = (clippedMax.x * this.width) - (this.width * 0.5f);

            clipMin.y = (clippedMin.y * this.height) - (this.height * 0.5f);
            clipMax.y = (clippedMax.y * this.height) - (this.height * 0.5f);

            // The same fractions pick the matching part of texCoords; with xMin 0.5 and width 0.5,
            // fraction 0.3 maps to u = 0.65.
            float clipMinTextureCoordX = this.texCoords.xMin + (clippedMin.x * this.texCoords.width);
            float clipMaxTextureCoordX = this.texCoords.xMin + (clippedMax.x * this.texCoords.width);
            float clipMinTextureCoordY = this.texCoords.yMin + (clippedMin.y * this.texCoords.height);
            float clipMaxTextureCoordY = this.texCoords.yMin + (clippedMax.y * this.texCoords.height);

            Vector3[] sides;
            int[] triangles;
            Vector2[] uvs;
            Color[] colors;

            // Every vertex gets this colour, so SetAlpha fades the whole sprite through vertex
            // colours.
            var realColor = new Color(this.color.r, this.color.g, this.color.b, this.alpha);

            // Scale nine grid sprite rebuilds
            if (this.borderLeft == 0 && this.borderRight == 0 && this.borderTop == 0 && this.borderBottom == 0)
            {
                // normal sprite rebuild
                sides = new Vector3[4];

                // Corners run bottom-left, bottom-right, top-right, top-left, and the UVs below
                // follow the same order.
                sides[0] = new Vector3(clipMin.x, clipMin.y, 0);
                sides[1] = new Vector3(clipMax.x, clipMin.y, 0);
                sides[2] = new Vector3(clipMax.x, clipMax.y, 0);
                sides[3] = new Vector3(clipMin.x, clipMax.y, 0);

                triangles = new int[6];

                // The two triangles share the diagonal between vertices 1 and 3.
                triangles[0] = 1;
                triangles[1] = 0;
                triangles[2] = 3;
                triangles[3] = 1;
                triangles[4] = 3;
                triangles[5] = 2;

                uvs = new Vector2[4];
                uvs[0] = new Vector2(clipMinTextureCoordX, clipMinTextureCoordY);
                uvs[1] = new Vector2(clipMaxTextureCoordX, clipMinTextureCoordY);
                uvs[2] = new Vector2(clipMaxTextureCoordX, clipMaxTextureCoordY);
                uvs[3] = new Vector2(clipMinTextureCoordX, clipMaxTextureCoordY);

                colors = new Color[4];
            }
            else
            {
                // 9 grid sprite rebulid
                sides = new Vector3[16];

                // The grid has four rows of four vertices: top row 0, 1, 4, 5; then 2, 3, 6, 7;
                // then 8, 9, 12, 13; bottom row 10, 11, 14, 15, with inner columns offset by the
                // left and right borders.
                sides[0] = new Vector3(clipMin.x, clipMax.y, 0);
                sides[1] = new Vector3(clipMin.x + this.borderLeft, clipMax.y, 0);
                sides[2] = new Vector3(clipMin.x, clipMax.y - this.borderTop, 0);
                sides[3] = new Vector3(clipMin.x + this.borderLeft, clipMax.y - this.borderTop, 0);

                sides[5] = new Vector3(clipMax.x, clipMax.y, 0);
                sides[4] = new Vector3(clipMax.x - this.borderRight, clipMax.y, 0);
                sides[7] = new Vector3(clipMax.x, clipMax.y - this.borderTop, 0);
                sides[6] = new Vector3(clipMax.x - this.borderRight, clipMax.y - this.borderTop, 0);

                sides[10] = new Vector3(clipMin.x, clipMin.y, 0);
                sides[11] = new Vector3(clipMin.x + this.borderLeft, clipMin.y, 0);
                sides[8] = new Vector3(clipMin.x, clipMin.y + this.borderBottom, 0);
                sides[9] = new Vector3(clipMin.x + this.borderLeft, clipMin.y + this.borderBottom, 0);

                sides[15] = new Vector3(clipMax.x, clipMin.y, 0);
                sides[14] = new Vector3(clipMax.x - this.borderRight, clipMin.y, 0);
                sides[13] = new Vector3(clipMax.x, clipMin.y + this.borderBottom, 0);
                sides[12] = new Vector3(clipMax.x - this.borderRight, clipMin.y + this.borderBottom, 0);

                // Nine cells of two triangles with three indices each give 54; hiding the centre
                // removes one cell, leaving 48.
                int numIndices = 54;

                if (this.hideCenter)
                {
                    numIndices = 48;
                }

                triangles = new int[numIndices];

                int index = 0;

                // Each cell is two triangles, written row by row from the top-left cell.
                triangles[index + 0] = 0;
                triangles[index + 1] = 1;
                triangles[index + 2] = 2;
                index += 3;

                triangles[index + 0] = 1;
                triangles[index + 1] = 3;
                triangles[index + 2] = 2;
                index += 3;

                triangles[index + 0] = 1;
                triangles[index + 1] = 4;
                triangles[index + 2] = 3;
                index += 3;

                triangles[index + 0] = 4;
                triangles[index + 1] = 6;
                triangles[index + 2] = 3;
                index += 3;

                triangles[index + 0] = 4;
                triangles[index + 1] = 5;
                triangles[index + 2] = 6;
                index += 3;

                triangles[index + 0] = 5;
                triangles[index + 1] = 7;
                triangles[index + 2] = 6;
                index += 3;

                triangles[index + 0] = 2;
                triangles[index + 1] = 3;
                triangles[index + 2] = 8;
                index += 3;

                triangles[index + 0] = 3;
                triangles[index + 1] = 9;
                triangles[index + 2] = 8;
                index += 3;

                // The centre cell is bounded by vertices 3, 6, 9 and 12.
                if (!this.hideCenter)
                {
                    triangles[index + 0] = 3;
                    triangles[index + 1] = 6;
                    triangles[index + 2] = 9;
                    index += 3;

                    triangles[index + 0] = 6;
                    triangles[index + 1] = 12;
                    triangles[index + 2] = 9;
                    index += 3;
                }

                triangles[index + 0] = 6;
                triangles[index + 1] = 7;
                triangles[index + 2] = 12;
                index += 3;

                triangles[index + 0] = 7;
                triangles[index + 1] = 13;
                triangles[index + 2] = 12;
                index += 3;

                triangles[index + 0] = 8;
                triangles[index + 1] = 9;
                triangles[index + 2] = 10;
                index += 3;

                triangles[index + 0] = 9;
                triangles[index + 1] = 11;
                triangles[index + 2] = 10;
                index += 3;

                triangles[index + 0] = 9;
                triangles[index + 1] = 12;
                triangles[index + 2] = 11;
                index += 3;

                triangles[index + 0] = 12;
                triangles[index + 1] = 14;
                triangles[index + 2] = 11;
                index += 3;

                triangles[index + 0] = 12;
                triangles[index + 1] = 13;
                triangles[index + 2] = 14;
                index += 3;

                triangles[index + 0] = 13;
                triangles[index + 1] = 15;
                triangles[index + 2] = 14;
                index += 3;

                // Border widths become UV offsets against the full texture size; a 16-unit border
                // on a 256-wide texture gives 0.0625.
                float borderLeftTextureCoordX = (float)this.borderLeft / (float)this.tex.width;
                float borderRightTextureCoordX = (float)this.borderRight / (float)this.tex.width;
                float borderTopTextureCoordY = (float)this.borderTop / (float)this.tex.height;
                float borderBottomTextureCoordY = (float)this.borderBottom / (float)this.tex.height;

                uvs = new Vector2[16];

                // UV indices mirror the vertex layout, so each vertex samples the matching border
                // position.
                uvs[0] = new Vector2(clipMinTextureCoordX, clipMaxTextureCoordY);
                uvs[1] = new Vector2(clipMinTextureCoordX + borderLeftTextureCoordX, clipMaxTextureCoordY);
                uvs[2] = new Vector2(clipMinTextureCoordX, clipMaxTextureCoordY - borderTopTextureCoordY);
                uvs[3] = new Vector2(
                    clipMinTextureCoordX + borderLeftTextureCoordX, clipMaxTextureCoordY - borderTopTextureCoordY);

                uvs[5] = new Vector2(clipMaxTextureCoordX, clipMaxTextureCoordY);
                uvs[4] = new Vector2(clipMaxTextureCoordX - borderRightTextureCoordX, clipMaxTextureCoordY);
                uvs[7] = new Vector2(clipMaxTextureCoordX, clipMaxTextureCoordY - borderTopTextureCoordY);
                uvs[6] = new Vector2(
                    clipMaxTextureCoordX - borderRightTextureCoordX, clipMaxTextureCoordY - borderTopTextureCoordY);

                uvs[10] = new Vector2(clipMinTextureCoordX, clipMinTextureCoordY);
                uvs[11] = new Vector2(clipMinTextureCoordX + borderLeftTextureCoordX, clipMinTextureCoordY);
                uvs[8] = new Vector2(clipMinTextureCoordX, clipMinTextureCoordY + borderBottomTextureCoordY);
                uvs[9] = new Vector2(
                    clipMinTextureCoordX + borderLeftTextureCoordX, clipMinTextureCoordY + borderBottomTextureCoordY);

                uvs[15] = new Vector2(clipMaxTextureCoordX, clipMinTextureCoordY);
                uvs[14] = new Vector2(clipMaxTextureCoordX - borderRightTextureCoordX, clipMinTextureCoordY);
                uvs[13] = new Vector2(clipMaxTextureCoordX, clipMinTextureCoordY + borderBottomTextureCoordY);
                uvs[12] = new Vector2(
                    clipMaxTextureCoordX - borderRightTextureCoordX, clipMinTextureCoordY + borderBottomTextureCoordY);

                colors = new Color[16];
            }
            
            // Color the vertexts with the color and alpha
            for (int i = 0; i < colors.Length; i++)
            {
                // The same colour on every vertex means no gradient across the sprite.
                colors[i] = realColor;
            }

            // clear
            this.mesh.Clear();

            // set
            this.mesh.vertices = sides;
            this.mesh.uv = uvs;
            this.mesh.colors = colors;
            // Triangles are assigned after vertices because Unity checks indices against the
            // current vertex count.
            this.mesh.triangles = triangles;

            // calculate bounds
            this.mesh.RecalculateBounds();

            // build and apply material
            this.mr.sharedMaterial = MUIMaterialManager.GetMaterial(new MUISpriteMaterialDesc(tex, isOpaque));     // Get material and assign to mesh renderer
        }
        else
        {
            // nothing to draw with
            this.width = 0;
            // With no texture, zero size makes GetNonClippedBounds return an empty rect, and the
            // cleared mesh gives GetBounds zero extents.
            this.height = 0;

            // make empty mesh
            this.mesh.Clear();
            // Without this the bounds would still describe the previous geometry.
            this.mesh.RecalculateBounds();
        }

        // Listeners run after the mesh, size and material are updated, so they can read GetBounds
        // without triggering another rebuild.
        if (this.OnSpriteRebuild != null)
        {
            this.OnSpriteRebuild();
        }
    }
    #endregion Helpers
    #endregion Memembers
}

/*
 * Describes what one source contributes to an atlas: either a Texture2D or a flat colour, plus
 * tint, normal-map blend, tiling offset and scale, and out-of-range UV extents.
 * ApplyPropertyToColor and the Set and Multiply methods fold material values into the tint or the
 * blend value and raise the matching flags. The _GL copy methods then call Graphics.DrawTexture,
 * which draws into the active render target. The target argument only supplies the pixel size for
 * placing the rect.
 */
using UnityEngine;

namespace AdvancedMergerToolkit
{
    public class TextureData
    {
        /// <summary>
        /// Set only by SetAsTextureData; SetAsSingleColor leaves it false.
        /// </summary>
        public bool hasData;
        public bool isSubstanceTexture;

        public Texture2D texture;
        public bool usePixelsData;

        public bool isSingleColor;
        public int width;
        public int height;
        public Vector2 size;

        public bool hasOffsetOrScale;
        public Vector2 offset;
        public Vector2 scale;

        public bool multiplyColor;
        /// <summary>
        /// Starts as white so that multiplying into it leaves the other factor unchanged.
        /// </summary>
        public Color color = new Color(1, 1, 1, 1);

        public bool lerpNormalMap;
        /// <summary>
        /// Starts at 1, the value _LerpToDefaultNormalMap receives unless a property changes it.
        /// </summary>
        public float lerpNormalMapValue = 1;

        public float scaleTextureInAtlas = 1;

        /// <summary>
        /// GetOffsetAndScale reads these fields. SetOutOfBoundsExtents fills only the extents; the
        /// flag is set elsewhere.
        /// </summary>
        public bool hasOutOfBoundsUvs;
        public Vector2 outOfBoundsUvsMin;
        public Vector2 outOfBoundsUvsMax;

        public TextureData()
        {
        }

        /// <summary>
        /// Reads the named material property and routes it by type; any other property type leaves
        /// this data unchanged.
        /// </summary>
        public void ApplyPropertyToColor(Material mat, MergerMaterialTextureProperty textureProperty)
        {
            switch (textureProperty.propertyType)
            {
                case ETexturePropertyType.MultiplyByColor:
                    var colorValue = MaterialFunctions.GetColor(mat, textureProperty.propertyName);
                    SetColor(colorValue);
                    break;
                case ETexturePropertyType.MultiplyByFloat:
                    var floatValue = MaterialFunctions.GetFloat(mat, textureProperty.propertyName);
                    SetFloat(floatValue, textureProperty.propertyColorParameter);
                    break;
                case ETexturePropertyType.LerpToNormalMapDefault:
                    var lerpValue = MaterialFunctions.GetFloat(mat, textureProperty.propertyName);
                    SetNormalMapLerpFloat(lerpValue);
                    break;
            }
        }

        public void SetAsTextureData(Texture2D texture)
        {
            hasData = true;
            this.texture = texture;
            usePixelsData = true;
            width = texture.width;
            height = texture.height;
            size = new Vector2(width, height);
        }

        /// <summary>
        /// Records only a colour and a square size; no texture is stored.
        /// </summary>
        public void SetAsSingleColor(Color color, int size)
        {
            isSingleColor = true;
            width = size;
            height = size;
            this.size = new Vector2(width, height);
            this.color = color;
        }

        public void SetOffsetAndScale(Vector2 offset, Vector2 scale)
        {
            hasOffsetOrScale = true;
            this.offset = offset;
            this.scale = scale;
        }

        /// <summary>
        /// Replaces the tint outright, whereas SetColorMultiplier multiplies into it channel by
        /// channel.
        /// </summary>
        public void SetColor(Color color)
        {
            multiplyColor = true;
            this.color = color;
        }

        public void SetColorMultiplier(Color color)
        {
            multiplyColor = true;
            this.color.a *= color.a;
            this.color.r *= color.r;
            this.color.g *= color.g;
            this.color.b *= color.b;
        }

        /// <summary>
        /// Sets the tint to grey at value, with alpha 1.
        /// </summary>
        public void SetFloat(float value)
        {
            multiplyColor = true;
            color = new Color(value, value, value, 1);
        }

        /// <summary>
        /// Checks each flag separately, so combined flags replace several channels; channels
        /// without a flag keep their current value.
        /// </summary>
        public void SetFloat(float value, ETexturePropertyColorParameter colorParameter)
        {
            multiplyColor = true;

            if ((colorParameter & ETexturePropertyColorParameter.r) == ETexturePropertyColorParameter.r)
                color.r = value;
            if ((colorParameter & ETexturePropertyColorParameter.g) == ETexturePropertyColorParameter.g)
                color.g = value;
            if ((colorParameter & ETexturePropertyColorParameter.b) == ETexturePropertyColorParameter.b)
                color.b = value;
            if ((colorParameter & ETexturePropertyColorParameter.a) == ETexturePropertyColorParameter.a)
                color.a = value;
        }

        public void SetFloatMultiplier(float value)
        {
            multiplyColor = true;
            color.a *= value;
            color.r *= value;
            color.g *= value;
            color.b *= value;
        }

        /// <summary>
        /// As with SetFloat, only the flagged channels change, but here they are scaled.
        /// </summary>
        public void SetFloatMultiplier(float value, ETexturePropertyColorParameter colorParameter)
        {
            multiplyColor = true;

            if ((colorParameter & ETexturePropertyColorParameter.r) == ETexturePropertyColorParameter.r)
                color.r *= value;
            if ((colorParameter & ETexturePropertyColorParameter.g) == ETexturePropertyColorParameter.g)
                color.g *= value;
            if ((colorParameter & ETexturePropertyColorParameter.b) == ETexturePropertyColorParameter.b)
                color.b *= value;
            if ((colorParameter & ETexturePropertyColorParameter.a) == ETexturePropertyColorParameter.a)
                color.a *= value;
        }

        public void SetNormalMapLerpFloat(float value)
        {
            lerpNormalMap = true;
            lerpNormalMapValue = value;
        }

        /// <summary>
        /// Multiplies into the current value, which starts at 1.
        /// </summary>
        public void MultiplyNormalMapLerpFloat(float value)
        {
            lerpNormalMap = true;
            lerpNormalMapValue *= value;
        }

        public void SetOutOfBoundsExtents(Vector2 min, Vector2 max)
        {
            outOfBoundsUvsMin = min;
            outOfBoundsUvsMax = max;
        }

        public void CopySingleColorToRect_GL(RenderTexture target, Rect targetRect, Material graphicsShader, Texture2D tempTextureWhite)
        {
            CopySingleColorToRect_GL(target, targetRect, graphicsShader, tempTextureWhite, color);
        }

        /// <summary>
        /// targetRect is normalised with its origin at the bottom left, while DrawTexture takes
        /// pixels from the top left, so y is flipped. On a 1024² target, (0.5,0.25,0.25,0.25)
        /// becomes x 512, y (1-0.25-0.25)×1024 = 512, size 256. A white texture lets _ColorToUse
        /// decide the output colour.
        /// </summary>
        public void CopySingleColorToRect_GL(RenderTexture target, Rect targetRect, Material graphicsShader, Texture2D tempTextureWhite, Color targetColor)
        {
            var uvRect = new Rect(targetRect.xMin * target.width,
                (1f - targetRect.yMin - targetRect.height) * target.height,
                targetRect.width * target.width, targetRect.height * target.height);

            graphicsShader.SetColor("_ColorToUse", targetColor);
            Graphics.DrawTexture(uvRect, tempTextureWhite, graphicsShader);
        }

        public void CopyTextureToRect_GL(RenderTexture target, Rect targetRect, Material graphicsShader)
        {
            CopyTextureToRect_GL(target, targetRect, graphicsShader, texture);
        }

        /// <summary>
        /// Passes both the tint and the offset and scale to the shader, then draws with the same
        /// rect conversion as above.
        /// </summary>
        public void CopyTextureToRect_GL(RenderTexture target, Rect targetRect, Material graphicsShader, Texture2D targetTexture)
        {
            var uvRect = new Rect(targetRect.xMin * target.width,
                (1f - targetRect.yMin - targetRect.height) * target.height,
                targetRect.width * target.width, targetRect.height * target.height);

            graphicsShader.SetColor("_ColorToUse", color);
            graphicsShader.SetVector("_OffsetAndScale", GetOffsetAndScale());
            Graphics.DrawTexture(uvRect, targetTexture, graphicsShader);
        }

        public void CopyTextureNormalToRect_GL(RenderTexture target, Rect targetRect, Material graphicsShader)
        {
            CopyTextureNormalToRect_GL(target, targetRect, texture, graphicsShader);
        }

        /// <summary>
        /// Sends no tint for normal maps, only the lerp value and the offset and scale.
        /// </summary>
        public void CopyTextureNormalToRect_GL(RenderTexture target, Rect targetRect, Texture2D targetTexture, Material graphicsShader)
        {
            var uvRect = new Rect(targetRect.xMin * target.width,
                (1f - targetRect.yMin - targetRect.height) * target.height,
                targetRect.width * target.width, targetRect.height * target.height);

            graphicsShader.SetFloat("_LerpToDefaultNormalMap", lerpNormalMapValue);
            graphicsShader.SetVector("_OffsetAndScale", GetOffsetAndScale());
            Graphics.DrawTexture(uvRect, targetTexture, graphicsShader);
        }

        /// <summary>
        /// Packs the offset in xy and the scale in zw. For out-of-range UVs, it adds the minimum to
        /// the offset and multiplies the scale by the larger extent, matching the normalisation in
        /// MeshData.ApplyScaledUVs. Offset (0,0), scale (1,1), min (-1,0) and max (2,1) give
        /// (-1,0,3,3).
        /// </summary>
        private Vector4 GetOffsetAndScale()
        {
            var offsetAndScale = new Vector4(offset.x, offset.y, scale.x, scale.y);

            if (hasOutOfBoundsUvs)
            {
                offsetAndScale.x += outOfBoundsUvsMin.x;
                offsetAndScale.y += outOfBoundsUvsMin.y;

                var maxSize = outOfBoundsUvsMax - outOfBoundsUvsMin;
                var sizeUV = maxSize.x > maxSize.y ? maxSize.x : maxSize.y;

                offsetAndScale.z *= sizeUV;
                offsetAndScale.w *= sizeUV;
            }


            return offsetAndScale;
        }
    }
}

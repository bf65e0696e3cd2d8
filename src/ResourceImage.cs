/*
 * Static helpers that size sprites against a 256-unit reference and load sprites from asset
 * bundles into renderers. The sizing helpers take the smaller of the two reference ratios, so the
 * larger texture side decides the scale. The loading helpers build a bundle path by joining a
 * label and an image name, and pass the name as the asset name to ResourceManager. When the sprite
 * arrives it is assigned to the target and the optional loaded callback runs; failures go to the
 * optional failed callback.
 */
using UnityEngine;
using System;

public class ResourceImage
{
	private static float DEF_SCALE_SIZE = 256.0f;
	private static float MIDDLE_IMAGE_SCALE = 50.0f;

	public delegate void LoadedDelegate( Sprite loadedObject );

	/// <summary>
	/// Fits the sprite into a width-by-height box, keeping its aspect. A 200x400 texture in a
	/// 100x100 box is taller than the box, so scale = 100/400 = 0.25 and the result, taken from the
	/// sprite rect, is 50x100. A null sprite or zero width returns (1, 1).
	/// </summary>
	public static Vector2 GetAdjustDimensions( Sprite spr, float width, float height )
	{
		if( spr == null || width == 0 )
		{
			return Vector2.one;
		}

		float aspectRatio = height / width;
		float textureW = spr.textureRect.width;
		float textureH = spr.textureRect.height;

		float textureAspectRatio = textureH / textureW;

		float scale = 1.0f;

		if( textureAspectRatio > aspectRatio )
		{
			scale = height / textureH;
		}
		else
		{
			scale = width / textureW;
		}

		textureW = spr.rect.width * scale;
		textureH = spr.rect.height * scale;

		return new Vector2( textureW, textureH );
	}

	public static float GetMiddleImageScale(Sprite sprite)
	{
		// A 512x256 texture gives ratios 0.5 and 1; the smaller, 0.5, times 50 returns 25.
		float weight = ResourceImage.DEF_SCALE_SIZE / sprite.texture.width;
		float height = ResourceImage.DEF_SCALE_SIZE / sprite.texture.height;
		float	scale = (weight <= height) ? weight : height;
		return scale * ResourceImage.MIDDLE_IMAGE_SCALE;
	}

	public static void SetMiddleImageScale( Transform trans, Sprite sprite, Vector3 defScale )
	{
		float weight = ResourceImage.DEF_SCALE_SIZE / sprite.texture.width;
		float height = ResourceImage.DEF_SCALE_SIZE / sprite.texture.height;
		float	scale = (weight <= height) ? weight : height;
		trans.localScale = defScale * scale * ResourceImage.MIDDLE_IMAGE_SCALE;
	}

	public static void SetMiddleImageScale3D( Transform trans, UI2DSprite sprite, Vector3 defScale )
	{
		float width = sprite.mainTexture.width;
		float height = sprite.mainTexture.height;

		// Sizes the widget to the texture's pixel size; unlike SetMiddleImageScale, the scale is
		// not multiplied by 50.
		sprite.SetDimensions((int)width, (int)height);

		float weight = ResourceImage.DEF_SCALE_SIZE / width;
		float heigh2 = ResourceImage.DEF_SCALE_SIZE / height;
		float	scale = (weight <= heigh2) ? weight : heigh2;
		trans.localScale = defScale * scale;
	}

	public static void SetMiddleImageScale3D(Transform trans, CasinoUI2DSprite sprite, int width, int height, Vector3 defScale)
	{
		// The widget size is the given size scaled by texture size over 256: a 512-wide texture
		// with width 100 gets a width of 200.
		float w = sprite.mainTexture.width / ResourceImage.DEF_SCALE_SIZE;
		float h = sprite.mainTexture.height / ResourceImage.DEF_SCALE_SIZE;
		sprite.SetDimensions((int)(width * w), (int)(height * h));

		float weight = ResourceImage.DEF_SCALE_SIZE / sprite.mainTexture.width;
		float height2 = ResourceImage.DEF_SCALE_SIZE / sprite.mainTexture.height;
		float scale = (weight <= height2) ? weight : height2;
		trans.localScale = defScale * scale;
	}

	public static void SetMiddleImageScaleReset( Transform trans, Vector3 defScale )
	{
		trans.localScale = defScale;
	}

	public static float SetAsyncMiddleImage(int buildingId, SpriteRenderer spriteRenderer, Action loadedDelegate = null, AssetBundleFailedCallback failedAction = null)
	{
		//建物IDから画像ナンバーに変換
		string imageNumber = buildingId.ToString() + "01";

		// Building 12 becomes image 1201; the returned value is the fixed middle scale of 50,
		// whether or not the load succeeds.
		SetAsyncImage(PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString(), imageNumber, spriteRenderer, loadedDelegate, failedAction);
		return ResourceImage.MIDDLE_IMAGE_SCALE;
	}

	public static float SetAsyncMiddleImageByImageId(int imageId, SpriteRenderer spriteRenderer, Action loadedDelegate = null, AssetBundleFailedCallback failedAction = null)
	{
		string imageNumber = imageId.ToString();

		SetAsyncImage(PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString(), imageNumber, spriteRenderer, loadedDelegate, failedAction);
		return ResourceImage.MIDDLE_IMAGE_SCALE;
	}

	public static float SetAsyncMiddleImage(int buildingId, UI2DSprite ui2dSprite, Action loadedDelegate = null, AssetBundleFailedCallback failedAction = null)
	{
		//建物IDから画像ナンバーに変換
		string imageNumber = buildingId.ToString() + "01";

		SetAsyncImage(PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString(), imageNumber, ui2dSprite, loadedDelegate, failedAction);
		return ResourceImage.MIDDLE_IMAGE_SCALE;
	}

	public static float SetAsyncMiddleImageByImageId(int imageId, UI2DSprite ui2dSprite, Action loadedDelegate = null, AssetBundleFailedCallback failedAction = null)
	{
		string imageNumber = imageId.ToString();

		SetAsyncImage(PartialAssetBundleLabel.Sprites__BuildingLearge__.ToString(), imageNumber, ui2dSprite, loadedDelegate, failedAction);
		return ResourceImage.MIDDLE_IMAGE_SCALE;
	}

	public static void SetAsyncImage(string label, string imageName, SpriteRenderer spriteRenderer, Action loadedDelegate = null, AssetBundleFailedCallback failedAction = null)
	{
		LoadAsyncImage(label + imageName, imageName, delegate(Sprite loadedObject) {
			// If the renderer is null when the sprite arrives, the sprite and the loaded callback
			// are both dropped.
			if (spriteRenderer != null)
			{
				spriteRenderer.sprite = loadedObject;
				if (loadedDelegate != null)
				{
					loadedDelegate();
				}
			}
		}, failedAction);
	}

	public static void LoadAsyncImage( string label, string imageName, LoadedDelegate loadedDelegate )
	{
		// Joins label and name into the bundle path and passes no failure callback.
		LoadAsyncImage( label + imageName, imageName, loadedDelegate, null );
	}

	public static void SetAsyncImage(string label, string imageName, UI2DSprite ui2dSprite, Action loadedDelegate = null, AssetBundleFailedCallback failedAction = null)
	{
		LoadAsyncImage( label + imageName, imageName, delegate(Sprite loadedObject) {
			if (ui2dSprite != null)
			{
				ui2dSprite.sprite2D = loadedObject;
				if (loadedDelegate != null)
				{
					loadedDelegate();
				}
			}
		}
		, failedAction);
	}

	static void LoadAsyncImage( string path, string assetName, LoadedDelegate loadedAction, AssetBundleFailedCallback failedAction)
	{
		ResourceManager rm = Singleton<ResourceManager>.I;

		// Both callbacks are optional; a null one means that outcome is ignored.
		rm.LoadAsync<Sprite> (path, assetName, (Sprite loadedObject) => {
			if (loadedAction != null)
			{
				loadedAction(loadedObject);
			}
		}, (NetworkErrorCode errorCode) => {
			if (failedAction != null)
			{
				failedAction(errorCode);
			}
		});
	}
}

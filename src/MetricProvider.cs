/*
 * Fixes a world camera height of 500 and derives the gameplay width from the screen aspect once,
 * at static construction. It then sizes a background of any aspect so that it covers twice the
 * gameplay size on both axes.
 */
using UnityEngine;

public static class MetricProvider
{
    public const float CameraSize = 500f;
    public static readonly float Aspect;
    public static readonly Vector2 GamePlaySize;

    static MetricProvider()
    {
		Aspect = (float)(Screen.width) / Screen.height;
		GamePlaySize = new Vector2(CameraSize * Aspect, CameraSize);
    }

    public static Vector2 GetBackgroundClipSize(Vector2 originalSize)
    {
        float aspect = originalSize.x / originalSize.y;  // width / height
		// Example on a 16:9 screen: GamePlaySize is about (888.9, 500). A 4:3 background is
		// narrower, so its width becomes 1777.8 and its height 1333.3, which covers the required
		// 1000.
		if (aspect < Aspect)
        {
			return new Vector2(GamePlaySize.x * 2, GamePlaySize.x * 2 / aspect);
        }
		return new Vector2(GamePlaySize.y * 2 * aspect, GamePlaySize.y * 2);
    }

	public static Vector2 GetBackgroundClipSizeScaled (Vector2 originalSize, float scaleY)
	{
		float aspect = Screen.width / (Screen.height * scaleY);  // width / height
		float bgAspect = originalSize.x / originalSize.y;
		if (bgAspect < aspect) {
			float halfWidth = GamePlaySize.x / scaleY;
			return new Vector2 (halfWidth * 2, halfWidth * 2 / scaleY / bgAspect);
		} else {
			float halfHeight = GamePlaySize.y * scaleY;
			return new Vector2 (halfHeight * 2 * bgAspect, halfHeight * 2);
		}
	}
}

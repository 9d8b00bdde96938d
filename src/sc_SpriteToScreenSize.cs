using UnityEngine;

//stretches the sprite over the main camera's view; the last one awake is kept for the tile effects to take its colour
public class sc_SpriteToScreenSize : MonoBehaviour
{
	public static SpriteRenderer spriteRenderer;

	void Awake()
	{
		spriteRenderer = GetComponent<SpriteRenderer>();
		float height = Camera.main.orthographicSize * 2f;
		Sprite sprite = spriteRenderer.sprite;
		transform.localScale = new Vector3(height * Screen.width / Screen.height * sprite.pixelsPerUnit / sprite.rect.width, height * sprite.pixelsPerUnit / sprite.rect.height, 1f);
	}
}

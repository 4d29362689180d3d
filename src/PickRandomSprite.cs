using System.Collections.Generic;
using UnityEngine;

public class PickRandomSprite : MonoBehaviour
{
    SpriteRenderer spriteRenderer;

    public List<Sprite> sprites = new List<Sprite>();

    // Start is called before the first frame update
    void Start()
    {
        spriteRenderer = GetComponent<SpriteRenderer>();

        spriteRenderer.sprite = sprites[Random.Range(0, sprites.Count)];
    }
}

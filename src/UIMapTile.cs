/*
 * Picks this tile's sprite by wrapping ty over the sprite rows and tx over that row's sprites.
 * With 3 rows, ty 4 uses row 1.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
public class UIMapTile : MonoBehaviour
{
    [Serializable]
    public class TileSpriteRow
    {
        public Sprite[] sprites;
    }
    public TileSpriteRow[] possibleSprites;
    int tx, ty;
    public Image target;

    public void Init(int _tx, int _ty)
    {
        tx = _tx;
        ty = _ty;
        target.sprite = possibleSprites[ty % possibleSprites.Length].sprites[tx % possibleSprites[ty % possibleSprites.Length].sprites.Length];
    }


}
